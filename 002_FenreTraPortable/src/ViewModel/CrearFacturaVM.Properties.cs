/*
 * Holds the bindable state and commands of the invoice editor. The constructor reads the company
 * id from secure storage, sets the defaults (both VAT flags on, exchange rate "1", zero credit
 * days, row heights) and creates empty line lists and every command before it calls the three
 * loaders. Most properties raise PropertyChanged with their own name; the plain fields and
 * auto-properties raise none. Several setters save the current choice to secure storage: the rate,
 * the currency, the payment method and the positions of the picked items in their lists. The
 * currency and exchange-rate setters depend on each other, and choosing a payment method
 * recomputes the returned VAT once lines exist.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// Constructor, state and commands of the invoice editor; the other parts hold its methods.
    /// </summary>
    public partial class CrearFacturaVM : INotifyPropertyChanged
    {
        #region Commands
        /// <summary>
        /// Each command is assigned once in the constructor. These setters raise no change
        /// notification, so assigning a new command later would not reach an existing binding.
        /// </summary>
        public Command refreshCommand { get; set; }
        public Command selectCustomersCommand { get; set; }
        public Command selectProductsCommand { get; set; }
        public Command selectInvoiceCommand { get; set; }
        public Command getTypeChangeCommand { get; set; }
        public Command previewCommand { get; set; }
        public Command saveInvoiceCommand { get; set; }
        #endregion

        public CrearFacturaVM()
        {
            Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL");
            isIvai = true;
            isRegalia = true;
            // This assignment goes through the typeChange setter, so a new editor also sets
            // typeChangeCalculate to 1 and overwrites any stored "tipoCambio" with "1".
            typeChange = "1";
            daysCredit = "0";
            // These are the starting heights of the customer and product rows in the view.
            SizeRowCustomer = 245;
            SizeRowProduct = 135;
            // Both line lists exist before any command or loader runs. The payment-method setter
            // tests listproducts.Count, so it can run safely during loading.
            listproducts = new List<Producto>();
            ListInvoicesProducts = new ObservableCollection<Producto>();
            refreshCommand = new Command(ExecuteRefreshCommand);
            selectCustomersCommand = new Command(selectCustomers);
            selectProductsCommand = new Command(selectProducts);
            selectInvoiceCommand = new Command(selectInvoice);
            getTypeChangeCommand = new Command(getTypeChangeAsync);
            previewCommand = new Command(GetPreviewFormart);
            saveInvoiceCommand = new Command(saveInvoice);
            // The loaders run last, after the defaults, collections and commands above are in
            // place.
            GetTypesId();
            GetGenerals();
            GetConfiguracion();
        }

        #region Fields
        public string Cia_id { get; set; }
        public List<Producto> listproducts;
        public List<OtherCharges> DataOtherCharges;
        public Factura Factura { get; set; }
        public Proforma Proforma { get; set; }
        public long ivaInvoiceId;
        /// <summary>
        /// This is the numeric exchange rate used for conversions. It starts at 1, and the
        /// typeChange setter changes it only when the text parses to a positive decimal.
        /// </summary>
        public decimal typeChangeCalculate = 1;
        public decimal discountTotal;
        public decimal subTotal;
        public decimal totalDocument;
        public decimal taxeTotal;
        public decimal taxeEspecialTotal;
        public decimal ivaDevuelto;
        public decimal otherCharges;
        public string listEmails;
        /// <summary>
        /// Both flags are plain fields set to true by the constructor; changing them notifies no
        /// view.
        /// </summary>
        public bool isIvai;
        public bool isRegalia;
        public long BodegaId;
        public long ConfiguracionId;
        public string ProveedorId;
        public string ProveedorName;
        public long? Cia_id_rebaja_existencias;
        public ObservableCollection<Impuestos> listTaxes;
        /// <summary>
        /// This read-only wrapper raises nothing. If listTaxes is replaced, a binding sees the new
        /// collection only when it reads the property again.
        /// </summary>
        public ObservableCollection<Impuestos> ListTaxes => listTaxes;
        #endregion

        #region Properties
        /// <summary>
        /// Each property below first stores its backing field and then raises PropertyChanged with
        /// the property name as a string. The string must match the property name exactly, or bound
        /// views keep showing the old value.
        /// </summary>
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

        bool isEnabled = true;
        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        bool isRunning;
        public bool IsRunning
        {
            get => isRunning;
            set
            {
                isRunning = value;
                OnPropertyChanged("IsRunning");
            }
        }

        /// <summary>
        /// The field and property names differ only by case; the notification uses the lower-case
        /// property name "nameCustomer". Observation, DaysCredit and TypeChange follow the same
        /// pattern.
        /// </summary>
        string NameCustomer;
        public string nameCustomer
        {
            get => NameCustomer;
            set
            {
                NameCustomer = value;
                OnPropertyChanged("nameCustomer");
            }
        }

        string name;
        public string Name
        {
            get => name;
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        string email;
        public string Email
        {
            get => email;
            set
            {
                email = value;
                OnPropertyChanged("Email");
            }
        }

        string id;
        public string Id
        {
            get => id;
            set
            {
                id = value;
                OnPropertyChanged("Id");
            }
        }

        Cliente dataCustomer;
        public Cliente DataCustomer
        {
            get => dataCustomer;
            set
            {
                dataCustomer = value;
                OnPropertyChanged("DataCustomer");
            }
        }

        ObservableCollection<TipoId> listTypeId;
        public ObservableCollection<TipoId> ListTypeId
        {
            get => listTypeId;
            set
            {
                listTypeId = value;
                OnPropertyChanged("ListTypeId");
            }
        }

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

        string Observation;
        public string observation
        {
            get => Observation;
            set
            {
                Observation = value;
                OnPropertyChanged("observation");
            }
        }

        /// <summary>
        /// The credit term is kept as text and starts at "0".
        /// </summary>
        string DaysCredit;
        public string daysCredit
        {
            get => DaysCredit;
            set
            {
                DaysCredit = value;
                OnPropertyChanged("daysCredit");
            }
        }

        string TypeChange;
        /// <summary>
        /// Exchange rate text; it is also the stored "tipoCambio" and the divisor of USD amounts.
        /// </summary>
        public string typeChange
        {
            get => TypeChange;
            set
            {
                TypeChange = value;
                OnPropertyChanged("typeChange");
                // TryParse follows the current culture. Text that does not parse, or is zero or
                // negative, is still kept and shown, but it leaves typeChangeCalculate and the
                // stored rate at their last good values. For example, "540.5" sets the rate to
                // 540.5, while "0" or "" keeps the earlier rate.
                if (decimal.TryParse(value, out decimal rate) && rate > 0)
                {
                    typeChangeCalculate = rate;
                    // The raw text is stored, not the parsed decimal, so readers of "tipoCambio"
                    // get the same text and parse it again.
                    CrossSecureStorage.Current.SetValue("tipoCambio", value);
                }
            }
        }

        string ivaInvoiceOnCredit;
        public string IvaInvoiceOnCredit
        {
            get => ivaInvoiceOnCredit;
            set
            {
                ivaInvoiceOnCredit = value;
                OnPropertyChanged("IvaInvoiceOnCredit");
            }
        }

        string messageAlert;
        public string MessageAlert
        {
            get => messageAlert;
            set
            {
                messageAlert = value;
                OnPropertyChanged("MessageAlert");
            }
        }

        bool IsPagoDeIVAACredito;
        public bool isPagoDeIVAACredito
        {
            get => IsPagoDeIVAACredito;
            set
            {
                IsPagoDeIVAACredito = value;
                OnPropertyChanged("isPagoDeIVAACredito");
            }
        }

        string descountCustomer;
        public string DescountCustomer
        {
            get => descountCustomer;
            set
            {
                descountCustomer = value;
                OnPropertyChanged("DescountCustomer");
            }
        }

        string exonerationCustomer;
        public string ExonerationCustomer
        {
            get => exonerationCustomer;
            set
            {
                exonerationCustomer = value;
                OnPropertyChanged("ExonerationCustomer");
            }
        }

        bool haveDescountCustomer;
        public bool HaveDescountCustomer
        {
            get => haveDescountCustomer;
            set
            {
                haveDescountCustomer = value;
                OnPropertyChanged("HaveDescountCustomer");
            }
        }

        bool haveExonerationCustomer;
        public bool HaveExonerationCustomer
        {
            get => haveExonerationCustomer;
            set
            {
                haveExonerationCustomer = value;
                OnPropertyChanged("HaveExonerationCustomer");
            }
        }

        bool isCustomerSelected;
        public bool IsCustomerSelected
        {
            get => isCustomerSelected;
            set
            {
                isCustomerSelected = value;
                OnPropertyChanged("IsCustomerSelected");
            }
        }

        bool isCoinEnabled = true;
        public bool IsCoinEnabled
        {
            get => isCoinEnabled;
            set
            {
                isCoinEnabled = value;
                OnPropertyChanged("IsCoinEnabled");
            }
        }

        bool isTypeChange;
        public bool IsTypeChange
        {
            get => isTypeChange;
            set
            {
                isTypeChange = value;
                OnPropertyChanged("IsTypeChange");
            }
        }

        /// <summary>
        /// Both heights are in view units; the constructor sets 245 for the customer row and 135
        /// for the product row.
        /// </summary>
        int sizeRowCustomer;
        public int SizeRowCustomer
        {
            get => sizeRowCustomer;
            set
            {
                sizeRowCustomer = value;
                OnPropertyChanged("SizeRowCustomer");
            }
        }

        int sizeRowProduct;
        public int SizeRowProduct
        {
            get => sizeRowProduct;
            set
            {
                sizeRowProduct = value;
                OnPropertyChanged("SizeRowProduct");
            }
        }

        /// <summary>
        /// This property raises no notification, so the view does not see a change made after
        /// binding.
        /// </summary>
        public Contingency DataContingency { get; set; }

        ObservableCollection<Producto> listInvoicesProducts;
        public ObservableCollection<Producto> ListInvoicesProducts
        {
            get => listInvoicesProducts;
            set
            {
                listInvoicesProducts = value;
                OnPropertyChanged("ListInvoicesProducts");
            }
        }

        ObservableCollection<Moneda> listCoins;
        public ObservableCollection<Moneda> ListCoins
        {
            get => listCoins;
            set
            {
                listCoins = value;
                OnPropertyChanged("ListCoins");
            }
        }

        Moneda selectedCoin;
        /// <summary>
        /// A currency other than CRC asks for its exchange rate; CRC goes back to rate 1.
        /// </summary>
        public Moneda SelectedCoin
        {
            get => selectedCoin;
            set
            {
                selectedCoin = value;
                OnPropertyChanged("SelectedCoin");
                // A null selection is still announced, but it stores nothing and leaves
                // IsTypeChange and the rate unchanged.
                if (value == null)
                {
                    return;
                }
                CrossSecureStorage.Current.SetValue("selectedCoin", value.moneda_id);
                // ListCoins must be set before a coin is picked. IndexOf returns -1 for a coin
                // that is not in the list, and that "-1" is what gets stored.
                CrossSecureStorage.Current.SetValue("indexTipoMoneda", ListCoins.IndexOf(value).ToString());
                // For "USD" or any other code this becomes true. For "CRC" it becomes false, and
                // the rate is forced back to "1" below.
                IsTypeChange = value.moneda_id != "CRC";
                if (value.moneda_id == "CRC")
                {
                    // Going through the setter also resets typeChangeCalculate to 1 and stores
                    // "1". A non-CRC currency keeps whatever rate was last set until typeChange
                    // changes.
                    typeChange = "1";
                }
            }
        }

        ObservableCollection<gen_actividadesEconomicas> activityEconomic;
        public ObservableCollection<gen_actividadesEconomicas> ActivityEconomic
        {
            get => activityEconomic;
            set
            {
                activityEconomic = value;
                OnPropertyChanged("ActivityEconomic");
            }
        }

        gen_actividadesEconomicas selectedActivityEconomic;
        public gen_actividadesEconomicas SelectedActivityEconomic
        {
            get => selectedActivityEconomic;
            set
            {
                selectedActivityEconomic = value;
                OnPropertyChanged("SelectedActivityEconomic");
            }
        }

        ObservableCollection<FormaDePago> methodPayment;
        public ObservableCollection<FormaDePago> MethodPayment
        {
            get => methodPayment;
            set
            {
                methodPayment = value;
                OnPropertyChanged("MethodPayment");
            }
        }

        FormaDePago selectedMethodPayment;
        /// <summary>
        /// A change of payment method recomputes the VAT returned on the lines (card payments).
        /// </summary>
        public FormaDePago SelectedMethodPayment
        {
            get => selectedMethodPayment;
            set
            {
                selectedMethodPayment = value;
                OnPropertyChanged("SelectedMethodPayment");
                if (value == null)
                {
                    return;
                }
                // MethodPayment must already be loaded. The whole FormaDePago object is stored as
                // JSON under "tipoPago", next to its list position.
                CrossSecureStorage.Current.SetValue("indexFormaPago", MethodPayment.IndexOf(value).ToString());
                CrossSecureStorage.Current.SetValue("tipoPago", JsonConvert.SerializeObject(value));
                // The returned VAT is recomputed only when at least one line exists; with no lines
                // there is nothing to change.
                if (listproducts != null && listproducts.Count > 0)
                {
                    ChangeIvadevuelto();
                }
            }
        }

        ObservableCollection<TipoDePago> typePay;
        public ObservableCollection<TipoDePago> TypePay
        {
            get => typePay;
            set
            {
                typePay = value;
                OnPropertyChanged("TypePay");
            }
        }

        TipoDePago selectedTypePay;
        public TipoDePago SelectedTypePay
        {
            get => selectedTypePay;
            set
            {
                selectedTypePay = value;
                OnPropertyChanged("SelectedTypePay");
                // A null choice is announced but not stored, so the last saved position is kept.
                if (value != null)
                {
                    CrossSecureStorage.Current.SetValue("indexTipoPago", TypePay.IndexOf(value).ToString());
                }
            }
        }

        List<Bodega> listStorage;
        /// <summary>
        /// This is a plain List, so adding or removing warehouses notifies nothing. Assign a new
        /// list to refresh the picker.
        /// </summary>
        public List<Bodega> ListStorage
        {
            get => listStorage;
            set
            {
                listStorage = value;
                OnPropertyChanged("ListStorage");
            }
        }

        Bodega bodegaSelect;
        public Bodega BodegaSelect
        {
            get => bodegaSelect;
            set
            {
                bodegaSelect = value;
                OnPropertyChanged("BodegaSelect");
            }
        }

        bool afectaInventarios;
        public bool AfectaInventarios
        {
            get => afectaInventarios;
            set
            {
                afectaInventarios = value;
                OnPropertyChanged("AfectaInventarios");
            }
        }

        bool bodegaEnabled;
        public bool BodegaEnabled
        {
            get => bodegaEnabled;
            set
            {
                bodegaEnabled = value;
                OnPropertyChanged("BodegaEnabled");
            }
        }

        // Pharmacy and special-tax inputs, cleared with the form.
        public string RegistroMedicamento { get; set; }
        /// <summary>
        /// These inputs are auto-properties without notification, so the view does not learn of
        /// changes made in code.
        /// </summary>
        public string VIN { get; set; }
        public string CantidadUnidadMedida { get; set; }
        public string Proporcion { get; set; }
        public string Porcentaje { get; set; }
        public string ImpuestoUnidad { get; set; }
        public string Volumen { get; set; }
        public ObservableCollection<string> ListFormaFarmaceutica { get; set; }
        public string SelectedFormaFarmaceutica { get; set; }

        // Totals in colones and as shown in the document's currency.
        decimal DiscountTotalShow, SubTotalShow, TaxeTotalShow, TaxeTotalShowEspecial, OtherChargesShow, IvaDevueltoShow, TotalDocumentShow;
        /// <summary>
        /// Unlike the plain decimal fields above, each of these display totals notifies the view
        /// when set.
        /// </summary>
        public decimal discountTotalShow
        {
            get => DiscountTotalShow;
            set
            {
                DiscountTotalShow = value;
                OnPropertyChanged("discountTotalShow");
            }
        }
        public decimal subTotalShow
        {
            get => SubTotalShow;
            set
            {
                SubTotalShow = value;
                OnPropertyChanged("subTotalShow");
            }
        }
        public decimal taxeTotalShow
        {
            get => TaxeTotalShow;
            set
            {
                TaxeTotalShow = value;
                OnPropertyChanged("taxeTotalShow");
            }
        }
        public decimal taxeTotalShowEspecial
        {
            get => TaxeTotalShowEspecial;
            set
            {
                TaxeTotalShowEspecial = value;
                OnPropertyChanged("taxeTotalShowEspecial");
            }
        }
        public decimal otherChargesShow
        {
            get => OtherChargesShow;
            set
            {
                OtherChargesShow = value;
                OnPropertyChanged("otherChargesShow");
            }
        }
        public decimal ivaDevueltoShow
        {
            get => IvaDevueltoShow;
            set
            {
                IvaDevueltoShow = value;
                OnPropertyChanged("ivaDevueltoShow");
            }
        }
        public decimal totalDocumentShow
        {
            get => TotalDocumentShow;
            set
            {
                TotalDocumentShow = value;
                OnPropertyChanged("totalDocumentShow");
            }
        }
        #endregion
    }
}
