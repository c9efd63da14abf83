/*
 * Loads the stored charges as soon as it is constructed, and every later change goes through
 * Store. Store numbers the charges, rewrites the list and total keys and refreshes the bound
 * collection. A percent charge is computed from "subTotal" less "descuentoTotal", which are stored
 * elsewhere. The form shows amounts divided by the exchange rate, and saving multiplies a typed
 * amount back by the rate. Selecting a charge type switches which form fields show. Saving
 * validates the form, appends the charge to the stored list and closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// The document's other charges ("datosOtrosCargos", their sum in "totalOtrosCargos"), kept in
    /// colones: the list popup and the form that adds one.
    /// </summary>
    public class OtherChargesVM : INotifyPropertyChanged
    {
        public OtherChargesVM()
        {
            ListOtherChargesType = new ObservableCollection<TipoId>
            {
                new TipoId { id = "01", name = "Contribución parafiscal" },
                new TipoId { id = "02", name = "Timbre de la Cruz Roja" },
                new TipoId { id = "03", name = "Timbre de Benemérito Cuerpo de Bomberos de Costa Rica" },
                new TipoId { id = "04", name = "Cobro de un tercero" },
                new TipoId { id = "05", name = "Costos de exportación" },
                new TipoId { id = "06", name = "Impuesto de servicio 10%" },
                new TipoId { id = "07", name = "Timbre de Colegios Profesionales" },
                new TipoId { id = "99", name = "Otros cargos" }
            };
            ListTypeId = new ObservableCollection<TipoId>
            {
                new TipoId { id = "01", name = "Cédula Física" },
                new TipoId { id = "02", name = "Cédula Jurídica" },
                new TipoId { id = "03", name = "DIMEX" },
                new TipoId { id = "04", name = "NITE" }
            };
            // The rate applies only when the document currency is "USD" and a rate is stored;
            // otherwise typeChange stays 1 and amounts pass through unchanged. Convert.ToDecimal
            // parses with the current culture.
            if (CrossSecureStorage.Current.GetValue("selectedCoin") == "USD" && !string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("tipoCambio")))
            {
                typeChange = Convert.ToDecimal(CrossSecureStorage.Current.GetValue("tipoCambio"));
            }
            refreshCommand = new Command(ExecuteRefreshCommand);
            clearListCommand = new Command(ClearList);
            calculateAmountCommand = new Command(CalculateAmount);
            saveCommand = new Command(SaveOtherCharge);
            // Runs at construction so the list is filled as soon as it binds.
            ExecuteRefreshCommand();
        }

        /// <summary>
        /// Colones per unit of the document currency: amounts are divided by it for display and
        /// multiplied by it for storage.
        /// </summary>
        readonly decimal typeChange = 1;

        #region List
        bool isRefreshing;
        public bool IsRefreshing
        {
            get => isRefreshing;
            set
            {
                isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }

        ObservableCollection<OtherCharges> listOtherCharges;
        public ObservableCollection<OtherCharges> ListOtherCharges
        {
            get => listOtherCharges;
            set
            {
                listOtherCharges = value;
                OnPropertyChanged("ListOtherCharges");
            }
        }

        int height;
        public int Height
        {
            get => height;
            set
            {
                height = value;
                OnPropertyChanged("Height");
            }
        }

        public Command refreshCommand { get; set; }
        public Command clearListCommand { get; set; }

        void ExecuteRefreshCommand()
        {
            string json = CrossSecureStorage.Current.GetValue("datosOtrosCargos");
            Show(string.IsNullOrEmpty(json) ? new List<OtherCharges>() : JsonConvert.DeserializeObject<List<OtherCharges>>(json));
            IsRefreshing = false;
        }

        void Show(List<OtherCharges> charges)
        {
            ListOtherCharges = new ObservableCollection<OtherCharges>(charges);
            // Each row is given 110 units of height; for example, 3 charges give 330.
            Height = charges.Count * 110;
        }

        /// <summary>
        /// Stores the charges numbered from 0 (their delete buttons' ids) with their total.
        /// </summary>
        void Store(List<OtherCharges> charges)
        {
            // Renumbering after every change keeps each ButtonID equal to its row's position, so
            // after a deletion the remaining rows again match their indexes.
            for (int i = 0; i < charges.Count; i++)
            {
                charges[i].ButtonID = i;
            }
            CrossSecureStorage.Current.SetValue("datosOtrosCargos", JsonConvert.SerializeObject(charges));
            // The sum is written with the current culture's ToString; an empty list stores "0".
            CrossSecureStorage.Current.SetValue("totalOtrosCargos", charges.Sum(c => c.montoCargo).ToString());
            Show(charges);
        }

        public void DeletetoList(List<OtherCharges> charges, int index)
        {
            // Matches by ButtonID, not by list position, so the charges need the ids that Store
            // assigned.
            charges.RemoveAll(c => c.ButtonID == index);
            Store(charges);
        }

        void ClearList()
        {
            // Deleting both keys means a later read finds neither a list nor a total, and the next
            // refresh shows an empty list.
            CrossSecureStorage.Current.DeleteKey("datosOtrosCargos");
            CrossSecureStorage.Current.DeleteKey("totalOtrosCargos");
            Show(new List<OtherCharges>());
        }
        #endregion

        #region Add form
        public ObservableCollection<TipoId> ListOtherChargesType { get; set; }

        TipoId selectOtherChargesType;
        public TipoId SelectOtherChargesType
        {
            get => selectOtherChargesType;
            set
            {
                selectOtherChargesType = value;
                OnPropertyChanged("SelectOtherChargesType");
                // The flags are recomputed on every pick. For example, "04" gives IsThird true,
                // IsOther false and IsService true, and a null selection clears IsPercent.
                IsOther = value?.id == "99";
                IsThird = value?.id == "04";
                // The service charge is a fixed 10% of the lines.
                IsService = value?.id != "06";
                IsPercent = value != null;
                // Picking "06" fills in 10 and computes its amount at once. The 10 stays in
                // Percent if another type is picked afterwards.
                if (value?.id == "06")
                {
                    Percent = "10";
                    CalculateAmount();
                }
            }
        }

        /// <summary>
        /// isService starts true, the same value the setter gives when no type is selected.
        /// </summary>
        bool isOther, isThird, isService = true, isPercent;
        public bool IsOther
        {
            get => isOther;
            set
            {
                isOther = value;
                OnPropertyChanged("IsOther");
            }
        }
        public bool IsThird
        {
            get => isThird;
            set
            {
                isThird = value;
                OnPropertyChanged("IsThird");
            }
        }
        public bool IsService
        {
            get => isService;
            set
            {
                isService = value;
                OnPropertyChanged("IsService");
            }
        }
        public bool IsPercent
        {
            get => isPercent;
            set
            {
                isPercent = value;
                OnPropertyChanged("IsPercent");
            }
        }

        string otherDocumentTypeText, idNumberThird, nameThird, detail, percent, amountCharge;
        public string OtherDocumentTypeText
        {
            get => otherDocumentTypeText;
            set
            {
                otherDocumentTypeText = value;
                OnPropertyChanged("OtherDocumentTypeText");
            }
        }
        public string IdNumberThird
        {
            get => idNumberThird;
            set
            {
                idNumberThird = value;
                OnPropertyChanged("IdNumberThird");
            }
        }
        public string NameThird
        {
            get => nameThird;
            set
            {
                nameThird = value;
                OnPropertyChanged("NameThird");
            }
        }
        public string Detail
        {
            get => detail;
            set
            {
                detail = value;
                OnPropertyChanged("Detail");
            }
        }
        public string Percent
        {
            get => percent;
            set
            {
                percent = value;
                OnPropertyChanged("Percent");
            }
        }
        public string AmountCharge
        {
            get => amountCharge;
            set
            {
                amountCharge = value;
                OnPropertyChanged("AmountCharge");
            }
        }

        public ObservableCollection<TipoId> ListTypeId { get; set; }

        TipoId selectTypeId;
        public TipoId SelectTypeId
        {
            get => selectTypeId;
            set
            {
                selectTypeId = value;
                OnPropertyChanged("SelectTypeId");
            }
        }

        public Command calculateAmountCommand { get; set; }
        public Command saveCommand { get; set; }

        /// <summary>
        /// Trims the text and turns a comma into a dot before the invariant parse; for example, "
        /// 12,5 " reads as 12.5.
        /// </summary>
        static bool TryNumber(string text, out decimal value) =>
            decimal.TryParse((text ?? "").Trim().Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out value);

        /// <summary>
        /// The percent of the lines' subtotal less discounts, as CrearFacturaVM.GetCalculateAmount.
        /// </summary>
        decimal AmountOf(decimal percentValue)
        {
            // A missing key counts as 0. For example, subtotal 20000 less discount 2000 at 10%
            // gives 1800.
            string sub = CrossSecureStorage.Current.GetValue("subTotal"), discount = CrossSecureStorage.Current.GetValue("descuentoTotal");
            decimal lines = (string.IsNullOrEmpty(sub) ? 0 : Convert.ToDecimal(sub)) - (string.IsNullOrEmpty(discount) ? 0 : Convert.ToDecimal(discount));
            return lines * percentValue / 100;
        }

        async void CalculateAmount()
        {
            // Only values in (0, 100] are accepted; otherwise the alert shows and AmountCharge
            // stays as it was.
            if (!TryNumber(Percent, out decimal value) || value <= 0 || value > 100)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorPercentOtherCharges, Languages.Accept);
                return;
            }
            // decimal.Round rounds midpoints to even. For example, 1800 colones at a rate of 550
            // is shown as "3.27".
            AmountCharge = decimal.Round(AmountOf(value) / typeChange, 2).ToString();
        }

        async void SaveOtherCharge()
        {
            decimal percentValue = 0, amount = 0;
            // A typed percent takes precedence; AmountCharge is checked and used only when Percent
            // is blank.
            bool hasPercent = !string.IsNullOrWhiteSpace(Percent);
            string error = null;
            if (SelectOtherChargesType == null || string.IsNullOrWhiteSpace(Detail) || (IsOther && string.IsNullOrWhiteSpace(OtherDocumentTypeText))
                || (IsThird && (SelectTypeId == null || string.IsNullOrWhiteSpace(IdNumberThird) || string.IsNullOrWhiteSpace(NameThird))))
            {
                error = Languages.ErrorOtherCharges;
            }
            else if (hasPercent && (!TryNumber(Percent, out percentValue) || percentValue <= 0 || percentValue > 100))
            {
                error = Languages.ErrorPercentOtherCharges;
            }
            else if (!hasPercent && (!TryNumber(AmountCharge, out amount) || amount <= 0))
            {
                error = Languages.ErrorOtherCharges;
            }
            if (error != null)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, error, Languages.Accept);
                return;
            }
            // Read again from storage so the new charge is appended to the stored list.
            string json = CrossSecureStorage.Current.GetValue("datosOtrosCargos");
            List<OtherCharges> charges = string.IsNullOrEmpty(json) ? new List<OtherCharges>() : JsonConvert.DeserializeObject<List<OtherCharges>>(json);
            // porcentaje stays 0 for a fixed-amount charge. The third-party fields are filled only
            // for type "04".
            charges.Add(new OtherCharges
            {
                tipoDocumento = SelectOtherChargesType.id,
                tipoDocumentoOtros = IsOther ? OtherDocumentTypeText : null,
                nombreDocumento = SelectOtherChargesType.name,
                detalle = Detail,
                porcentaje = percentValue,
                // A percent charge follows the lines (the editor recomputes it); a fixed one is typed in the document's currency.
                montoCargo = hasPercent ? AmountOf(percentValue) : amount * typeChange,
                nombreTercero = IsThird ? NameThird : null,
                numeroIdentidadTercero = IsThird ? IdNumberThird : null,
                tipoIdentificacionTercero = IsThird ? SelectTypeId.id : null
            });
            // For example, a new charge of 1800 added after one of 500 stores a total of "2300".
            Store(charges);
            await Application.Current.MainPage.Navigation.PopPopupAsync();
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            // Raises the event only when a handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
