/*
 * Backs the company screens: the account's company list with local search and five-row paging,
 * switching the active company, the create form, and editing the general data. Each remote call
 * starts from NewRequest, which stamps a Company request with the active Cia_id and the stored
 * token, and the results land in bindable properties that raise change notices. The address
 * pickers form a chain: setting one selection fetches the list for the next level down. Session
 * state lives in secure storage, where UseCompany rewrites the session keys and restarts the app,
 * and GotoTabeedCompany stores the company that the tab pages read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// The account's companies: list, search, switch, create, the company's data and its print
    /// formats (the format members and their save come from SettingsVM).
    /// </summary>
    public class CompaniesVM : SettingsVM
    {
        #region Properties
        /// <summary>
        /// Counts the whole list or search result before paging, not the rows shown; for example,
        /// 12 matches give 12 even though a page holds at most 5.
        /// </summary>
        decimal records;
        public decimal Records
        {
            get { return records; }
            set
            {
                records = value;
                OnPropertyChanged("Records");
            }
        }
        /// <summary>
        /// Exact, case-sensitive comparison with the configured app name.
        /// </summary>
        public bool IsBelsalia => Configuracion.appName == "belsalia";
        public string Logo { get; set; }
        string exportInvoice;
        public string ExportInvoice
        {
            get { return exportInvoice; }
            set
            {
                exportInvoice = value;
                OnPropertyChanged("ExportInvoice");
            }
        }

        /// <summary>
        /// Backing fields: the Company constructor writes these directly, so no change notices fire
        /// while it copies the company in. Each setter's notice string must match its property name
        /// exactly, including the lowercase ones.
        /// </summary>
        string name, fantasy, id, phone, mail, web, addr;
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }
        public string nameFantasy
        {
            get { return fantasy; }
            set
            {
                fantasy = value;
                OnPropertyChanged("nameFantasy");
            }
        }
        public string Id
        {
            get { return id; }
            set
            {
                id = value;
                OnPropertyChanged("Id");
            }
        }
        public string Phone
        {
            get { return phone; }
            set
            {
                phone = value;
                OnPropertyChanged("Phone");
            }
        }
        public string email
        {
            get { return mail; }
            set
            {
                mail = value;
                OnPropertyChanged("email");
            }
        }
        public string webSite
        {
            get { return web; }
            set
            {
                web = value;
                OnPropertyChanged("webSite");
            }
        }
        public string address
        {
            get { return addr; }
            set
            {
                addr = value;
                OnPropertyChanged("address");
            }
        }

        public ObservableCollection<TipoId> ListTypeId { get; set; }
        TipoId selectTypeId;
        /// <summary>
        /// The identification type sets the length and keyboard of the number: 9 digits for a
        /// physical person, 10 for a legal one, 12 for DIMEX and 10 for NITE.
        /// </summary>
        public TipoId SelectTypeId
        {
            get { return selectTypeId; }
            set
            {
                selectTypeId = value;
                OnPropertyChanged("SelectTypeId");
                // Trace: "01" gives 9, "03" gives 12, and "02", "04" or a null selection give 10,
                // because null?.id is null and falls through to the last branch.
                MaxLengthId = value?.id == "01" ? 9 : value?.id == "03" ? 12 : 10;
                // Reset on every selection, so all four identification types use the numeric
                // keyboard.
                KeyboardType = Keyboard.Numeric;
            }
        }
        /// <summary>
        /// Starts at 10, which matches the default "02" selection that the constructor makes
        /// through the setter.
        /// </summary>
        int maxLengthId = 10;
        public int MaxLengthId
        {
            get { return maxLengthId; }
            set
            {
                maxLengthId = value;
                OnPropertyChanged("MaxLengthId");
            }
        }
        Keyboard keyboardType = Keyboard.Numeric;
        public Keyboard KeyboardType
        {
            get { return keyboardType; }
            set
            {
                keyboardType = value;
                OnPropertyChanged("KeyboardType");
            }
        }

        ObservableCollection<Moneda> listConis;
        public ObservableCollection<Moneda> ListConis
        {
            get { return listConis; }
            set
            {
                listConis = value;
                OnPropertyChanged("ListConis");
            }
        }
        Moneda selectCoin;
        public Moneda SelectCoin
        {
            get { return selectCoin; }
            set
            {
                selectCoin = value;
                OnPropertyChanged("SelectCoin");
            }
        }

        // Address: each choice loads the places inside it.
        ObservableCollection<Ubicacion> countries, provinces, cantons, districts, neighborhoods;
        Ubicacion country, province, canton, district, neighborhood;
        public ObservableCollection<Ubicacion> ListCountries
        {
            get { return countries; }
            set
            {
                countries = value;
                OnPropertyChanged("ListCountries");
            }
        }
        public ObservableCollection<Ubicacion> ListProvinces
        {
            get { return provinces; }
            set
            {
                provinces = value;
                OnPropertyChanged("ListProvinces");
            }
        }
        public ObservableCollection<Ubicacion> ListCanton
        {
            get { return cantons; }
            set
            {
                cantons = value;
                OnPropertyChanged("ListCanton");
            }
        }
        public ObservableCollection<Ubicacion> ListDistricts
        {
            get { return districts; }
            set
            {
                districts = value;
                OnPropertyChanged("ListDistricts");
            }
        }
        public ObservableCollection<Ubicacion> ListNeighborhood
        {
            get { return neighborhoods; }
            set
            {
                neighborhoods = value;
                OnPropertyChanged("ListNeighborhood");
            }
        }
        public Ubicacion SelectCountry
        {
            get { return country; }
            set
            {
                country = value;
                OnPropertyChanged("SelectCountry");
                // LoadPlaces is async void, so this setter returns before the provinces arrive.
                // Only the next level's list is replaced here; cantons and lower levels change
                // only when their own parent selection is set.
                LoadPlaces(value, "provincia", l => ListProvinces = l);
            }
        }
        public Ubicacion SelectProvince
        {
            get { return province; }
            set
            {
                province = value;
                OnPropertyChanged("SelectProvince");
                LoadPlaces(value, "canton", l => ListCanton = l);
            }
        }
        public Ubicacion SelectCanton
        {
            get { return canton; }
            set
            {
                canton = value;
                OnPropertyChanged("SelectCanton");
                LoadPlaces(value, "distrito", l => ListDistricts = l);
            }
        }
        public Ubicacion SelectDistrict
        {
            get { return district; }
            set
            {
                district = value;
                OnPropertyChanged("SelectDistrict");
                LoadPlaces(value, "barrio", l => ListNeighborhood = l);
            }
        }
        public Ubicacion SelectNeighborhood
        {
            get { return neighborhood; }
            set
            {
                neighborhood = value;
                OnPropertyChanged("SelectNeighborhood");
            }
        }

        public Command addCompanyCommand { get; set; }
        public Command saveCompanyCommand { get; set; }
        public Command editCompanyCommand { get; set; }
        public Command getNameCustumerCommand { get; set; }
        #endregion

        #region Constructors
        public CompaniesVM()
        {
            // editCompanyCommand is created only by the Company constructor and stays null on the
            // other two paths.
            addCompanyCommand = new Command(async () => await Application.Current.MainPage.Navigation.PushAsync(new CreateCompanyPage()));
            saveCompanyCommand = new Command(SaveCompany);
            getNameCustumerCommand = new Command(GetNameTaxpayer);
            ListTypeId = new ObservableCollection<TipoId>
            {
                new TipoId{id="01", name="Cédula Física"  },
                new TipoId{id="02", name="Cédula Jurídica" },
                new TipoId{id="03", name="DIMEX" },
                new TipoId{id="04", name="NITE" }
            };
            // Goes through the setter rather than the field, so MaxLengthId and KeyboardType are
            // set for "02" from the start.
            SelectTypeId = ListTypeId[1];
        }

        /// <summary>The company's general data (GeneralsCompanyPage).</summary>
        public CompaniesVM(Company company) : this()
        {
            // The identification type is not read from the company and keeps the default. Edit
            // validation never checks Id.
            DataCompany = company;
            name = company.nombre;
            fantasy = company.nombreComercial;
            id = company.identificacion;
            phone = company.telefono;
            mail = company.email;
            web = company.sitioWeb;
            addr = company.direccion;
            editCompanyCommand = new Command(SaveEditCompany);
        }

        /// <summary>The company's print formats (FormatPage), saved on the server.</summary>
        public CompaniesVM(Configuration configuration) : this()
        {
            DataConfigation = configuration;
            // Depends on "ciaGetOne", which GotoTabeedCompany writes before it pushes the tab
            // pages.
            DataCompany = JsonConvert.DeserializeObject<Company>(CrossSecureStorage.Current.GetValue("ciaGetOne"));
            Logo = DataCompany.logo;
            SetPickersfromConfiguration();
            // Matches the stored template by dataBaseName. When nothing matches, the last entry of
            // the template list is used.
            SelectExportInvoiceTemplate = ListExportInvoiceTemplates.FirstOrDefault(t => t.dataBaseName == configuration.plantillaFacturaExportacion)
                ?? ListExportInvoiceTemplates.Last();
            // For the custom template, the raw stored value is placed in ExportInvoice so the user
            // can see and edit it.
            if (SelectExportInvoiceTemplate.name == "Personalizado")
            {
                ExportInvoice = configuration.plantillaFacturaExportacion;
            }
            saveFormatCommand = new Command(SaveFormatCompany);
        }
        #endregion

        /// <summary>
        /// long.Parse throws on a non-numeric Cia_id. Every caller in this class calls it inside a
        /// try block, so such a failure ends in that caller's error alert.
        /// </summary>
        Company NewRequest()
        {
            return new Company { Cia_id = long.Parse(Cia_id), Token = CrossSecureStorage.Current.GetValue("tokenFCL") };
        }

        #region List
        /// <summary>
        /// Loads every company of the account. The active one gets the edit icon, the others the
        /// switch icon.
        /// </summary>
        public async Task GetListCompanies()
        {
            try
            {
                using (UserDialogs.Instance.Loading(Languages.LoadingList))
                {
                    var response = await NewRequest().GetListCompanies("", 0, 0);
                    // Compares ids as strings against the active Cia_id, so exactly the active
                    // company gets the edit icon.
                    response.Obj.ForEach(c => c.icon = c.Cia_id.ToString() == Cia_id ? "edit.png" : "go.png");
                    Companies = new ObservableCollection<Company>(response.Obj);
                    // Records is set only on success.
                    Records = Companies.Count;
                }
            }
            catch (Exception)
            {
                // On failure the list becomes empty, so later paging and search have a collection
                // to work on, while Records keeps its previous value.
                Companies = new ObservableCollection<Company>();
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessageGettingData, Languages.Accept);
            }
        }

        /// <summary>The companies to pick from (stock company of the inventory link).</summary>
        public async Task GetListCompaniesModal()
        {
            await GetListCompanies();
            // After the normal load, every row is given the switch icon, including the active
            // company, because any company can be picked here.
            Companies.ToList().ForEach(c => c.icon = "go.png");
        }

        /// <summary>Five companies from start; button1ID is the row's place in the page.</summary>
        ObservableCollection<Company> Page(List<Company> list, int start)
        {
            Records = list.Count;
            // start is an item offset, not a page number: with 12 items, start 10 yields items 11
            // and 12, and a start past the end yields an empty page.
            var page = list.Skip(start).Take(5).ToList();
            for (int i = 0; i < page.Count; i++)
            {
                // A row's id is its index within PaginCompanies (0 to 4), not within Companies.
                page[i].button1ID = i;
            }
            // Stores the page in PaginCompanies and also returns it.
            return PaginCompanies = new ObservableCollection<Company>(page);
        }

        public ObservableCollection<Company> GetPaginCompanies(int start)
        {
            return Page(Companies?.ToList() ?? new List<Company>(), start);
        }

        public ObservableCollection<Company> SearchtoList(string text, int start)
        {
            // Only the company text is lowercased, so the search text must already be lowercase to
            // match; "ana" finds "Ana Ltda" but "Ana" does not. A null name or id becomes empty in
            // the concatenation.
            return Page((Companies ?? new ObservableCollection<Company>()).Where(c => (c.nombre + " " + c.identificacion).ToLower().Contains(text)).ToList(), start);
        }

        /// <summary>
        /// Makes the chosen company the active one: a token for it replaces the session keys, and
        /// the app starts again on it.
        /// </summary>
        public async void UseCompany(Company company)
        {
            try
            {
                using (UserDialogs.Instance.Loading(Languages.Loading))
                {
                    var response = await NewRequest().UseCompany(company.Cia_id);
                    // On a refused switch nothing is stored, and the app stays on the current
                    // company.
                    if (!response.Ok)
                    {
                        await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                        return;
                    }
                    Token token = response.Obj;
                    // These session keys are overwritten with the new company's token, id,
                    // identification, name and currency before the restart reads them.
                    CrossSecureStorage.Current.SetValue("tokenFCL", token.Access_token);
                    CrossSecureStorage.Current.SetValue("Alltoken", JsonConvert.SerializeObject(token));
                    CrossSecureStorage.Current.SetValue("ciaFCL", token.cId.ToString());
                    CrossSecureStorage.Current.SetValue("ciaIdentificacion", token.cIden);
                    CrossSecureStorage.Current.SetValue("ciaNombreFCL", token.CiaName);
                    CrossSecureStorage.Current.SetValue("cMonId", token.cMonId);
                    // Uses the new token from the response directly, not from storage. When the
                    // inventory settings fail or are empty, an empty string is stored, so the
                    // previous company's settings are not kept.
                    var inventories = await new ConfiguracionInventarios { Cia_id = token.cId, Token = token.Access_token }.GetConfiguracionInventarios();
                    CrossSecureStorage.Current.SetValue("ConfiguracionInventarios", inventories.Ok && inventories.Obj != null ? JsonConvert.SerializeObject(inventories.Obj) : "");
                }
                // Runs after the loading dialog is disposed. Replacing MainPage drops the whole
                // navigation stack, so no page built for the old company survives.
                Application.Current.MainPage = new NavigationPage(new HamburgerMenu());
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
            }
        }

        /// <summary>
        /// Opens the active company's tabs; they read the company ("ciaGetOne") and its print
        /// settings ("ciaConfiguration") when they are built.
        /// </summary>
        public async void GotoTabeedCompany()
        {
            try
            {
                using (UserDialogs.Instance.Loading(Languages.Loading))
                {
                    // Fetches the active company and stores it under "ciaGetOne" before the tabs
                    // are built.
                    var response = await NewRequest().GetOne(long.Parse(Cia_id));
                    CrossSecureStorage.Current.SetValue("ciaGetOne", JsonConvert.SerializeObject(response.Obj));
                }
                await GetConfig();
                await Application.Current.MainPage.Navigation.PushAsync(new CompanyTabbedPage());
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
            }
        }

        public async void SaveCiaInventarios(Company company)
        {
            // Passes the picked company back through secure storage under "CiaAfectaSelected",
            // then closes the picker page.
            CrossSecureStorage.Current.SetValue("CiaAfectaSelected", JsonConvert.SerializeObject(company));
            await Application.Current.MainPage.Navigation.PopAsync();
        }
        #endregion

        #region Company form
        public async void GetCountriesAftertoSelect()
        {
            try
            {
                // Countries are requested with parent 0.
                var response = await NewRequest().GetUbicaciones("pais", 0);
                ListCountries = new ObservableCollection<Ubicacion>(response.Obj);
                // Exact name match. A null result still runs the setter, which empties the
                // province list without a remote call.
                SelectCountry = ListCountries.FirstOrDefault(c => c.nombre == "Costa Rica");
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessageGettingData, Languages.Accept);
            }
        }

        public async void GetCoinAdd()
        {
            try
            {
                ListConis = new ObservableCollection<Moneda>(await new Moneda { Cia_id = long.Parse(Cia_id), Token = CrossSecureStorage.Current.GetValue("tokenFCL") }.GetCoins());
                // When no "CRC" coin is returned, SelectCoin is null, and SaveCompany then sends
                // "CRC" anyway.
                SelectCoin = ListConis.FirstOrDefault(c => c.moneda_id == "CRC");
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessageGettingData, Languages.Accept);
            }
        }

        async void LoadPlaces(Ubicacion parent, string tipo, Action<ObservableCollection<Ubicacion>> set)
        {
            try
            {
                set(new ObservableCollection<Ubicacion>(parent == null ? new List<Ubicacion>() : (await NewRequest().GetUbicaciones(tipo, parent.id)).Obj));
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessageGettingData, Languages.Accept);
            }
        }

        /// <summary>Fills the name from the identification number, when the registry knows it.</summary>
        async void GetNameTaxpayer()
        {
            try
            {
                using (UserDialogs.Instance.Loading(Languages.Searching))
                {
                    var response = await NewRequest().GetNameTaxpayer(Id);
                    if (response.Ok)
                    {
                        Name = response.Obj;
                        // Returning inside the using closes the loading dialog. When the response
                        // is not Ok, the ErrorID alert is shown only after the dialog is gone.
                        return;
                    }
                }
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorID, Languages.Accept);
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
            }
        }

        /// <summary>The first message that the form's data earns, or null when it is complete.</summary>
        string Validate(bool create)
        {
            int places = 0;
            // The first failing rule wins, in this order. When editing, the chain stops after the
            // address check, so type, identification, location and decimals are checked only on
            // create. A level counts as required only when its list has items: with 7 provinces
            // and none chosen the result is ErrorSelectProvince, while a country with no provinces
            // skips that step. Decimals: "2" passes, "-1" gives ErrorDecimalsNegative, and "" or
            // "two" give ErrorDecimals.
            return string.IsNullOrWhiteSpace(Name) ? Languages.ErrorName
                : string.IsNullOrWhiteSpace(nameFantasy) ? Languages.ErrorNameFantasy
                : create && (SelectTypeId == null || string.IsNullOrWhiteSpace(Id)) ? Languages.ErrorID
                : !EmailFormat.IsValidEmail(email) ? Languages.ErrorEmail
                : !create ? (string.IsNullOrWhiteSpace(address) ? Languages.ErrorAddress : null)
                : SelectCountry == null ? Languages.ErrorSelectCountry
                : ListProvinces?.Count > 0 && SelectProvince == null ? Languages.ErrorSelectProvince
                : ListCanton?.Count > 0 && SelectCanton == null ? Languages.ErrorSelectCanton
                : ListDistricts?.Count > 0 && SelectDistrict == null ? Languages.ErrorSelectDistrict
                : ListNeighborhood?.Count > 0 && SelectNeighborhood == null ? Languages.ErrorSelectNeighborhood
                : string.IsNullOrWhiteSpace(address) ? Languages.ErrorAddress
                : !int.TryParse(Decimals, out places) ? Languages.ErrorDecimals
                : places < 0 ? Languages.ErrorDecimalsNegative : null;
        }

        async void SaveCompany()
        {
            // Validation runs before the try block, so invalid input never disables the form.
            string error = Validate(true);
            if (error != null)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, error, Languages.Accept);
                return;
            }
            try
            {
                // Disabled while the request is out, and re-enabled on every later path, including
                // an exception.
                IsEnabled = false;
                Reply<bool> response;
                using (UserDialogs.Instance.Loading(Languages.Save))
                {
                    response = await NewRequest().PostNewCompany(new Company
                    {
                        nombre = Name, nombreComercial = nameFantasy, identificacionTipo = SelectTypeId.id, identificacion = Id, telefono = Phone,
                        email = email, sitioWeb = webSite, direccion = address, moneda_id = SelectCoin?.moneda_id ?? "CRC", decimales = int.Parse(Decimals),
                        codigoActividad = CodeActivity, pais_id = SelectCountry.id, provincia_id = SelectProvince?.id ?? 0, canton_id = SelectCanton?.id ?? 0,
                        distrito_id = SelectDistrict?.id ?? 0, barrio_id = SelectNeighborhood?.id ?? 0
                    });
                }
                IsEnabled = true;
                if (!response.Ok)
                {
                    // The server's message is preferred, with a generic one used when it is null.
                    await Application.Current.MainPage.DisplayAlert(Languages.Error, response.Msg ?? Languages.ErrorMessage, Languages.Accept);
                    return;
                }
                await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseNewCompany, Languages.Accept);
                // Returns to the previous page only after the success alert is closed.
                await Application.Current.MainPage.Navigation.PopAsync();
            }
            catch (Exception)
            {
                IsEnabled = true;
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
            }
        }

        async void SaveEditCompany()
        {
            string error = Validate(false);
            if (error != null)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, error, Languages.Accept);
                return;
            }
            try
            {
                // The edits are applied to DataCompany before posting, so after a failed save the
                // in-memory company holds the new values while "ciaGetOne" still holds the old
                // ones.
                DataCompany.nombre = Name;
                DataCompany.nombreComercial = nameFantasy;
                DataCompany.telefono = Phone;
                DataCompany.email = email;
                DataCompany.sitioWeb = webSite;
                DataCompany.direccion = address;
                Reply<bool> response;
                using (UserDialogs.Instance.Loading(Languages.Edit))
                {
                    response = await NewRequest().PostEditCompany(DataCompany);
                }
                if (!response.Ok)
                {
                    await Application.Current.MainPage.DisplayAlert(Languages.Error, response.Msg ?? Languages.ErrorMessage, Languages.Accept);
                    return;
                }
                // Storage is updated only after a successful save, so the tabs and any later reads
                // of "ciaGetOne" see the edited company.
                CrossSecureStorage.Current.SetValue("ciaGetOne", JsonConvert.SerializeObject(DataCompany));
                await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseEditCompany, Languages.Accept);
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
            }
        }
        #endregion
    }
}
