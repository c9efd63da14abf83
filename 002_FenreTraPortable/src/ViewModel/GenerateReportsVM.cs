/*
 * Builds the parameter screen for one report and sends the request that generates it. The
 * constructor reads the company id and a SignalR connection id from secure storage. It then
 * matches the report's display name to turn on flags naming the filters that report needs.
 * GetDataReportType loads only the pick lists whose flags are set and preselects the leading "all"
 * entry where a list has one. saveCommand runs SaveData, which matches the display name again and
 * calls one generator. The generator turns the chosen dates and selections into text, adds the
 * format code for the chosen extension, and forwards everything on a new Reports object. SaveData
 * then shows success or failure and closes the popup. The selections and date members are the
 * shared state that the generators read at the moment of generation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.ComponentModel;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// Implements INotifyPropertyChanged by hand: each wrapping property raises PropertyChanged
    /// under its own name through OnPropertyChanged. The generators read the lower-case backing
    /// members directly, so the value they send is whatever was last stored, by either name.
    /// </summary>
    public class GenerateReportsVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Company id exactly as stored under "ciaFCL". Every request object parses it with
        /// long.Parse, so a null or non-numeric value throws at the first request. The surrounding
        /// catch turns that into a load-error alert or a false generator result.
        /// </summary>
        public string Cia_id { get; set; }
        public string signalRConn { get; set; }   //indica id para llamada SignalR
        /// <summary>
        /// The report chosen before this object was built. Its reporte_nombreshow picks the flag
        /// set in GetSpesificReport and the generator in SaveData. It also supplies the per-format
        /// codes, the name sent as reporte_nombre, and the nameCompleted text shown in the result
        /// messages.
        /// </summary>
        public Reports Report { get; set; }

        /// <summary>
        /// Customer picked for the three per-customer reports. SaveData refuses to run those
        /// reports while this is null, and their generators read its Cliente_id.
        /// </summary>
        public Cliente CustumerSelected { get; set; }
        /// <summary>
        /// Unfiltered customer list from the last GetCustomers call, kept so GetCustumerFilter can
        /// narrow it again and again without another request.
        /// </summary>
        public List<Cliente> ListCustumerSelected { get; set; }
        /// <summary>
        /// Auto-property that DateEnd wraps, so both names share one value, but only writes through
        /// DateEnd raise PropertyChanged. Every generator reads this member: it is the end of a
        /// range, or the only cutoff date for the balance reports.
        /// </summary>
        public DateTime dateEnd { get; set; }

        public DateTime DateEnd
        {
            get { return dateEnd; }
            set
            {
                dateEnd = value;
                OnPropertyChanged("DateEnd");
            }
        }

        /// <summary>
        /// Start of the range for two-date reports. The constructor sets it directly, so its first
        /// value raises no change event; only writes through DateStart do.
        /// </summary>
        public DateTime dateStart { get; set; }
        public DateTime DateStart
        {
            get { return dateStart; }
            set
            {
                dateStart = value;
                OnPropertyChanged("DateStart");
            }
        }


        /// <summary>
        /// Set to the current time by the constructor. None of the generators read it, because the
        /// single-date reports take dateEnd instead.
        /// </summary>
        public DateTime date { get; set; }
        public DateTime Date
        {
            get { return date; }
            set
            {
                date = value;
                OnPropertyChanged("Date");
            }
        }

        /// <summary>
        /// Storage for MinDate; holds the value parsed in the constructor.
        /// </summary>
        public DateTime minDate { get; set; }
        public DateTime MinDate
        {
            get { return minDate; }
            set
            {
                minDate = value;
                OnPropertyChanged("MinDate");
            }
        }


        /// <summary>
        /// new bool() is false, so this and every other flag starts off until GetSpesificReport or
        /// a binding sets it. Three generators read IsDetailed and send "1" when it is true and "0"
        /// otherwise.
        /// </summary>
        public bool isDetailed = new bool();
        public bool IsDetailed
        {
            get { return isDetailed; }
            set
            {
                isDetailed = value;
                OnPropertyChanged("IsDetailed");
            }
        }

        /// <summary>
        /// Turned on by GetSpesificReport for the three reports whose generators send the detailed
        /// value. No method of this class reads it.
        /// </summary>
        public bool isDetailedShow = new bool();
        public bool IsDetailedShow
        {
            get { return isDetailedShow; }
            set
            {
                isDetailedShow = value;
                OnPropertyChanged("IsDetailedShow");
            }
        }

        /// <summary>
        /// Sent as a bool by the four single-cutoff generators: customers with balance, maturities,
        /// account statement and aging analysis.
        /// </summary>
        public bool isCredit = new bool();
        public bool IsCredit
        {
            get { return isCredit; }
            set
            {
                isCredit = value;
                OnPropertyChanged("IsCredit");
            }
        }
        /// <summary>
        /// Turned on for those same four balance reports; not read anywhere in this class.
        /// </summary>
        public bool isCreditShow = new bool();
        public bool IsCreditShow
        {
            get { return isCreditShow; }
            set
            {
                isCreditShow = value;
                OnPropertyChanged("IsCreditShow");
            }
        }
        /// <summary>
        /// When true, GetDataReportType fetches currencies and tries to preselect one. Generators
        /// that send SelectCoin.moneda_id depend on this load having happened.
        /// </summary>
        public bool isCoin = new bool();
        public bool IsCoin
        {
            get { return isCoin; }
            set
            {
                isCoin = value;
                OnPropertyChanged("IsCoin");
            }
        }

        /// <summary>
        /// When true, GetDataReportType fetches customers into both ListCustomer and
        /// ListCustumerSelected.
        /// </summary>
        public bool isCustomer = new bool();
        public bool IsCustomer
        {
            get { return isCustomer; }
            set
            {
                isCustomer = value;
                OnPropertyChanged("IsCustomer");
            }
        }
        /// <summary>
        /// When true, the economic activity list is fetched with a synthetic leading entry coded
        /// "0", and that entry is preselected.
        /// </summary>
        public bool isActivity = new bool();
        public bool IsActivity
        {
            get { return isActivity; }
            set
            {
                isActivity = value;
                OnPropertyChanged("IsActivity");
            }
        }

        /// <summary>
        /// When true, GetDataReportType builds the fixed document-type list and preselects its
        /// "ALL" entry.
        /// </summary>
        public bool isDocument = new bool();
        public bool IsDocument
        {
            get { return isDocument; }
            set
            {
                isDocument = value;
                OnPropertyChanged("IsDocument");
            }
        }
        /// <summary>
        /// When true, users are fetched with a synthetic leading entry whose usuario_id is 0, and
        /// that entry is preselected.
        /// </summary>
        public bool isUser = new bool();
        public bool IsUser
        {
            get { return isUser; }
            set
            {
                isUser = value;
                OnPropertyChanged("IsUser");
            }
        }

        /// <summary>
        /// When true, providers are fetched, but none is preselected, so SelectProvider stays null
        /// until something outside this class assigns it.
        /// </summary>
        public bool isProvider = new bool();
        public bool IsProvider
        {
            get { return isProvider; }
            set
            {
                isProvider = value;
                OnPropertyChanged("IsProvider");
            }
        }
        /// <summary>
        /// Turned on for the four reports that take one cutoff date instead of a range; not read
        /// anywhere in this class.
        /// </summary>
        public bool isDate = new bool();
        public bool IsDate
        {
            get { return isDate; }
            set
            {
                isDate = value;
                OnPropertyChanged("IsDate");
            }
        }

        /// <summary>
        /// Turned on for the range-based reports; not read anywhere in this class.
        /// </summary>
        public bool isDateShow = new bool();
        public bool IsDateShow
        {
            get { return isDateShow; }
            set
            {
                isDateShow = value;
                OnPropertyChanged("IsDateShow");
            }
        }

        /// <summary>
        /// Customer list for display. GetDataReportType replaces it wholesale instead of editing it
        /// in place, so the setter's change event is what announces the new list.
        /// </summary>
        private ObservableCollection<Cliente> customers = null;
        public ObservableCollection<Cliente> ListCustomer
        {
            get { return customers; }
            set
            {
                customers = value;
                OnPropertyChanged("ListCustomer");
            }
        }

        /// <summary>
        /// Currency list, replaced as a whole. The matching selection is assigned right after it,
        /// so a view sees the list before the selection.
        /// </summary>
        private ObservableCollection<Moneda> Coin = null;
        public ObservableCollection<Moneda> ListCoin
        {
            get { return Coin; }
            set
            {
                Coin = value;
                OnPropertyChanged("ListCoin");
            }
        }

        /// <summary>
        /// Currency whose moneda_id several generators send. If it is null when they run, the
        /// dereference throws and they return false.
        /// </summary>
        public Moneda selectCoin;
        public Moneda SelectCoin
        {
            get { return selectCoin; }
            set
            {
                selectCoin = value;
                OnPropertyChanged("SelectCoin");
            }
        }

        private ObservableCollection<gen_actividadesEconomicas> Activity = null;
        public ObservableCollection<gen_actividadesEconomicas> ListActivities
        {
            get { return Activity; }
            set
            {
                Activity = value;
                OnPropertyChanged("ListActivities");
            }
        }
        /// <summary>
        /// Activity whose codigo is sent by the document and reception generators. The leading "0"
        /// entry is the default.
        /// </summary>
        public gen_actividadesEconomicas selectActivity;
        public gen_actividadesEconomicas SelectActivity
        {
            get { return selectActivity; }
            set
            {
                selectActivity = value;
                OnPropertyChanged("SelectActivity");
            }
        }

        /// <summary>
        /// Document-type list, rebuilt by each GetDocuments call.
        /// </summary>
        private ObservableCollection<Documentos> Documents = null;
        public ObservableCollection<Documentos> ListDocuments
        {
            get { return Documents; }
            set
            {
                Documents = value;
                OnPropertyChanged("ListDocuments");
            }
        }

        /// <summary>
        /// Document type whose documento_id is sent, with "ALL" as the default. If it is null, the
        /// generators that read it throw and return false.
        /// </summary>
        public Documentos selectDocuments;
        public Documentos SelectDocuments
        {
            get { return selectDocuments; }
            set
            {
                selectDocuments = value;
                OnPropertyChanged("SelectDocuments");
            }
        }

        /// <summary>
        /// User list, replaced as a whole, led by the synthetic id 0 entry.
        /// </summary>
        private ObservableCollection<User> Users = null;
        public ObservableCollection<User> ListUsers
        {
            get { return Users; }
            set
            {
                Users = value;
                OnPropertyChanged("ListUsers");
            }
        }

        /// <summary>
        /// User whose numeric usuario_id is sent by the per-user generators. 0 comes from the
        /// leading entry.
        /// </summary>
        public User selectUsers;
        public User SelectUsers
        {
            get { return selectUsers; }
            set
            {
                selectUsers = value;
                OnPropertyChanged("SelectUsers");
            }
        }

        /// <summary>
        /// Provider list, replaced as a whole, with no synthetic leading entry.
        /// </summary>
        private ObservableCollection<Proveedor> Provider = null;
        public ObservableCollection<Proveedor> ListProvider
        {
            get { return Provider; }
            set
            {
                Provider = value;
                OnPropertyChanged("ListProvider");
            }
        }

        /// <summary>
        /// Provider whose identificacion is sent by the provider reception generator. A null value
        /// there throws and yields false.
        /// </summary>
        public Proveedor selectProvider;
        public Proveedor SelectProvider
        {
            get { return selectProvider; }
            set
            {
                selectProvider = value;
                OnPropertyChanged("SelectProvider");
            }
        }

        /// <summary>
        /// Wraps SaveData. It is built with no can-execute delegate, so CanExecute always reports
        /// true.
        /// </summary>
        public Command saveCommand { get; set; }



        /// <summary>
        /// Reads the stored ids before GetSpesificReport runs and before the command exists. The
        /// dates go into the backing members, so none of these initial values raises
        /// PropertyChanged. AddMonths clamps the day: from the 31st of a month whose previous month
        /// has 30 days, the start lands on the 30th.
        /// </summary>
        public GenerateReportsVM(Reports reports)
        {
            Report = reports;
            // Convert.ToDateTime parses the text with the current culture. A text it cannot read
            // would throw here, inside the constructor.
            minDate = Convert.ToDateTime("1900 - 01 - 01");
            dateStart = DateTime.Now.AddMonths(-1);
            dateEnd = DateTime.Now;
            date = DateTime.Now;

            Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL");
            signalRConn = CrossSecureStorage.Current.GetValue("signalRConn");
            // Sets the filter flags from the display name. GetDataReportType reads those flags, so
            // lists load correctly only after this has run.
            GetSpesificReport();
            saveCommand = new Command(SaveData);
        }

        /// <summary>
        /// Compares the display name with a fixed set of exact, case-sensitive texts. The ifs test
        /// distinct texts, so at most one block runs, and an unknown name leaves every flag false.
        /// It writes backing fields, so no PropertyChanged fires for these flags. For example,
        /// "Listado de Documentos por Cliente" turns on the customer, currency and date-range
        /// flags, so only customers and currencies are fetched later.
        /// </summary>
        void GetSpesificReport()
        {
            // Turns on all three list flags this generator dereferences (document, currency,
            // activity); leaving one off would leave that selection null and make generation
            // return false.
            if (Report.reporte_nombreshow == "Listado de Documentos")
            {
                isDocument = true;
                isCoin = true;
                isActivity = true;
                isDateShow = true;
            }


            if (Report.reporte_nombreshow == "Listado de Documentos por Cliente")
            {
                isCustomer = true;
                isCoin = true;
                isDateShow = true;
            }


            if (Report.reporte_nombreshow == "Documentos por Usuario")
            {
                isCoin = true;
                isUser = true;
                isDateShow = true;
            }


            // Only a date range; its generator sends no selection at all.
            if (Report.reporte_nombreshow == "Ventas de Producto")
            {
                isDateShow = true;
            }


            // Customer plus the detailed option; the generator sends the customer id and
            // IsDetailed as "1" or "0".
            if (Report.reporte_nombreshow == "Ventas de Producto por Cliente")
            {
                isCustomer = true;
                isDetailedShow = true;
                isDateShow = true;
            }


            if (Report.reporte_nombreshow == "Ingresos por Cliente Resumido")
            {
                isDateShow = true;
            }


            if (Report.reporte_nombreshow == "Listado de Facturas de Compra")
            {
                isCoin = true;
                isDateShow = true;
            }



            // Balance reports use isDate instead of isDateShow and add the credit option. This
            // matches generators that send only dateEnd and IsCredit.
            if (Report.reporte_nombreshow == "Listado de Clientes con Saldo")
            {
                isCreditShow = true;
                isDate = true;
            }


            if (Report.reporte_nombreshow == "Impuestos por Documento")
            {
                isCoin = true;
                isDocument = true;
                isActivity = true;
                isDateShow = true;
            }


            if (Report.reporte_nombreshow == "Listado de Vencimientos")
            {
                isCreditShow = true;
                isDate = true;
            }

            // The only balance report that also needs a customer; SaveData blocks it until
            // CustumerSelected is set.
            if (Report.reporte_nombreshow == "Estado de Cuenta por Cliente")
            {
                isCustomer = true;
                isDetailedShow = true;
                isCreditShow = true;
                isDate = true;
            }

            if (Report.reporte_nombreshow == "Análisis de Antiguedad de Saldos")
            {
                isDetailedShow = true;
                isCreditShow = true;
                isDate = true;
            }

            if (Report.reporte_nombreshow == "Tipos de Pago por Fecha")
            {
                isDateShow = true;
            }


            if (Report.reporte_nombreshow == "Tipos de Pago por Usuario")
            {
                isUser = true;
                isDateShow = true;
            }

            if (Report.reporte_nombreshow == "Recepciones por Usuario")
            {
                isUser = true;
                isDateShow = true;
            }

            // Provider and currency, both dereferenced by its generator; no provider is
            // preselected.
            if (Report.reporte_nombreshow == "Recepciones por Proveedor")
            {
                isCoin = true;
                isProvider = true;
                isDateShow = true;
            }


            // Document and activity but no currency, matching a generator that sends no moneda_id.
            if (Report.reporte_nombreshow == "Recepciones por Fecha")
            {
                isDocument = true;
                isActivity = true;
                isDateShow = true;
            }

            if (Report.reporte_nombreshow == "Documentos Recepcionados")
            {
                isDocument = true;
                isActivity = true;
                isCoin = true;
                isDateShow = true;
            }

            if (Report.reporte_nombreshow == "Impuestos por Recepción")
            {
                isDocument = true;
                isActivity = true;
                isCoin = true;
                isDateShow = true;
            }
        }

        /// <summary>
        /// Loads only the lists flagged for this report, one request at a time in a fixed order,
        /// under a loading dialog that closes when the using block ends. Because it is async void,
        /// callers cannot await it or observe its exceptions. Any failure, including a bad Cia_id
        /// parse, skips the remaining loads and shows one generic alert. Lists loaded before the
        /// failure keep their new values.
        /// </summary>
        public async void GetDataReportType()
        {
            try
            {
                using (var dialog = Acr.UserDialogs.UserDialogs.Instance.Loading(Languages.Loading, maskType: Acr.UserDialogs.MaskType.None))
                {
                    if (IsDocument)
                    {
                        // Synchronous and local, so it cannot fail on storage or network.
                        GetDocuments();
                    }

                    if (IsCustomer)
                    {
                        List<Cliente> custumers = await GetCustomers();
                        // ListCustumerSelected keeps the raw list for filtering, while this wraps
                        // its items for display.
                        ListCustomer = new ObservableCollection<Cliente>(custumers);
                    }

                    if (IsActivity)
                    {
                        List<gen_actividadesEconomicas> activities = await GetActivities();
                        ListActivities = new ObservableCollection<gen_actividadesEconomicas>(activities);
                        // Preselects the "0" entry that GetActivities inserts first.
                        // FirstOrDefault returns the first match, so a server entry also coded "0"
                        // further down is never chosen.
                        SelectActivity = ListActivities.FirstOrDefault(a => a.codigo == "0");
                    }

                    if (IsCoin)
                    {
                        List<Moneda> coins = await GetCoin();
                        ListCoin = new ObservableCollection<Moneda>(coins);
                        // Preselects the currency whose id is "CRC". If the server returns none,
                        // SelectCoin becomes null and currency-based generators fail until one is
                        // picked.
                        SelectCoin = ListCoin.FirstOrDefault(x => x.moneda_id == "CRC");
                    }

                    if (IsProvider)
                    {
                        List<Proveedor> provider = await GetProvider();
                        // No default is chosen for providers.
                        ListProvider = new ObservableCollection<Proveedor>(provider);
                    }

                    if (IsUser)
                    {
                        List<User> user = await GetUser();
                        ListUsers = new ObservableCollection<User>(user);
                        // Preselects the usuario_id 0 entry that GetUser inserts at the front.
                        SelectUsers = ListUsers.FirstOrDefault(x => x.usuario_id == 0);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception itself is discarded; the user sees only the generic load-error
                // text.
                await App.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorLoadingData, Languages.Accept);
            }
        }

        /// <summary>
        /// Builds a request carrying the parsed company id and a freshly read token. The result is
        /// stored in ListCustumerSelected as well as returned, so later filtering works on this
        /// same list.
        /// </summary>
        public async Task<List<Cliente>> GetCustomers()
        {
            Cliente customer = new Cliente
            {
                Cia_id = long.Parse(Cia_id),
                Token = CrossSecureStorage.Current.GetValue("tokenFCL")
            };
            ListCustumerSelected = await customer.GetClientes();
            return ListCustumerSelected;
        }

        /// <summary>
        /// Same request pattern as the other fetches; the list is returned as received, with no
        /// synthetic entry.
        /// </summary>
        public async Task<List<Moneda>> GetCoin()
        {
            Moneda coinrequest = new Moneda
            {
                Cia_id = long.Parse(Cia_id),
                Token = CrossSecureStorage.Current.GetValue("tokenFCL")
            };
            List<Moneda> listCoin = await coinrequest.GetCoins();
            return listCoin;
        }

        public async Task<List<gen_actividadesEconomicas>> GetActivities()
        {
            ActividadEconomica activityrequest = new ActividadEconomica
            {
                Cia_id = long.Parse(Cia_id),
                Token = CrossSecureStorage.Current.GetValue("tokenFCL")
            };
            List<gen_actividadesEconomicas> listActivity = await activityrequest.GetActividadEconomica();
            // Insert at index 0 moves every server item back one place. A null list would throw
            // here, and the caller's catch handles it.
            listActivity.Insert(0, new gen_actividadesEconomicas { nombre = "Todos", codigo = "0" });
            return listActivity;
        }

        /// <summary>
        /// Only the Obj payload of the Reply is returned; the reply's other members are not looked
        /// at.
        /// </summary>
        public async Task<List<Proveedor>> GetProvider()
        {
            Proveedor providerrequest = new Proveedor
            {
                Cia_id = long.Parse(Cia_id),
                Token = CrossSecureStorage.Current.GetValue("tokenFCL")
            };
            Reply<List<Proveedor>> listProvider = await providerrequest.GetListProvider();

            return listProvider.Obj;
        }

        /// <summary>
        /// Same request pattern, for the user list.
        /// </summary>
        public async Task<List<User>> GetUser()
        {
            User userrequest = new User
            {
                Cia_id = long.Parse(Cia_id),
                Token = CrossSecureStorage.Current.GetValue("tokenFCL")
            };
            Reply<List<User>> listUser = await userrequest.GetListUser();
            listUser.Obj.Insert(0, new User { nombre = "Todos", usuario_id = 0 });
            return listUser.Obj;
        }

        /// <summary>
        /// Builds five fixed document types plus a leading "ALL" entry, publishes them and
        /// preselects "ALL". Each call replaces the list and resets the selection to "ALL".
        /// </summary>
        public void GetDocuments()
        {
            var documents = new List<Documentos>
            {
                new Documentos { documento_id = "FC", nombre = "Facturas"},
                new Documentos { documento_id = "FE", nombre = "Facturas Exportación"},
                new Documentos { documento_id = "TQ", nombre = "Tiquetes"},
                new Documentos { documento_id = "NC", nombre = "Notas de Crédito"},
                new Documentos { documento_id = "ND", nombre = "Notas de Débito"},
            };


            documents.Insert(0, new Documentos { documento_id = "ALL", nombre = "Todos" });
            ListDocuments = new ObservableCollection<Documentos>(documents);
            SelectDocuments = ListDocuments.FirstOrDefault(d => d.documento_id == "ALL");
        }

        /// <summary>
        /// Case-insensitive prefix match on nombre, using invariant-culture rules, over the last
        /// fetched customer list. Empty text matches every customer. "co" keeps names beginning
        /// "Co", "CO" or "co" and drops names that contain it only later. GetCustomers must have
        /// run first, because Where throws on a null list; a customer whose nombre is null also
        /// throws.
        /// </summary>
        public List<Cliente> GetCustumerFilter(string text)
        {
            List<Cliente> listcustomers = ListCustumerSelected.Where(x => x.nombre.StartsWith(text, StringComparison.InvariantCultureIgnoreCase)).ToList();
            return listcustomers;
        }

        /// <summary>
        /// Runs under a loading dialog: picks one generator by display name, shows a success or
        /// error alert, then pops the topmost popup. The three per-customer reports return early
        /// when no customer is selected. Returning leaves the using block, which closes the dialog,
        /// and skips the pop, so the popup stays open for a choice.
        /// </summary>
        async void SaveData()
        {
            try
            {
                using (var dialog = Acr.UserDialogs.UserDialogs.Instance.Loading(Languages.GeneratingDocument, maskType: Acr.UserDialogs.MaskType.None))
                {
                    // Starts true, so the error alert appears only when a generator that actually
                    // ran returns false.
                    bool result = true;
                    if (Report.reporte_nombreshow == "Listado de Documentos")
                    {
                        result = await GetReportListDocuments(Report, Report.tipoExtension);
                    }

                    if (Report.reporte_nombreshow == "Listado de Documentos por Cliente")
                    {
                        // Checked here because the generator reads CustumerSelected.Cliente_id and
                        // would otherwise throw and come back as a generic failure.
                        if (CustumerSelected != null)
                        {
                            result = await GetReportDocumentsCustomer(Report, Report.tipoExtension);
                        }
                        else
                        {
                            await App.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorSelectCustomer, Languages.Accept);
                            // Returning here skips PopPopupAsync, so the screen stays open.
                            return;
                        }
                    }

                    if (Report.reporte_nombreshow == "Documentos por Usuario")
                    {
                        result = await GetReportListDocumentsUser(Report, Report.tipoExtension);
                    }

                    if (Report.reporte_nombreshow == "Ventas de Producto")
                    {
                        result = await GetReportBuyProducts(Report, Report.tipoExtension);
                    }

                    if (Report.reporte_nombreshow == "Ventas de Producto por Cliente")
                    {
                        if (CustumerSelected != null)
                        {
                            // Same customer guard; this generator also sends IsDetailed.
                            result = await GetReportBuyProductsCustomer(Report, Report.tipoExtension);
                        }
                        else
                        {
                            await App.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorSelectCustomer, Languages.Accept);
                            return;
                        }
                    }

                    if (Report.reporte_nombreshow == "Ingresos por Cliente Resumido")
                    {
                        result = await GetReportCustumerSummarized(Report, Report.tipoExtension);
                    }

                    if (Report.reporte_nombreshow == "Listado de Facturas de Compra")
                    {
                        result = await GetReportListDocumentsBuy(Report, Report.tipoExtension);
                    }

                    if (Report.reporte_nombreshow == "Listado de Clientes con Saldo")
                    {
                        result = await GetReportListCustomerSalary(Report, Report.tipoExtension);
                    }

                    if (Report.reporte_nombreshow == "Impuestos por Documento")
                    {
                        result = await GetReportListDocumentsTaxes(Report, Report.tipoExtension);
                    }

                    if (Report.reporte_nombreshow == "Listado de Vencimientos")
                    {
                        result = await GetReportListMaturities(Report, Report.tipoExtension);
                    }

                    if (Report.reporte_nombreshow == "Estado de Cuenta por Cliente")
                    {
                        if (CustumerSelected != null)
                        {
                            // Same customer guard; this one sends a single cutoff date, the
                            // customer, the detailed value and the credit flag.
                            result = await GetReportAccountState(Report, Report.tipoExtension);
                        }
                        else
                        {
                            await App.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorSelectCustomer, Languages.Accept);
                            return;
                        }
                    }

                    if (Report.reporte_nombreshow == "Análisis de Antiguedad de Saldos")
                    {
                        result = await GetReportAnalysisOldSalary(Report, Report.tipoExtension);
                    }

                    if (Report.reporte_nombreshow == "Tipos de Pago por Fecha")
                    {
                        result = await GetReportTypesPayDate(Report, Report.tipoExtension);
                    }

                    if (Report.reporte_nombreshow == "Tipos de Pago por Usuario")
                    {
                        result = await GetReportTypesPayUserDate(Report, Report.tipoExtension);
                    }

                    if (Report.reporte_nombreshow == "Recepciones por Usuario")
                    {
                        result = await GetReportListReceptionDocumentsUser(Report, Report.tipoExtension);
                    }

                    if (Report.reporte_nombreshow == "Recepciones por Proveedor")
                    {
                        result = await GetReportListReceptionDocumentsProvider(Report, Report.tipoExtension);
                    }

                    if (Report.reporte_nombreshow == "Recepciones por Fecha")
                    {
                        result = await GetReportListReceptionDocumentsRequest(Report, Report.tipoExtension);
                    }

                    if (Report.reporte_nombreshow == "Documentos Recepcionados")
                    {
                        result = await GetReportListReceptionDocuments(Report, Report.tipoExtension);
                    }

                    if (Report.reporte_nombreshow == "Impuestos por Recepción")
                    {
                        result = await GetReportListReceptionTaxes(Report, Report.tipoExtension);
                    }

                    // Both messages join Languages text, nameCompleted and the extension with
                    // single spaces; the error form ends with " *".
                    if (result)
                    {
                        await App.Current.MainPage.DisplayAlert(Languages.Message, Languages.Generated + " " + Report.nameCompleted + " " + Report.tipoExtension + " " + Languages.ReportMessage, Languages.Accept);
                    }
                    else
                    {
                        await App.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorGenerated + " " + Report.nameCompleted + " " + Report.tipoExtension + " *", Languages.Accept);
                    }
                }
            }
            catch (Exception ex)
            {
                // Generators catch their own exceptions, so anything caught here comes from the
                // dialog, the dispatch or the success and error alerts. It shows the same text as
                // a false result, then falls through to the pop.
                await App.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorGenerated + " " + Report.nameCompleted + " " + Report.tipoExtension + " *", Languages.Accept);
            }

            // Runs after success, a false result or a caught exception, but not after the
            // missing-customer returns.
            await App.Current.MainPage.Navigation.PopPopupAsync();
        }

        /// <summary>
        /// Pattern shared by every generator: build a Reports request with the parsed company id
        /// and a freshly read token, pick the format code for the extension, format the dates, call
        /// one Reports method and return its bool. Any exception, including a null selection or a
        /// bad company id, becomes false. This one filters by range, currency, document type and
        /// activity.
        /// </summary>
        public async Task<bool> GetReportListDocuments(Reports dataReport, string type)
        {
            try
            {
                bool result = true;

                Reports reports = new Reports
                {
                    Cia_id = long.Parse(Cia_id),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };

                // "xls" takes code_extension_Xmls, "doc" the Word code and "pdf" the Pdf code. The
                // comparisons are exact and case-sensitive, so "PDF" or any other text leaves code
                // empty while the request is still sent.
                string code = string.Empty;
                if (type == "xls")
                {
                    code = dataReport.code_extension_Xmls;

                }
                if (type == "doc")
                {
                    code = dataReport.code_extension_Word;


                }
                if (type == "pdf")
                {
                    code = dataReport.code_extension_Pdf;


                }
                // H gives the hour without padding, so 9:05:07 in the morning is written as
                // 9:05:07, not 09:05:07. The month and day always get two digits, and the slash is
                // the current culture's date separator.
                string dateIn = $"{dateStart:yyyy/MM/dd H:mm:ss}";
                string dateFn = $"{dateEnd:yyyy/MM/dd H:mm:ss}";
                // Argument order: start, end, currency id, server report name, extension, format
                // code, connection id, document id, activity code. Three selections are
                // dereferenced here.
                result = await reports.GetReportListadoDocumentos(dateIn, dateFn, SelectCoin.moneda_id, dataReport.reporte_nombre, type, code, signalRConn, SelectDocuments.documento_id,SelectActivity.codigo);

                return result;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Purchase invoice listing: range and currency only, with no document or activity filter.
        /// </summary>
        public async Task<bool> GetReportListDocumentsBuy(Reports dataReport, string type)
        {
            try
            {
                bool result = true;

                Reports reports = new Reports
                {
                    Cia_id = long.Parse(Cia_id),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };

                string code = string.Empty;
                if (type == "xls")
                {
                    code = dataReport.code_extension_Xmls;

                }
                if (type == "doc")
                {
                    code = dataReport.code_extension_Word;


                }
                if (type == "pdf")
                {
                    code = dataReport.code_extension_Pdf;


                }

                string dateIn = $"{dateStart:yyyy/MM/dd H:mm:ss}";
                string dateFn = $"{dateEnd:yyyy/MM/dd H:mm:ss}";
                // Sends the currency id with the usual name, extension, code and connection id.
                result = await reports.GetReportListadoDocumentosCompra(dateIn, dateFn, SelectCoin.moneda_id, dataReport.reporte_nombre, type, code, signalRConn);

                return result;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Same arguments as the document listing, including the document and activity codes, sent
        /// to the per-document tax request.
        /// </summary>
        public async Task<bool> GetReportListDocumentsTaxes(Reports dataReport, string type)
        {
            try
            {
                bool result = true;

                Reports reports = new Reports
                {
                    Cia_id = long.Parse(Cia_id),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };

                string code = string.Empty;
                if (type == "xls")
                {
                    code = dataReport.code_extension_Xmls;

                }
                if (type == "doc")
                {
                    code = dataReport.code_extension_Word;


                }
                if (type == "pdf")
                {
                    code = dataReport.code_extension_Pdf;


                }
                string dateIn = $"{dateStart:yyyy/MM/dd H:mm:ss}";
                string dateFn = $"{dateEnd:yyyy/MM/dd H:mm:ss}";
                result = await reports.GetReportListadoDocumentosImpuestos(dateIn, dateFn, SelectCoin.moneda_id, dataReport.reporte_nombre, type, code, signalRConn, SelectDocuments.documento_id, SelectActivity.codigo);

                return result;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        //Ventas de Producto
        public async Task<bool> GetReportBuyProducts(Reports dataReport, string type)
        {
            try
            {
                bool result = true;

                Reports reports = new Reports
                {
                    Cia_id = long.Parse(Cia_id),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };

                string code = string.Empty;
                if (type == "xls")
                {
                    code = dataReport.code_extension_Xmls;

                }
                if (type == "doc")
                {
                    code = dataReport.code_extension_Word;


                }
                if (type == "pdf")
                {
                    code = dataReport.code_extension_Pdf;


                }
                string dateIn = $"{dateStart:yyyy/MM/dd H:mm:ss}";
                string dateFn = $"{dateEnd:yyyy/MM/dd H:mm:ss}";
                // Product sales send only the date range and no selection.
                result = await reports.GetReportVentasProducto(dateIn, dateFn, dataReport.reporte_nombre, type, code, signalRConn);

                return result;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        //Ventas de Producto por Cliente

        public async Task<bool> GetReportBuyProductsCustomer(Reports dataReport, string type)
        {
            try
            {
                bool result = true;

                string detallado = string.Empty;
                // Read before anything else. With no customer selected it throws and the method
                // returns false, although SaveData checks the selection first.
                string cliente_id = CustumerSelected.Cliente_id.ToString();

                // The detailed option travels as text: true becomes "1", false becomes "0".
                if (IsDetailed)
                {
                    detallado = "1";
                }
                else
                {
                    detallado = "0";
                }


                Reports reports = new Reports
                {
                    Cia_id = long.Parse(Cia_id),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };

                string code = string.Empty;
                if (type == "xls")
                {
                    code = dataReport.code_extension_Xmls;

                }
                if (type == "doc")
                {
                    code = dataReport.code_extension_Word;


                }
                if (type == "pdf")
                {
                    code = dataReport.code_extension_Pdf;


                }
                string dateIn = $"{dateStart:yyyy/MM/dd H:mm:ss}";
                string dateFn = $"{dateEnd:yyyy/MM/dd H:mm:ss}";
                // The one selected customer id fills both customer arguments.
                result = await reports.GetReportVentasProductoCliente(dateIn, dateFn, cliente_id, cliente_id, detallado, dataReport.reporte_nombre, type, code, signalRConn);

                return result;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        //Listado de Documentos por Cliente

        public async Task<bool> GetReportDocumentsCustomer(Reports dataReport, string type)
        {
            try
            {
                bool result = true;

                // Same customer read as in the product-sales generator, without the detailed
                // value.
                string cliente_id = CustumerSelected.Cliente_id.ToString();


                Reports reports = new Reports
                {
                    Cia_id = long.Parse(Cia_id),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };

                string code = string.Empty;
                if (type == "xls")
                {
                    code = dataReport.code_extension_Xmls;
                }
                if (type == "doc")
                {
                    code = dataReport.code_extension_Word;
                }
                if (type == "pdf")
                {
                    code = dataReport.code_extension_Pdf;
                }
                string dateIn = $"{dateStart:yyyy/MM/dd H:mm:ss}";
                string dateFn = $"{dateEnd:yyyy/MM/dd H:mm:ss}";
                // Customer id twice, then the currency id, which needs SelectCoin loaded.
                result = await reports.GetReportDocumentosCliente(dateIn, dateFn, cliente_id, cliente_id, SelectCoin.moneda_id, dataReport.reporte_nombre, type, code, signalRConn);

                return result;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        //Ingresos por Cliente Resumido

        public async Task<bool> GetReportCustumerSummarized(Reports dataReport, string type)
        {
            try
            {
                bool result = true;

                Reports reports = new Reports
                {
                    Cia_id = long.Parse(Cia_id),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };

                string code = string.Empty;
                if (type == "xls")
                {
                    code = dataReport.code_extension_Xmls;

                }
                if (type == "doc")
                {
                    code = dataReport.code_extension_Word;


                }
                if (type == "pdf")
                {
                    code = dataReport.code_extension_Pdf;


                }
                string dateIn = $"{dateStart:yyyy/MM/dd H:mm:ss}";
                string dateFn = $"{dateEnd:yyyy/MM/dd H:mm:ss}";
                // Summarized income sends only the date range.
                result = await reports.GetReportIngresoClientesResumido(dateIn, dateFn, dataReport.reporte_nombre, type, code, signalRConn);

                return result;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        public async Task<bool> GetReportListDocumentsUser(Reports dataReport, string type)
        {
            try
            {
                bool result = true;

                Reports reports = new Reports
                {
                    Cia_id = long.Parse(Cia_id),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };

                string code = string.Empty;
                if (type == "xls")
                {
                    code = dataReport.code_extension_Xmls;

                }
                if (type == "doc")
                {
                    code = dataReport.code_extension_Word;


                }
                if (type == "pdf")
                {
                    code = dataReport.code_extension_Pdf;


                }
                string dateIn = $"{dateStart:yyyy/MM/dd H:mm:ss}";
                string dateFn = $"{dateEnd:yyyy/MM/dd H:mm:ss}";
                // Dereferences both SelectCoin and SelectUsers; either being null gives false.
                result = await reports.GetReportListadoDocumentosUsuario(dateIn, dateFn, SelectCoin.moneda_id, dataReport.reporte_nombre, type, code, signalRConn, SelectUsers.usuario_id);

                return result;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        //Listado clientes con saldo
        public async Task<bool> GetReportListCustomerSalary(Reports dataReport, string type)
        {
            try
            {
                bool result = true;


                Reports reports = new Reports
                {
                    Cia_id = long.Parse(Cia_id),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };

                string code = string.Empty;
                if (type == "xls")
                {
                    code = dataReport.code_extension_Xmls;

                }
                if (type == "doc")
                {
                    code = dataReport.code_extension_Word;


                }
                if (type == "pdf")
                {
                    code = dataReport.code_extension_Pdf;


                }
                // One cutoff taken from dateEnd; dateStart is ignored. This local shadows the date
                // member within the method.
                string date = $"{dateEnd:yyyy/MM/dd H:mm:ss}";
                // IsCredit is sent as a bool, alongside the cutoff.
                result = await reports.GetReportListadoClientesSaldo(date, IsCredit, dataReport.reporte_nombre, type, code, signalRConn);
                return result;
            }
            catch (Exception ex)
            {
                return false;
            }
        }




        //Estado de cuentas por cliente
        public async Task<bool> GetReportAccountState(Reports dataReport, string type)
        {
            try
            {
                bool result = true;

                string detallado = string.Empty;
                // Customer read first; see the guard in SaveData.
                string cliente_id = CustumerSelected.Cliente_id.ToString();

                // Same "1"/"0" mapping as the other detailed reports.
                if (IsDetailed)
                {
                    detallado = "1";
                }
                else
                {
                    detallado = "0";
                }


                Reports reports = new Reports
                {
                    Cia_id = long.Parse(Cia_id),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };

                string code = string.Empty;
                if (type == "xls")
                {
                    code = dataReport.code_extension_Xmls;

                }
                if (type == "doc")
                {
                    code = dataReport.code_extension_Word;


                }
                if (type == "pdf")
                {
                    code = dataReport.code_extension_Pdf;


                }
                string date = $"{dateEnd:yyyy/MM/dd H:mm:ss}";
                // Cutoff, customer id twice, the detailed text and the credit flag.
                result = await reports.GetReportEstadoCuenta(date, cliente_id, cliente_id, detallado, IsCredit, dataReport.reporte_nombre, type, code, signalRConn);

                return result;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        // Análisis de Antiguedad de Saldos
        public async Task<bool> GetReportAnalysisOldSalary(Reports dataReport, string type)
        {
            try
            {
                bool result = true;

                string detallado = string.Empty;

                // Aging analysis takes the detailed value but no customer.
                if (IsDetailed)
                {
                    detallado = "1";
                }
                else
                {
                    detallado = "0";
                }


                Reports reports = new Reports
                {
                    Cia_id = long.Parse(Cia_id),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };

                string code = string.Empty;
                if (type == "xls")
                {
                    code = dataReport.code_extension_Xmls;

                }
                if (type == "doc")
                {
                    code = dataReport.code_extension_Word;


                }
                if (type == "pdf")
                {
                    code = dataReport.code_extension_Pdf;


                }
                string date = $"{dateEnd:yyyy/MM/dd H:mm:ss}";
                // Cutoff from dateEnd, then the detailed text and the credit flag.
                result = await reports.GetReportAnalisisAntiguedadSaldos(date, detallado, IsCredit, dataReport.reporte_nombre, type, code, signalRConn);

                return result;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Maturities: the same shape as the customers-with-balance generator, cutoff plus credit
        /// flag, sent to a different request.
        /// </summary>
        public async Task<bool> GetReportListMaturities(Reports dataReport, string type)
        {
            try
            {
                bool result = true;

                Reports reports = new Reports
                {
                    Cia_id = long.Parse(Cia_id),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };

                string code = string.Empty;
                if (type == "xls")
                {
                    code = dataReport.code_extension_Xmls;

                }
                if (type == "doc")
                {
                    code = dataReport.code_extension_Word;


                }
                if (type == "pdf")
                {
                    code = dataReport.code_extension_Pdf;


                }
                string date = $"{dateEnd:yyyy/MM/dd H:mm:ss}";
                // No selection is dereferenced, so only the company id parse or the request itself
                // can make this fail.
                result = await reports.GetReportListadoVencimientos(date, IsCredit, dataReport.reporte_nombre, type, code, signalRConn);


                return result;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        //Tipos de pago por Fecha

        public async Task<bool> GetReportTypesPayDate(Reports dataReport, string type)
        {
            try
            {
                bool result = true;


                Reports reports = new Reports
                {
                    Cia_id = long.Parse(Cia_id),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };

                string code = string.Empty;
                if (type == "xls")
                {
                    code = dataReport.code_extension_Xmls;

                }
                if (type == "doc")
                {
                    code = dataReport.code_extension_Word;


                }
                if (type == "pdf")
                {
                    code = dataReport.code_extension_Pdf;


                }
                string dateIn = $"{dateStart:yyyy/MM/dd H:mm:ss}";
                string dateFn = $"{dateEnd:yyyy/MM/dd H:mm:ss}";
                // Payment types by date: range only.
                result = await reports.GetReportTiposPagoFecha(dateIn, dateFn, dataReport.reporte_nombre, type, code, signalRConn);


                return result;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        //Tipos de pago por Usuario

        public async Task<bool> GetReportTypesPayUserDate(Reports dataReport, string type)
        {
            try
            {
                bool result = true;


                Reports reports = new Reports
                {
                    Cia_id = long.Parse(Cia_id),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };

                string code = string.Empty;
                if (type == "xls")
                {
                    code = dataReport.code_extension_Xmls;

                }
                if (type == "doc")
                {
                    code = dataReport.code_extension_Word;


                }
                if (type == "pdf")
                {
                    code = dataReport.code_extension_Pdf;


                }

                string dateIn = $"{dateStart:yyyy/MM/dd H:mm:ss}";
                string dateFn = $"{dateEnd:yyyy/MM/dd H:mm:ss}";
                // Payment types by user: range plus the numeric usuario_id, placed after the
                // connection id.
                result = await reports.GetReportTiposPagoUsuarioFecha(dateIn, dateFn, dataReport.reporte_nombre, type, code, signalRConn, SelectUsers.usuario_id);


                return result;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        //Listado de Recepción de Documentos
        public async Task<bool> GetReportListReceptionDocuments(Reports dataReport, string type)
        {
            try
            {
                bool result = true;


                Reports reports = new Reports
                {
                    Cia_id = long.Parse(Cia_id),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };

                string code = string.Empty;
                if (type == "xls")
                {
                    code = dataReport.code_extension_Xmls;

                }
                if (type == "doc")
                {
                    code = dataReport.code_extension_Word;


                }
                if (type == "pdf")
                {
                    code = dataReport.code_extension_Pdf;


                }
                string dateIn = $"{dateStart:yyyy/MM/dd H:mm:ss}";
                string dateFn = $"{dateEnd:yyyy/MM/dd H:mm:ss}";
                // Received documents: range, currency, document type and activity, the same order
                // as the document listing.
                result = await reports.GetReportListadoRecepcionDocumentos(dateIn, dateFn, SelectCoin.moneda_id, dataReport.reporte_nombre, type, code, signalRConn, SelectDocuments.documento_id, SelectActivity.codigo);


                return result;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        //Listado de recepción de documentos por fecha
        public async Task<bool> GetReportListReceptionDocumentsRequest(Reports dataReport, string type)
        {
            try
            {
                bool result = true;


                Reports reports = new Reports
                {
                    Cia_id = long.Parse(Cia_id),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };

                string code = string.Empty;
                if (type == "xls")
                {
                    code = dataReport.code_extension_Xmls;

                }
                if (type == "doc")
                {
                    code = dataReport.code_extension_Word;


                }
                if (type == "pdf")
                {
                    code = dataReport.code_extension_Pdf;


                }
                string dateIn = $"{dateStart:yyyy/MM/dd H:mm:ss}";
                string dateFn = $"{dateEnd:yyyy/MM/dd H:mm:ss}";
                // Receptions by date: document and activity codes but no currency.
                result = await reports.GetReportListadoRecepcionDocumentosRespuestas(dateIn, dateFn, dataReport.reporte_nombre, type, code, signalRConn, SelectDocuments.documento_id, SelectActivity.codigo);

                return result;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        //Listado recepción de documentos con Impuestos
        public async Task<bool> GetReportListReceptionTaxes(Reports dataReport, string type)
        {
            try
            {
                bool result = true;


                Reports reports = new Reports
                {
                    Cia_id = long.Parse(Cia_id),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };

                string code = string.Empty;
                if (type == "xls")
                {
                    code = dataReport.code_extension_Xmls;

                }
                if (type == "doc")
                {
                    code = dataReport.code_extension_Word;


                }
                if (type == "pdf")
                {
                    code = dataReport.code_extension_Pdf;


                }
                string dateIn = $"{dateStart:yyyy/MM/dd H:mm:ss}";
                string dateFn = $"{dateEnd:yyyy/MM/dd H:mm:ss}";
                // Reception taxes: the same arguments as received documents, sent to the tax
                // request.
                result = await reports.GetReportListadoRecepcionesImpuestos(dateIn, dateFn, SelectCoin.moneda_id, dataReport.reporte_nombre, type, code, signalRConn, SelectDocuments.documento_id, SelectActivity.codigo);

                return result;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        //Listado de Recepción de Documentos por Usuario
        public async Task<bool> GetReportListReceptionDocumentsUser(Reports dataReport, string type)
        {
            try
            {
                bool result = true;


                Reports reports = new Reports
                {
                    Cia_id = long.Parse(Cia_id),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };

                string code = string.Empty;
                if (type == "xls")
                {
                    code = dataReport.code_extension_Xmls;

                }
                if (type == "doc")
                {
                    code = dataReport.code_extension_Word;


                }
                if (type == "pdf")
                {
                    code = dataReport.code_extension_Pdf;


                }
                string dateIn = $"{dateStart:yyyy/MM/dd H:mm:ss}";
                string dateFn = $"{dateEnd:yyyy/MM/dd H:mm:ss}";
                // Receptions per user: range and usuario_id, with no currency.
                result = await reports.GetReportListadoRecepcionDocumentosUsuario(dateIn, dateFn, dataReport.reporte_nombre, type, code, signalRConn, SelectUsers.usuario_id);


                return result;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        //Listado de Recepción de Documentos por Proveedor
        public async Task<bool> GetReportListReceptionDocumentsProvider(Reports dataReport, string type)
        {
            try
            {
                bool result = true;


                Reports reports = new Reports
                {
                    Cia_id = long.Parse(Cia_id),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };

                string code = string.Empty;
                if (type == "xls")
                {
                    code = dataReport.code_extension_Xmls;

                }
                if (type == "doc")
                {
                    code = dataReport.code_extension_Word;


                }
                if (type == "pdf")
                {
                    code = dataReport.code_extension_Pdf;


                }
                string dateIn = $"{dateStart:yyyy/MM/dd H:mm:ss}";
                string dateFn = $"{dateEnd:yyyy/MM/dd H:mm:ss}";
                // Receptions per provider: range, currency and the provider's identificacion,
                // which needs SelectProvider to be set.
                result = await reports.GetReportListadoRecepcionDocumentosProveedor(dateIn, dateFn, SelectCoin.moneda_id, dataReport.reporte_nombre, type, code, signalRConn, SelectProvider.identificacion);


                return result;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Raised only by the wrapping setters, never by direct writes to the backing members.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invokes handlers with the literal name passed in, and does nothing when there are no
        /// subscribers. Each setter spells its own name as a string, so renaming a property without
        /// changing its string would stop updates for that property.
        /// </summary>
        void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
