/*
 * Backs the customer screens: it loads one page of customers at a time, confirms and sends
 * activation or deletion, and runs the create and edit forms. Every server call goes through a
 * fresh Cliente built by NewCustomer from the company id and token held in secure storage. The
 * edit constructor fills the same fields the create form uses, so SaveCustomer and EditCustomer
 * both pass through ValidateData, then CreatetoSave, then Send. A price list chosen on
 * CategoryPricePage comes back through secure storage and refreshCommand. An exoneration's fields
 * are filled by a lookup on its document number and are sent only while the percent option is
 * checked.
 */
using Acr.UserDialogs;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Interfaces;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// Customers: the paged list (VerClientes and its paging behavior) and the create and edit
    /// forms (CrearCliente, EditarCliente).
    /// </summary>
    public class ClientesVM : INotifyPropertyChanged
    {
        #region Properties
        /// <summary>
        /// Company id read from secure storage; NewCustomer and the price and taxpayer lookups
        /// parse it with long.Parse each time they build a request object.
        /// </summary>
        public string Cia_id { get; set; }

        ObservableCollection<Cliente> customers = new ObservableCollection<Cliente>();
        /// <summary>
        /// The setter swaps in a whole new collection and raises the change, so the list view
        /// rebinds instead of tracking single items.
        /// </summary>
        public ObservableCollection<Cliente> Customers
        {
            get { return customers; }
            set { customers = value; OnPropertyChanged(nameof(Customers)); }
        }

        decimal records = 0;
        /// <summary>
        /// Total number of customers the server reports for the search, not the count of the
        /// current page.
        /// </summary>
        public decimal Records
        {
            get { return records; }
            set { records = value; OnPropertyChanged(nameof(Records)); }
        }

        bool isRefreshing;
        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set { isRefreshing = value; OnPropertyChanged(nameof(IsRefreshing)); }
        }

        /// <summary>
        /// Starts true; Send sets it false while a save request is in flight.
        /// </summary>
        bool isEnabled = true;
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; OnPropertyChanged(nameof(IsEnabled)); }
        }

        string title;
        public string Title
        {
            get { return title; }
            set { title = value; OnPropertyChanged(nameof(Title)); }
        }

        /// <summary>
        /// The customer being edited; the edit form binds its code, phones, e-mail and address.
        /// </summary>
        Cliente dataCustomer;
        public Cliente DataCustomer
        {
            get { return dataCustomer; }
            set { dataCustomer = value; OnPropertyChanged(nameof(DataCustomer)); }
        }

        /// <summary>
        /// Backing fields of the form entries; the edit form binds code, phones, e-mail and address
        /// through DataCustomer, so only name and id of these are filled when editing.
        /// </summary>
        string code, name, id, phones, email, address;
        public string Code
        {
            get { return code; }
            set
            {
                code = value;
                OnPropertyChanged(nameof(Code));
            }
        }
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
        public string Id
        {
            get { return id; }
            set
            {
                id = value;
                OnPropertyChanged(nameof(Id));
            }
        }
        public string Phones
        {
            get { return phones; }
            set
            {
                phones = value;
                OnPropertyChanged(nameof(Phones));
            }
        }
        public string Email
        {
            get { return email; }
            set
            {
                email = value;
                OnPropertyChanged(nameof(Email));
            }
        }
        public string Address
        {
            get { return address; }
            set
            {
                address = value;
                OnPropertyChanged(nameof(Address));
            }
        }

        /// <summary>
        /// Name of the chosen price list; its id is kept in precio_id.
        /// </summary>
        string categoryPrice;
        /// <summary>
        /// Null while no price list is chosen; it is sent as it stands in CreatetoSave, and the
        /// edit constructor looks up its name only when it has a value.
        /// </summary>
        long? precio_id;
        public string CategoryPrice
        {
            get { return categoryPrice; }
            set
            {
                categoryPrice = value;
                OnPropertyChanged(nameof(CategoryPrice));
            }
        }

        public ObservableCollection<TipoId> ListTypeId { get; set; }

        TipoId selectTypeId;
        /// <summary>
        /// Choosing the id type sets the length and keyboard of the id entry.
        /// </summary>
        public TipoId SelectTypeId
        {
            get { return selectTypeId; }
            set
            {
                selectTypeId = value;
                OnPropertyChanged(nameof(SelectTypeId));
                // Worked cases: null gives 20, "01" gives 9, "03" gives 12, and "02", "04" or any
                // other id give 10; the keyboard is numeric for every type once one is chosen.
                MaxLengthId = value == null ? 20 : value.id == "01" ? 9 : value.id == "03" ? 12 : 10;
                KeyboardType = Keyboard.Numeric;
            }
        }

        int maxLengthId = 20;
        public int MaxLengthId
        {
            get { return maxLengthId; }
            set
            {
                maxLengthId = value;
                OnPropertyChanged(nameof(MaxLengthId));
            }
        }

        Keyboard keyboardType = Keyboard.Default;
        public Keyboard KeyboardType
        {
            get { return keyboardType; }
            set
            {
                keyboardType = value;
                OnPropertyChanged(nameof(KeyboardType));
            }
        }

        /// <summary>
        /// Only the none option starts checked, so a new customer starts without exoneration and
        /// its fields hidden.
        /// </summary>
        bool isCheckedNone = true, isCheckedPorcent, isVisibleExoneration;
        public bool IsCheckedNone
        {
            get { return isCheckedNone; }
            set
            {
                isCheckedNone = value;
                OnPropertyChanged(nameof(IsCheckedNone));
            }
        }
        public bool IsCheckedPorcent
        {
            get { return isCheckedPorcent; }
            set
            {
                isCheckedPorcent = value;
                OnPropertyChanged(nameof(IsCheckedPorcent));
            }
        }
        public bool IsVisibleExoneration
        {
            get { return isVisibleExoneration; }
            set
            {
                isVisibleExoneration = value;
                OnPropertyChanged(nameof(IsVisibleExoneration));
            }
        }

        public ObservableCollection<TipoId> ListExonerationType { get; set; }

        TipoId selectExonerationType;
        /// <summary>
        /// Kept equal to the position of SelectExonerationType in ListExonerationType by
        /// SetExonerationType.
        /// </summary>
        int selectExonerationTypeIndex;
        public TipoId SelectExonerationType
        {
            get { return selectExonerationType; }
            set
            {
                selectExonerationType = value;
                OnPropertyChanged(nameof(SelectExonerationType));
            }
        }
        public int SelectExonerationTypeIndex
        {
            get { return selectExonerationTypeIndex; }
            set
            {
                selectExonerationTypeIndex = value;
                OnPropertyChanged(nameof(SelectExonerationTypeIndex));
            }
        }

        string documentNumber, exonerationInstitution, numberPercent;
        public string DocumentNumber
        {
            get { return documentNumber; }
            set
            {
                documentNumber = value;
                OnPropertyChanged(nameof(DocumentNumber));
            }
        }
        public string ExonerationInstitution
        {
            get { return exonerationInstitution; }
            set
            {
                exonerationInstitution = value;
                OnPropertyChanged(nameof(ExonerationInstitution));
            }
        }
        public string NumberPercent
        {
            get { return numberPercent; }
            set
            {
                numberPercent = value;
                OnPropertyChanged(nameof(NumberPercent));
            }
        }

        /// <summary>
        /// DateExoneration starts at today and keeps that value when a stored issue date fails to
        /// parse.
        /// </summary>
        DateTime minDate, dateExoneration = DateTime.Today;
        public DateTime MinDate
        {
            get { return minDate; }
            set
            {
                minDate = value;
                OnPropertyChanged(nameof(MinDate));
            }
        }
        public DateTime DateExoneration
        {
            get { return dateExoneration; }
            set
            {
                dateExoneration = value;
                OnPropertyChanged(nameof(DateExoneration));
            }
        }
        #endregion

        #region Commands
        public Command addCustomerCommand { get; set; }
        public Command refreshCommand { get; set; }
        public Command recordCommand { get; set; }
        public Command getNameCustumerCommand { get; set; }
        public Command getCategoryPriceCommand { get; set; }
        public Command getExonerationCommand { get; set; }
        public Command calculateExonerationCommand { get; set; }
        public Command saveCustomerCommand { get; set; }
        public Command editionCustomerCommand { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// The create form; the edit constructor runs this one first and then overwrites what it
        /// needs.
        /// </summary>
        public ClientesVM()
        {
            Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL");
            Title = Languages.AddCustomer;
            ListTypeId = new ObservableCollection<TipoId>
            {
                new TipoId{id="01", name="Cédula Física"  },
                new TipoId{id="02", name="Cédula Jurídica" },
                new TipoId{id="03", name="DIMEX" },
                new TipoId{id="04", name="NITE" }
            };
            // Hacienda's exoneration document types.
            ListExonerationType = new ObservableCollection<TipoId>
            {
                new TipoId{id="01", name="Compras autorizadas" },
                new TipoId{id="02", name="Ventas exentas a diplomáticos" },
                new TipoId{id="03", name="Autorizado por Ley especial" },
                new TipoId{id="04", name="Exenciones Dirección General de Hacienda" },
                new TipoId{id="05", name="Transitorio V" },
                new TipoId{id="06", name="Transitorio IX" },
                new TipoId{id="07", name="Transitorio XVII" },
                new TipoId{id="99", name="Otros" }
            };
            // Going through the setter also sets MaxLengthId to 9 and the numeric keyboard,
            // matching the first id type.
            SelectTypeId = ListTypeId[0];
            SelectExonerationType = ListExonerationType[0];
            addCustomerCommand = new Command(async () => await Application.Current.MainPage.Navigation.PushAsync(new CrearCliente()));
            refreshCommand = new Command(ExecuteRefreshCommand);
            recordCommand = new Command(RecordName);
            getNameCustumerCommand = new Command(GetNameCustomer);
            // The chosen price list is not returned directly; the page stores it under
            // "CategoryPrice" and refreshCommand reads it back.
            getCategoryPriceCommand = new Command(async () => await Application.Current.MainPage.Navigation.PushAsync(new CategoryPricePage()));
            getExonerationCommand = new Command(GetExoneration);
            // Fills the percent entry with a full exoneration.
            calculateExonerationCommand = new Command(() => NumberPercent = "100");
            saveCustomerCommand = new Command(SaveCustomer);
            editionCustomerCommand = new Command(EditCustomer);
        }

        /// <summary>
        /// Edit form: the fields start from the given customer.
        /// </summary>
        public ClientesVM(Cliente parameterCustomer) : this()
        {
            // The edit form binds DataCustomer for code, phones, e-mail and address, so those are
            // not copied into the form's own fields.
            Title = Languages.EditCustomer;
            DataCustomer = parameterCustomer;
            Name = parameterCustomer.nombre;
            Id = parameterCustomer.identificacion;
            string typeId = parameterCustomer.identificacionTipo ?? "";
            // A one-character type is padded before matching, so a stored "1" finds "01"; a null,
            // empty or unknown type falls back to the first entry.
            SelectTypeId = ListTypeId.FirstOrDefault(t => t.id == (typeId.Length == 1 ? "0" + typeId : typeId)) ?? ListTypeId[0];
            precio_id = parameterCustomer.precio_id;
            // Exoneration fields are loaded only for a positive stored percent; a missing or
            // unreadable percent reads as 0 and leaves the none option checked.
            decimal percent = ToDecimal(parameterCustomer.exoneracion_porcentaje_compra);
            if (percent > 0)
            {
                ShowOrHideData("1");
                // Invariant formatting keeps a point as the decimal mark, so 13.5 becomes "13.5"
                // whatever the device culture.
                NumberPercent = percent.ToString(CultureInfo.InvariantCulture);
                DocumentNumber = parameterCustomer.exoneracion_numero_documento;
                ExonerationInstitution = parameterCustomer.exoneracion_nombre_institucion;
                SetExonerationType(parameterCustomer.exoneracion_tipo_documento);
                if (DateTime.TryParse(parameterCustomer.exoneracion_fecha_emision, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                {
                    DateExoneration = date;
                }
            }
            if (precio_id.HasValue)
            {
                // Runs without being awaited, so CategoryPrice is filled when the price list
                // request ends, after the constructor has returned.
                GetCategoryPriceName();
            }
        }
        #endregion

        #region List
        /// <summary>
        /// One page of customers (active and inactive); button1ID numbers the rows of the page.
        /// </summary>
        public async Task<ObservableCollection<Cliente>> GetCustomersPaging(string search, int size, int start)
        {
            try
            {
                // The server answers with the page in Obj and the full match count in Total.
                var res = await NewCustomer().GetCustomersPaging(search, size, start, 100);
                int buttonId = 0;
                foreach (var customer in res.Obj)
                {
                    // Numbering restarts at 0 on every page, so a page of three customers gets 0,
                    // 1 and 2.
                    customer.button1ID = buttonId++;
                }
                Customers = new ObservableCollection<Cliente>(res.Obj);
                Records = res.Total;
                return Customers;
            }
            catch (Exception)
            {
                // On any failure Customers and Records keep the previous page and the caller gets
                // an empty collection.
                return new ObservableCollection<Cliente>();
            }
        }

        public async void GotoEditCustomer(Cliente customer)
        {
            await Application.Current.MainPage.Navigation.PushAsync(new EditarCliente(customer));
        }

        /// <summary>
        /// Returns true only when the user confirmed and the server answered Ok; a refusal, a
        /// server error or an exception all give false.
        /// </summary>
        public async Task<bool> ActivateCustomer(Cliente customer)
        {
            try
            {
                bool answer = await Application.Current.MainPage.DisplayAlert(Languages.MessageConfirmation, Languages.ActivateCustomer + " " + customer.nombre + "?", Languages.Yes, Languages.No);
                if (!answer)
                {
                    return false;
                }
                // The using block closes the loading dialog before the method returns, on every
                // path out of it.
                using (UserDialogs.Instance.Loading(Languages.Loading, null, null, true, MaskType.Black))
                {
                    var response = await NewCustomer().ActivateCustomer(customer.Cliente_id);
                    if (!response.Ok)
                    {
                        await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                        return false;
                    }
                    await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseActivateCustomer, Languages.Accept);
                    return true;
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                return false;
            }
        }

        /// <summary>
        /// The server deletes a customer no document names and inactivates any other.
        /// </summary>
        public async Task<bool> DeleteorInactiveCustomer(Cliente customer)
        {
            try
            {
                bool answer = await Application.Current.MainPage.DisplayAlert(Languages.MessageConfirmation, Languages.EliminateCustomer + " " + customer.nombre + "?", Languages.Yes, Languages.No);
                if (!answer)
                {
                    return false;
                }
                using (UserDialogs.Instance.Loading(Languages.Eliminate, null, null, true, MaskType.Black))
                {
                    var response = await NewCustomer().DeleteCustomer(customer.Cliente_id);
                    if (!response.Ok)
                    {
                        await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                        return false;
                    }
                    // Obj true means the customer was deleted, false that it was inactivated; both
                    // cases return true.
                    await Application.Current.MainPage.DisplayAlert(Languages.Message, response.Obj ? Languages.MessageResponseEliminateCustomer : Languages.MessageResponseInactivatedCustomer, Languages.Accept);
                    return true;
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                return false;
            }
        }
        #endregion

        #region Form
        /// <summary>
        /// "0" no exoneration, "1" exoneration by percent: shows its fields.
        /// </summary>
        public void ShowOrHideData(string classId)
        {
            // Any value other than "0" or "1" unchecks both options and hides the exoneration
            // fields.
            IsCheckedNone = classId == "0";
            IsCheckedPorcent = classId == "1";
            IsVisibleExoneration = classId == "1";
        }

        /// <summary>
        /// Back from CategoryPricePage: shows the price list it stored under "CategoryPrice".
        /// </summary>
        void ExecuteRefreshCommand()
        {
            // An empty value keeps the current price list.
            string json = CrossSecureStorage.Current.GetValue("CategoryPrice");
            if (!string.IsNullOrEmpty(json))
            {
                var price = JsonConvert.DeserializeObject<Prices>(json);
                precio_id = price.precio_id;
                CategoryPrice = price.nombre;
            }
            // Set on every call so the refresh indicator stops even when no price list was stored.
            IsRefreshing = false;
        }

        async void GetCategoryPriceName()
        {
            try
            {
                var prices = new Prices { Cia_id = long.Parse(Cia_id), Token = CrossSecureStorage.Current.GetValue("tokenFCL") };
                // Empty search with 0 and 0 as size and start; the name is then matched locally by
                // precio_id.
                var res = await prices.GetListPrices("", 0, 0);
                // No match leaves CategoryPrice null, while a failed request below sets it to "".
                CategoryPrice = res.Obj.FirstOrDefault(p => p.precio_id == precio_id)?.nombre;
            }
            catch (Exception)
            {
                CategoryPrice = "";
            }
        }

        /// <summary>
        /// Fills the name with speech, where the device offers it.
        /// </summary>
        async void RecordName()
        {
            var speech = DependencyService.Get<ISpeechToText>();
            if (speech != null)
            {
                // A cancelled prompt gives null, and the name typed stays.
                Name = await speech.SpeechToTextAsync() ?? Name;
            }
        }

        /// <summary>
        /// Looks up the taxpayer's name by the id typed.
        /// </summary>
        async void GetNameCustomer()
        {
            // Checked before the loading dialog so an empty id never reaches the server.
            if (string.IsNullOrEmpty(Id))
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorID, Languages.Accept);
                return;
            }
            try
            {
                using (UserDialogs.Instance.Loading(Languages.Searching, null, null, true, MaskType.Black))
                {
                    var taxpayer = new Company { Cia_id = long.Parse(Cia_id), Token = CrossSecureStorage.Current.GetValue("tokenFCL") };
                    var response = await taxpayer.GetNameTaxpayer(Id);
                    if (!response.Ok)
                    {
                        await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseId, Languages.Accept);
                        return;
                    }
                    // The taxpayer name returned replaces whatever the user typed.
                    Name = response.Obj;
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
            }
        }

        /// <summary>
        /// Looks up the exoneration by its document number and fills its fields.
        /// </summary>
        async void GetExoneration()
        {
            // FindExoneration has already alerted the user whenever it returns null, so this just
            // stops.
            var data = await FindExoneration(NewCustomer(), DocumentNumber);
            if (data == null)
            {
                return;
            }
            // An unknown document type selects the first entry.
            SetExonerationType(data.exoneracion_tipo_documento);
            ExonerationInstitution = data.exoneracion_nombre_institucion;
            // Passing the server percent through ToDecimal normalises it, so "13,5" shows as
            // "13.5" and an unreadable value as "0".
            NumberPercent = ToDecimal(data.exoneracion_porcentaje_compra).ToString(CultureInfo.InvariantCulture);
            if (DateTime.TryParse(data.exoneracion_fecha_emision, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
            {
                DateExoneration = date;
            }
        }

        /// <summary>
        /// The exoneration of that document number, as a customer's exoneracion_* fields; null,
        /// once the user is told why, when the number is empty or unknown. The line's exoneration
        /// page looks it up here too.
        /// </summary>
        internal static async Task<Cliente> FindExoneration(Cliente customer, string documentNumber)
        {
            // The empty check comes before the loading dialog and the request.
            if (string.IsNullOrEmpty(documentNumber))
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorDocumentNumberExoneration, Languages.Accept);
                return null;
            }
            try
            {
                using (UserDialogs.Instance.Loading(Languages.Searching, null, null, true, MaskType.Black))
                {
                    // The Cliente passed in only carries the company id and token for the request.
                    var response = await customer.GetExoneration(documentNumber);
                    if (!response.Ok)
                    {
                        await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageNotFound, Languages.Accept);
                        return null;
                    }
                    // Returned without a null check, so callers only see null from the branches
                    // above.
                    return response.Obj;
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                return null;
            }
        }

        async void SaveCustomer()
        {
            if (!await ValidateData(Email))
            {
                return;
            }
            // A customer id of 0 marks a new customer; code, phones, e-mail and address come from
            // the form's own fields.
            var data = CreatetoSave(0, Code, Phones, Email, Address);
            await Send(c => c.PostNewCustomer(data), Languages.MessageResponseNewCustomer);
        }

        async void EditCustomer()
        {
            // Edit mode checks the e-mail bound through DataCustomer, not the Email entry, which
            // the edit form leaves empty.
            if (!await ValidateData(DataCustomer.email))
            {
                return;
            }
            // The customer's own id makes the server update it instead of creating a new one.
            var data = CreatetoSave(DataCustomer.Cliente_id, DataCustomer.codigo, DataCustomer.telefonos, DataCustomer.email, DataCustomer.direccion);
            await Send(c => c.PostEditCustomer(data), Languages.MessageResponseEditCustomer);
        }

        /// <summary>
        /// Shared tail of save and edit: the request delegate gets a fresh Cliente, and the message
        /// is what the user sees on success.
        /// </summary>
        async Task Send(Func<Cliente, Task<Reply<bool>>> request, string message)
        {
            try
            {
                using (UserDialogs.Instance.Loading(Languages.Save, null, null, true, MaskType.Black))
                {
                    // Disables the form during the request so a second tap cannot send it twice.
                    IsEnabled = false;
                    var response = await request(NewCustomer());
                    IsEnabled = true;
                    if (!response.Ok)
                    {
                        // The server's own message is shown when it sent one, otherwise the
                        // generic error text.
                        await Application.Current.MainPage.DisplayAlert(Languages.Error, string.IsNullOrEmpty(response.Msg) ? Languages.ErrorMessage : response.Msg, Languages.Accept);
                        return;
                    }
                    await Application.Current.MainPage.DisplayAlert(Languages.Message, message, Languages.Accept);
                    // Leaves the form only after a successful save; on failure the user stays with
                    // the data typed.
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
            }
            catch (Exception)
            {
                // Re-enabled here too, since an exception skips the reset above.
                IsEnabled = true;
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
            }
        }

        /// <summary>
        /// Builds the request body from the form; the address fields come in as arguments because
        /// create and edit read them from different places.
        /// </summary>
        ModeloEditarCliente CreatetoSave(long cliente_id, string codigo, string telefonos, string correo, string direccion)
        {
            // Read once so every exoneration field below follows the same choice; with none
            // checked they are all null and the percent 0, even if the hidden entries still hold
            // text.
            bool exonerated = IsCheckedPorcent;
            return new ModeloEditarCliente
            {
                cliente_Id = cliente_id,
                moneda_Id = CrossSecureStorage.Current.GetValue("cMonId"),
                codigo = codigo,
                identificacionTipo = SelectTypeId.id,
                identificacion = Id,
                nombre = Name,
                email = correo,
                telefonos = telefonos,
                direccion = direccion,
                precio_id = precio_id,
                exoneracion_tipo_documento = exonerated ? SelectExonerationType?.id : null,
                exoneracion_numero_documento = exonerated ? DocumentNumber : null,
                exoneracion_nombre_institucion = exonerated ? ExonerationInstitution : null,
                exoneracion_fecha_emision = exonerated ? string.Format(CultureInfo.InvariantCulture, "{0:yyyy/MM/dd H:mm:ss}", DateExoneration) : null,
                exoneracion_porcentaje_compra = exonerated ? ToDecimal(NumberPercent) : 0
            };
        }

        /// <summary>
        /// Stops at the first failed check, so only one alert shows.
        /// </summary>
        async Task<bool> ValidateData(string correo)
        {
            // The order of checks decides which error shows when several fields are wrong: name,
            // e-mail, id type, id, id length, then the exoneration fields.
            string error = null;
            if (string.IsNullOrEmpty(Name))
                error = Languages.ErrorName;
            else if (string.IsNullOrEmpty(correo) || !EmailFormat.IsValidEmail(correo))
                error = Languages.ErrorEmail;
            else if (SelectTypeId == null)
                error = Languages.ErrorSelectID;
            else if (string.IsNullOrEmpty(Id))
                error = Languages.ErrorID;
            else if (SelectTypeId.id == "01" && Id.Length != 9)
                error = Languages.ErrorLengthID01;
            else if (SelectTypeId.id == "02" && Id.Length != 10)
                error = Languages.ErrorLengthID02;
            else if (IsCheckedPorcent && string.IsNullOrEmpty(DocumentNumber))
                error = Languages.ErrorDocumentNumberExoneration;
            else if (IsCheckedPorcent && string.IsNullOrEmpty(ExonerationInstitution))
                error = Languages.ErrorExonerationInstitution;
            else if (IsCheckedPorcent && ToDecimal(NumberPercent) <= 0)
                error = Languages.ErrorExonerationPercent;
            else if (IsCheckedPorcent && ToDecimal(NumberPercent) > 100)
                error = Languages.ErrorNumberPercent;
            if (error == null)
            {
                return true;
            }
            await Application.Current.MainPage.DisplayAlert(Languages.Error, error, Languages.Accept);
            return false;
        }

        void SetExonerationType(string typeId)
        {
            // A null or unknown id selects the first type.
            SelectExonerationType = ListExonerationType.FirstOrDefault(t => t.id == typeId) ?? ListExonerationType[0];
            // The index is set as well so a picker bound by index shows the same entry.
            SelectExonerationTypeIndex = ListExonerationType.IndexOf(SelectExonerationType);
        }

        /// <summary>
        /// Reads "13", "13.5" or "13,5"; anything else is 0.
        /// </summary>
        static decimal ToDecimal(string text)
        {
            // Commas become points before parsing, so "13,5" reads as 13.5, while "1,000.5"
            // becomes "1.000.5", fails and gives 0; null reads as "" and gives 0.
            decimal.TryParse((text ?? "").Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal value);
            return value;
        }

        Cliente NewCustomer()
        {
            // A new Cliente per call, with the token read from secure storage each time.
            return new Cliente { Cia_id = long.Parse(Cia_id), Token = CrossSecureStorage.Current.GetValue("tokenFCL") };
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised by every setter, with the property name taken by nameof so bindings match the
        /// property.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
