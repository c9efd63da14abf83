/*
 * Builds the two paragraphs of an account-status alert from a numeric state, reading the plan's
 * remaining days and expiry date from secure storage when the state is 1. It also exposes a
 * command that rebuilds the app's navigation around the hamburger menu. The state passed to the
 * constructor is kept so that command can later decide whether to open the recharge page.
 */
using System;

using Xamarin.Forms;

using FenreTra.Portable.Helpers;
using FenreTra.Portable.Views;

using SecureStorage = Plugin.SecureStorage.CrossSecureStorage;

namespace FenreTra.Portable.ViewModel
{
    public class AlertEstadoCuentaVM
    {
        public string parrafo1 { get; set; }

        public string parrafo2 { get; set; }

        public string dias { get; set; }

        public string fecha { get; set; }

        public Command goPrincipalPage { get; set; }

        int estado;

        /// <summary>
        /// A state of 1 means a plan about to expire, 2 an expired plan, and any other value
        /// selects the without-documents text.
        /// </summary>
        public AlertEstadoCuentaVM(int estado)
        {
            goPrincipalPage = new Command(GoPrincipalPage);
            this.estado = estado;

            // Fixed as "013", so the second paragraph always takes the Belsalia text.
            var empresa = "013";
            
            if (estado == 1)
            {
                // Int64.Parse throws if the stored days value is not an integer string, and the
                // alert is then not built.
                var dias = Int64.Parse(SecureStorage.Current.GetValue("planDiasVigencia"));
                var fecha = SecureStorage.Current.GetValue("planVencimiento");
                parrafo1 = $"{Languages.AlertPlanAboutToExpire1} {dias} {Languages.AlertDaysOn} {fecha} {Languages.AlertPlanAboutToExpire2}";
                parrafo2 = $"{(empresa == "013" ? Languages.AlertPlanBelsalia : Languages.AlertPlanCyvilor)} {Languages.AlertPlanInfoClient}";
            } else if (estado == 2)
            { 
                // The ?? "" keeps the bound paragraph from being null when the resource string is
                // missing.
                parrafo1 = Languages.AlertExpiredPlan ?? "";
                parrafo2 = $"{(empresa == "013" ? Languages.AlertPlanBelsalia : Languages.AlertPlanCyvilor)} {Languages.AlertPlanInfoClient}";
            } else 
            {
                parrafo1 = Languages.AlertWithoutDocumentsP1 ?? "";
                parrafo2 = Languages.AlertWithoutDocumentsP2 ?? "";
            }
        }

        void GoPrincipalPage()
        {
            // Replaces the whole navigation stack instead of pushing, so back does not return to
            // the alert. With few documents left the recharge page opens over the start page.
            var menu = new HamburgerMenu();
            Application.Current.MainPage = new NavigationPage(menu);
            if (estado == 3)
                menu.Detail.Navigation.PushAsync(new AddRecargaCyvilor());
        }
    }
}
