/*
 * Sets up the application shell and resets stored session data at each start. The constructor
 * registers the Syncfusion license, loads the XAML resources, shows LoginPage as the root of a
 * NavigationPage and binds an AppVM instance as the application's binding context. OnStart then
 * replaces the merged resource dictionaries with the Belsalia light theme and deletes
 * CrossSecureStorage keys holding draft document, client, product, totals and inventory values. It
 * also gives principalPage a default. Both methods catch every exception and only print its
 * message, so neither rethrows.
 */
using System;

using Xamarin.Forms;
using Plugin.SecureStorage;
using Syncfusion.Licensing;
using System.Collections;
using System.Collections.Generic;
using FenreTra.Portable.ViewModel;
using FenreTra.Portable.Views;


namespace FenreTra.Portable
{

    public partial class App : Application
    {

        /// <summary>
        /// Created with the App instance and assigned as BindingContext in the constructor, so
        /// application-level bindings resolve against this view model.
        /// </summary>
        AppVM vm = new AppVM();

        public App()
        {
            try
            {
                SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
                InitializeComponent();

                // Wrapping LoginPage in a NavigationPage makes it the root of the navigation
                // stack, so pages pushed from it get back navigation.
                MainPage = new NavigationPage(new LoginPage());
                BindingContext = vm;
            }
            catch (Exception ex)
            {

                // Any failure skips the remaining steps of the constructor and is only printed,
                // not rethrown.
                Console.WriteLine(ex.Message);

            }
        }

        protected override void OnStart()
        {
            try
            {
                //Establecer el theme principal al inicio
                // First, we need a local ref to the application resources dictionaries
                ICollection<ResourceDictionary> mergedDictionaries =
                    Xamarin.Forms.Application.Current.Resources.MergedDictionaries;

                if (mergedDictionaries != null)
                {
                    // Clearing first drops any dictionaries already merged, so only the theme
                    // added below stays merged.
                    mergedDictionaries.Clear();

                    // appCod is the constant "013", so this branch is taken and the Belsalia light
                    // theme is merged.
                    if (Configuracion.appCod == "013")
                    {
                        mergedDictionaries.Add(new Themes.BelsaliaLightTheme());
                    }
                }

                // Deletes the per-session keys (draft document lines, client, product, totals,
                // selected picker indexes, fetched documents, report data, plan status and
                // language), so each start begins without values left from the previous run.
                CrossSecureStorage.Current.DeleteKey("clienteNombre");
          
                CrossSecureStorage.Current.DeleteKey("nombreProducto");
                CrossSecureStorage.Current.DeleteKey("codigoProducto");
                CrossSecureStorage.Current.DeleteKey("precioProducto");
                CrossSecureStorage.Current.DeleteKey("descuentoProducto");
                CrossSecureStorage.Current.DeleteKey("impuesto_id");
                CrossSecureStorage.Current.DeleteKey("listaProductosDocumento");
                CrossSecureStorage.Current.DeleteKey("descuentoTotal");
                CrossSecureStorage.Current.DeleteKey("subTotal");
                CrossSecureStorage.Current.DeleteKey("totalDocumento");
                CrossSecureStorage.Current.DeleteKey("otherCharges");
                CrossSecureStorage.Current.DeleteKey("impuestoTotal");
                CrossSecureStorage.Current.DeleteKey("impuestoTotalEspecial");
                CrossSecureStorage.Current.DeleteKey("indexFormaPago");
                CrossSecureStorage.Current.DeleteKey("indexTipoMoneda");
                CrossSecureStorage.Current.DeleteKey("indexTipoPago");
                CrossSecureStorage.Current.DeleteKey("indexActividadEconomica");
                CrossSecureStorage.Current.DeleteKey("datosCliente");
                CrossSecureStorage.Current.DeleteKey("productoUnidad_id");
                CrossSecureStorage.Current.DeleteKey("producto_id");
                CrossSecureStorage.Current.DeleteKey("tipoCambio");
                CrossSecureStorage.Current.DeleteKey("observation");
                CrossSecureStorage.Current.DeleteKey("Documents");
                CrossSecureStorage.Current.DeleteKey("DocumentsNote");
                CrossSecureStorage.Current.DeleteKey("Invoices");
                CrossSecureStorage.Current.DeleteKey("numberDocument");
                CrossSecureStorage.Current.DeleteKey("getDocument");
                CrossSecureStorage.Current.DeleteKey("getDocumentSelect");
                CrossSecureStorage.Current.DeleteKey("balance");
                CrossSecureStorage.Current.DeleteKey("IsIvai");
                CrossSecureStorage.Current.DeleteKey("NombreDocument");
                CrossSecureStorage.Current.DeleteKey("TipoDocumento");
                CrossSecureStorage.Current.DeleteKey("DocumentsNote");
                CrossSecureStorage.Current.DeleteKey("proformaEncabezado");
                CrossSecureStorage.Current.DeleteKey("getProformaInvoice");
                CrossSecureStorage.Current.DeleteKey("Done");
                CrossSecureStorage.Current.DeleteKey("Language");
                CrossSecureStorage.Current.DeleteKey("cMonId");
                CrossSecureStorage.Current.DeleteKey("dataReport");
                CrossSecureStorage.Current.DeleteKey("namePage");
                CrossSecureStorage.Current.DeleteKey("planVencimiento");
                CrossSecureStorage.Current.DeleteKey("planDiasVigencia");
                CrossSecureStorage.Current.DeleteKey("cVigente");


                //SET principalPage = "Facturas"
                if (String.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("principalPage")))
                {
                    // Written only when the value is missing or empty, so a page stored earlier
                    // survives restarts.
                    CrossSecureStorage.Current.SetValue("principalPage", "Facturas");
                }


                // All six format keys are cleared together only when no invoice format is stored.
                // A stored invoice format keeps every format selection as it was.
                if (String.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("SelectedFormatInvoice")))
                {
                    CrossSecureStorage.Current.DeleteKey("SelectedFormatInvoice");
                    CrossSecureStorage.Current.DeleteKey("SelectedFormatCreditNote");
                    CrossSecureStorage.Current.DeleteKey("SelectedFormatDebitNote");
                    CrossSecureStorage.Current.DeleteKey("SelectedFormatProforma");
                    CrossSecureStorage.Current.DeleteKey("SelectedFormatReceipt");
                    CrossSecureStorage.Current.DeleteKey("SelectedFormatTicket");
                }



                //Eliminar Keys to work with iEconomica
                CrossSecureStorage.Current.DeleteKey("ConfirmSaveConfigInventarios");
                // Inventory settings and the selected provider and warehouse are reset at every
                // start, unlike principalPage and the stored formats.
                CrossSecureStorage.Current.DeleteKey("AfectaInventarios");
                CrossSecureStorage.Current.DeleteKey("ProviderSelected");
                CrossSecureStorage.Current.DeleteKey("ConfiguracionInventarios");
                CrossSecureStorage.Current.DeleteKey("bodegaIdSelected");
            }
            catch (Exception ex)
            {
                // Exceptions from theme setup or storage calls stop the remaining deletions and
                // are only printed.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Sleep and resume do nothing, so stored keys are reset only by OnStart.
        /// </summary>
        protected override void OnSleep()
        {
            // Handle when your app sleeps

        }

        protected override void OnResume()
        {
            // Handle when your app resumes

        }
    }
}
