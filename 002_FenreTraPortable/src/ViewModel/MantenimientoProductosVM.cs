/*
 * Holds the bindable state and commands for a paged product list and for the forms that create or
 * edit one product. Every server call goes through a Producto that NewProduct builds with the
 * company id and the current token from secure storage. Before each page is fetched, GetProducts
 * refreshes AfectaInventarios. The forms start from fixed defaults and fill their unit and
 * currency pickers from the JSON lists that GetAllPickers stored earlier. refreshCommand picks up
 * the codes that lookup pages leave in storage. Saving runs ValidateData, copies the fields into a
 * Producto through CreatetoSave and sends it through Send, which pops the page only on an Ok
 * reply.
 */
using Acr.UserDialogs;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// Products: the paged list (MantenimientoProductos and its paging behavior) and the create
    /// and edit forms (CrearProductoPage, EditarProductoPage).
    /// </summary>
    public class MantenimientoProductosVM : INotifyPropertyChanged
    {
        #region Properties
        /// <summary>
        /// Read from "ciaFCL" in the constructor; each server request parses it with long.Parse.
        /// </summary>
        public string Cia_id { get; set; }

        ObservableCollection<Producto> products = new ObservableCollection<Producto>();
        public ObservableCollection<Producto> Products
        {
            get { return products; }
            set { products = value; OnPropertyChanged(nameof(Products)); }
        }

        /// <summary>
        /// Total row count that the server reports for the search, set by GetProducts alongside the
        /// page held in Products.
        /// </summary>
        decimal records = 0;
        public decimal Records
        {
            get { return records; }
            set { records = value; OnPropertyChanged(nameof(Records)); }
        }

        bool afectaInventarios;
        /// <summary>
        /// The company is linked to the inventory system: shows the sync icons.
        /// </summary>
        public bool AfectaInventarios
        {
            get { return afectaInventarios; }
            set { afectaInventarios = value; OnPropertyChanged(nameof(AfectaInventarios)); }
        }

        /// <summary>
        /// isEnabled starts true so the form can be saved; Send sets it false only while a request
        /// is running.
        /// </summary>
        bool isRefreshing, isEnabled = true;
        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set
            {
                isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        string title;
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// The product being edited; null in the create form.
        /// </summary>
        public Producto DataProduct { get; set; }

        /// <summary>
        /// Every form field is kept as text; Price is parsed by ToDecimal only in ValidateData and
        /// CreatetoSave, so a comma or a dot as the decimal mark both work.
        /// </summary>
        string code, name, description, price, codeCabys, codeActivity;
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
        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                OnPropertyChanged(nameof(Description));
            }
        }
        public string Price
        {
            get { return price; }
            set
            {
                price = value;
                OnPropertyChanged(nameof(Price));
            }
        }
        /// <summary>
        /// Written from "Codecabys" (CodeCabysPage) and "Codeactivity" (CodeActivityPage).
        /// </summary>
        public string CodeCabys
        {
            get { return codeCabys; }
            set
            {
                codeCabys = value;
                OnPropertyChanged(nameof(CodeCabys));
            }
        }
        public string CodeActivity
        {
            get { return codeActivity; }
            set
            {
                codeActivity = value;
                OnPropertyChanged(nameof(CodeActivity));
            }
        }

        /// <summary>
        /// Hacienda's code types of a product.
        /// </summary>
        public ObservableCollection<TipoId> ListTypeCode { get; set; } = new ObservableCollection<TipoId>
        {
            new TipoId{id="01", name="Código del vendedor" },
            new TipoId{id="02", name="Código del comprador" },
            new TipoId{id="03", name="Código asignado por la industria" },
            new TipoId{id="04", name="Código de uso interno" },
            new TipoId{id="99", name="Otros" }
        };
        /// <summary>
        /// Set to id "04" by the parameterless constructor; the edit form replaces it only when the
        /// product's tipo matches an entry.
        /// </summary>
        TipoId selectTypeCode;
        public TipoId SelectTypeCode
        {
            get { return selectTypeCode; }
            set
            {
                selectTypeCode = value;
                OnPropertyChanged(nameof(SelectTypeCode));
            }
        }

        ObservableCollection<TipoId> listUnits;
        TipoId selectUnit;
        public ObservableCollection<TipoId> ListUnits
        {
            get { return listUnits; }
            set
            {
                listUnits = value;
                OnPropertyChanged(nameof(ListUnits));
            }
        }
        public TipoId SelectUnit
        {
            get { return selectUnit; }
            set
            {
                selectUnit = value;
                OnPropertyChanged(nameof(SelectUnit));
            }
        }

        ObservableCollection<Moneda> listCoins;
        Moneda selectCoin;
        public ObservableCollection<Moneda> ListCoins
        {
            get { return listCoins; }
            set
            {
                listCoins = value;
                OnPropertyChanged(nameof(ListCoins));
            }
        }
        public Moneda SelectCoin
        {
            get { return selectCoin; }
            set
            {
                selectCoin = value;
                OnPropertyChanged(nameof(SelectCoin));
            }
        }

        /// <summary>
        /// The forms open in no-exoneration mode with the exoneration fields hidden; ShowOrHideData
        /// always sets all three flags together.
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

        /// <summary>
        /// Hacienda's exoneration document types.
        /// </summary>
        public ObservableCollection<TipoId> ListExonerationType { get; set; } = new ObservableCollection<TipoId>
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
        TipoId selectExonerationType;
        public TipoId SelectExonerationType
        {
            get { return selectExonerationType; }
            set
            {
                selectExonerationType = value;
                OnPropertyChanged(nameof(SelectExonerationType));
            }
        }

        /// <summary>
        /// numberPercent is text, and ValidateData requires it to fall within (0, 100] only when
        /// IsCheckedPorcent is set.
        /// </summary>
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
        /// Starts at today's date; the edit constructor replaces it only when the stored emission
        /// date parses.
        /// </summary>
        DateTime dateExoneration = DateTime.Today;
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
        /// <summary>
        /// These are created in the parameterless constructor, which the edit constructor chains
        /// to, so the list and both forms get the same set of commands.
        /// </summary>
        public Command addProductCommand { get; set; }
        public Command goToSyncProguctosPage { get; set; }
        public Command refreshCommand { get; set; }
        public Command getCodeCabysCommand { get; set; }
        public Command getCodeActivityCommand { get; set; }
        public Command saveProductCommand { get; set; }
        public Command editionProductCommand { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Each navigation command pushes a new page instance onto the main page's navigation stack
        /// every time it runs.
        /// </summary>
        public MantenimientoProductosVM()
        {
            Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL");
            Title = Languages.AddProduct;
            // First would throw if no entry matched, but ListTypeCode is built above with an "04"
            // entry.
            SelectTypeCode = ListTypeCode.First(t => t.id == "04");
            SelectExonerationType = ListExonerationType[0];
            addProductCommand = new Command(async () => await Application.Current.MainPage.Navigation.PushAsync(new CrearProductoPage()));
            goToSyncProguctosPage = new Command(async () => await Application.Current.MainPage.Navigation.PushAsync(new SyncProductosInventarios()));
            refreshCommand = new Command(ExecuteRefreshCommand);
            getCodeCabysCommand = new Command(async () => await Application.Current.MainPage.Navigation.PushAsync(new CodeCabysPage()));
            getCodeActivityCommand = new Command(async () => await Application.Current.MainPage.Navigation.PushAsync(new CodeActivityPage()));
            saveProductCommand = new Command(SaveProduct);
            editionProductCommand = new Command(EditProduct);
        }

        /// <summary>
        /// Edit form: the fields start from the given product.
        /// </summary>
        public MantenimientoProductosVM(Producto cProduct) : this()
        {
            // Codes picked for another product must not be taken for this one.
            CrossSecureStorage.Current.DeleteKey("Codecabys");
            CrossSecureStorage.Current.DeleteKey("Codeactivity");
            Title = Languages.EditProduct;
            DataProduct = cProduct;
            Code = cProduct.codigo;
            Name = cProduct.nombre;
            Description = cProduct.descripcion;
            // Invariant culture gives a dot as the decimal mark; for example, 1500.5 becomes
            // "1500.5", which ToDecimal reads back unchanged.
            Price = cProduct.precio.ToString(CultureInfo.InvariantCulture);
            CodeCabys = cProduct.segundo_codigo;
            CodeActivity = cProduct.codigoActividad;
            // The ?? keeps the "04" default from this() when tipo is null or matches no entry.
            SelectTypeCode = ListTypeCode.FirstOrDefault(t => t.id == cProduct.tipo) ?? SelectTypeCode;
            // UpdatePickers must run after DataProduct is set, because it preselects the product's
            // own unit and currency from DataProduct.
            UpdatePickers();
            // porcentajeExoneracion is text. ToDecimal turns null or unreadable text into 0, which
            // leaves the form in no-exoneration mode. For example, "13" gives 13 and shows the
            // exoneration fields, while null gives 0 and hides them.
            decimal percent = ToDecimal(cProduct.porcentajeExoneracion);
            if (percent > 0)
            {
                ShowOrHideData("1");
                NumberPercent = percent.ToString(CultureInfo.InvariantCulture);
                DocumentNumber = cProduct.exoneracion_numero_documento;
                ExonerationInstitution = cProduct.exoneracion_nombre_institucion;
                SelectExonerationType = ListExonerationType.FirstOrDefault(t => t.id == cProduct.exoneracion_tipo_documento) ?? SelectExonerationType;
                // CreatetoSave writes the date as "yyyy/MM/dd H:mm:ss", which this invariant parse
                // reads back; if parsing fails, DateExoneration keeps today.
                if (DateTime.TryParse(cProduct.exoneracion_fecha_emision, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                {
                    DateExoneration = date;
                }
            }
        }
        #endregion

        #region List
        /// <summary>
        /// One page of products; estado 1 active, 0 inactive, 100 all. button1ID numbers the rows
        /// of the page. The rows' sync icons read AfectaInventarios of this (the paging behavior's)
        /// instance, so it is read here too.
        /// </summary>
        public async Task<ObservableCollection<Producto>> GetProducts(string busqueda, int cantidad = 5, int indice = 0, int estado = 100)
        {
            try
            {
                // Awaited first so the flag the row icons read is current before the new rows
                // bind. Its own catch sets false on failure, so nothing is thrown from it.
                await GetConfiguracionInventarios();
                var res = await NewProduct().GetProductsPaging(busqueda, cantidad, indice, estado);
                // Numbering restarts for every page, so a page of 5 rows always gets ids 0 to 4
                // whatever indice is.
                int buttonId = 0;
                res.Obj.ForEach(p => p.button1ID = buttonId++);
                Products = new ObservableCollection<Producto>(res.Obj);
                Records = res.Total;
                return Products;
            }
            catch (Exception)
            {
                // On any exception an empty collection is returned, and Products and Records keep
                // what the last successful page set.
                return new ObservableCollection<Producto>();
            }
        }

        /// <summary>
        /// async void, so the caller continues without waiting for the edit page to be pushed.
        /// </summary>
        public async void GotoEditProduct(Producto product)
        {
            await Application.Current.MainPage.Navigation.PushAsync(new EditarProductoPage(product));
        }

        public async void GotoTaxesProduct(Producto product)
        {
            await Application.Current.MainPage.Navigation.PushAsync(new ImpuestosProductoPage(product));
        }

        public async void SyncProductToInventarios(Producto product)
        {
            await Application.Current.MainPage.Navigation.PushAsync(new AddProductoInventariosPage(product));
        }

        /// <summary>
        /// Returns true only when the user confirms and the server replies Ok. Declining returns
        /// false without a request; a failed reply or an exception also returns false after the
        /// generic error alert.
        /// </summary>
        public async Task<bool> ActivarProduct(Producto product)
        {
            try
            {
                bool answer = await Application.Current.MainPage.DisplayAlert(Languages.MessageConfirmation, Languages.ActivateProduct + " " + product.nombre + "?", Languages.Yes, Languages.No);
                if (!answer)
                {
                    return false;
                }
                // The using block closes the loading mask on every way out of it, including the
                // early return and exceptions.
                using (UserDialogs.Instance.Loading(Languages.Loading, null, null, true, MaskType.Black))
                {
                    var response = await NewProduct().ActivateProduct(product.producto_id);
                    if (!response.Ok)
                    {
                        await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                        return false;
                    }
                    await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseActivateProduct, Languages.Accept);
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
        /// The server deletes a product nothing names and inactivates any other.
        /// </summary>
        public async Task<bool> DeleteorInactiveProduct(Producto product)
        {
            try
            {
                bool answer = await Application.Current.MainPage.DisplayAlert(Languages.MessageConfirmation, Languages.EliminateProduct + " " + product.nombre + "?", Languages.Yes, Languages.No);
                if (!answer)
                {
                    return false;
                }
                using (UserDialogs.Instance.Loading(Languages.Eliminate, null, null, true, MaskType.Black))
                {
                    // DeleteProduct calls the same server endpoint for both outcomes; the boolean
                    // in the reply tells which one happened.
                    var response = await NewProduct().DeleteProduct(product.producto_id);
                    if (!response.Ok)
                    {
                        await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                        return false;
                    }
                    // response.Obj chooses the message: true shows the deleted text, false the
                    // inactivated text.
                    await Application.Current.MainPage.DisplayAlert(Languages.Message, response.Obj ? Languages.MessageResponseEliminateProduct : Languages.MessageResponseInactivatedProduct, Languages.Accept);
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
        /// Stores the pickers' lists for the forms and the taxes page: "listTaxes", "listUnits",
        /// "listCoins".
        /// </summary>
        public async void GetAllPickers()
        {
            // The three requests run one after another. If one throws, the keys after it are not
            // written and keep whatever an earlier call stored.
            try
            {
                string token = CrossSecureStorage.Current.GetValue("tokenFCL");
                var taxes = new Impuestos { Cia_id = long.Parse(Cia_id), Token = token };
                CrossSecureStorage.Current.SetValue("listTaxes", JsonConvert.SerializeObject(await taxes.GetTaxes()));
                CrossSecureStorage.Current.SetValue("listUnits", JsonConvert.SerializeObject(await NewProduct().GetUnits()));
                var coins = new Moneda { Cia_id = long.Parse(Cia_id), Token = token };
                CrossSecureStorage.Current.SetValue("listCoins", JsonConvert.SerializeObject(await coins.GetCoins()));
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessageGettingData, Languages.Accept);
            }
        }

        public async Task GetConfiguracionInventarios()
        {
            try
            {
                var config = new ConfiguracionInventarios { Cia_id = long.Parse(Cia_id), Token = CrossSecureStorage.Current.GetValue("tokenFCL") };
                var response = await config.GetConfiguracionInventarios();
                // True only when the reply is Ok, carries an object and that object's flag is set;
                // any other reply hides the sync icons.
                AfectaInventarios = response.Ok && response.Obj != null && response.Obj.afectaInventarios;
            }
            catch (Exception)
            {
                AfectaInventarios = false;
            }
        }
        #endregion

        #region Form
        /// <summary>
        /// Fills the form's pickers from the lists GetAllPickers stored.
        /// </summary>
        public void UpdatePickers()
        {
            // A missing key falls back to "[]", which gives an empty picker instead of
            // deserializing null.
            ListUnits = new ObservableCollection<TipoId>(JsonConvert.DeserializeObject<List<TipoId>>(CrossSecureStorage.Current.GetValue("listUnits") ?? "[]"));
            ListCoins = new ObservableCollection<Moneda>(JsonConvert.DeserializeObject<List<Moneda>>(CrossSecureStorage.Current.GetValue("listCoins") ?? "[]"));
            // In the create form DataProduct is null, so no unit is preselected, and the currency
            // comes from the stored "cMonId".
            string unit = DataProduct?.unidad_id.ToString();
            string coin = DataProduct?.moneda_id ?? CrossSecureStorage.Current.GetValue("cMonId");
            SelectUnit = ListUnits.FirstOrDefault(u => u.id == unit);
            // When no currency id matches, the first one in the list is chosen; the result is null
            // only when the list is empty.
            SelectCoin = ListCoins.FirstOrDefault(c => c.moneda_id == coin) ?? ListCoins.FirstOrDefault();
        }

        /// <summary>
        /// "0" no exoneration, "1" exoneration by percent: shows its fields.
        /// </summary>
        public void ShowOrHideData(string classId)
        {
            // For example, "1" sets IsCheckedNone false and the other two flags true. Any value
            // other than "0" or "1" clears all three.
            IsCheckedNone = classId == "0";
            IsCheckedPorcent = classId == "1";
            IsVisibleExoneration = classId == "1";
        }

        /// <summary>
        /// Back from the CABYS or activity lookup: shows the code it stored.
        /// </summary>
        void ExecuteRefreshCommand()
        {
            // The lookup pages leave JSON under these keys. A missing or empty value leaves the
            // current code untouched, and IsRefreshing false ends the refresh indicator.
            string cabys = CrossSecureStorage.Current.GetValue("Codecabys");
            if (!string.IsNullOrEmpty(cabys))
            {
                CodeCabys = JsonConvert.DeserializeObject<TypeCodecabys>(cabys).codigo;
            }
            string activity = CrossSecureStorage.Current.GetValue("Codeactivity");
            if (!string.IsNullOrEmpty(activity))
            {
                CodeActivity = JsonConvert.DeserializeObject<CodeActivity>(activity).codigo;
            }
            IsRefreshing = false;
        }

        async void SaveProduct()
        {
            if (await ValidateData())
            {
                // A new product goes out with producto_id "0" and estado true, and CreatetoSave
                // fills in every form field.
                await Send(p => p.PostNewProduct(CreatetoSave(new Producto { producto_id = "0", estado = true })), Languages.MessageResponseNewProduct);
            }
        }

        async void EditProduct()
        {
            if (await ValidateData())
            {
                // CreatetoSave writes into DataProduct itself, so the product passed to the
                // constructor holds the form values even if the request fails.
                await Send(p => p.PostEditProduct(CreatetoSave(DataProduct)), Languages.MessageResponseEditProduct);
            }
        }

        /// <summary>
        /// request receives a fresh Producto carrying the company id and token. On a failed reply
        /// the server's Msg is shown, or the generic error when Msg is empty, and the page stays
        /// open. On success the given message is shown and then the page is popped. IsEnabled is
        /// false while the request runs.
        /// </summary>
        async Task Send(Func<Producto, Task<Reply<bool>>> request, string message)
        {
            try
            {
                using (UserDialogs.Instance.Loading(Languages.Save, null, null, true, MaskType.Black))
                {
                    IsEnabled = false;
                    var response = await request(NewProduct());
                    IsEnabled = true;
                    if (!response.Ok)
                    {
                        await Application.Current.MainPage.DisplayAlert(Languages.Error, string.IsNullOrEmpty(response.Msg) ? Languages.ErrorMessage : response.Msg, Languages.Accept);
                        return;
                    }
                    await Application.Current.MainPage.DisplayAlert(Languages.Message, message, Languages.Accept);
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
            }
            catch (Exception)
            {
                // Restores IsEnabled, because the exception can come after it was set false.
                IsEnabled = true;
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
            }
        }

        /// <summary>
        /// Copies the form into the product to send.
        /// </summary>
        Producto CreatetoSave(Producto product)
        {
            // Read once so all the exoneration fields agree. Without an exoneration, each of them
            // is sent as null, which clears any values an edited product carried.
            bool exonerated = IsCheckedPorcent;
            product.codigo = Code;
            product.nombre = Name;
            product.descripcion = Description;
            // For example, "1500,50" is sent as 1500.50.
            product.precio = ToDecimal(Price);
            product.segundo_codigo = CodeCabys;
            product.codigoActividad = CodeActivity;
            product.tipo = SelectTypeCode?.id;
            // ValidateData has already rejected a null SelectUnit, so only the id's int parse is
            // left.
            product.unidad_id = int.Parse(SelectUnit.id);
            product.moneda_id = SelectCoin?.moneda_id;
            product.exoneracion_tipo_documento = exonerated ? SelectExonerationType?.id : null;
            product.exoneracion_numero_documento = exonerated ? DocumentNumber : null;
            product.exoneracion_nombre_institucion = exonerated ? ExonerationInstitution : null;
            // H is the hour without padding, so midnight is written as "0:00:00".
            product.exoneracion_fecha_emision = exonerated ? string.Format(CultureInfo.InvariantCulture, "{0:yyyy/MM/dd H:mm:ss}", DateExoneration) : null;
            product.porcentajeExoneracion = exonerated ? NumberPercent : null;
            return product;
        }

        /// <summary>
        /// Stops at the first failed check, so only one alert shows.
        /// </summary>
        async Task<bool> ValidateData()
        {
            string error = null;
            // The check order decides which single message shows. Price "-5" fails the negative
            // check, but "abc" reads as 0 and passes. The CABYS code must be exactly 13
            // characters. Percent values "0" and "101" fail while "100" passes, and the three
            // exoneration checks run only when IsCheckedPorcent is set.
            if (string.IsNullOrEmpty(Code))
                error = Languages.ErrorCode;
            else if (string.IsNullOrEmpty(Name))
                error = Languages.ErrorNameProduct;
            else if (string.IsNullOrEmpty(Price))
                error = Languages.ErrorPrice;
            else if (ToDecimal(Price) < 0)
                error = Languages.ErrorPriceNegative;
            else if (SelectUnit == null)
                error = Languages.ErrorSelectUnidad;
            else if (string.IsNullOrEmpty(CodeCabys) || CodeCabys.Length != 13)
                error = Languages.ErrorCodeCabys;
            else if (string.IsNullOrEmpty(CodeActivity))
                error = Languages.ErrorCodeActivity;
            else if (IsCheckedPorcent && string.IsNullOrEmpty(DocumentNumber))
                error = Languages.ErrorDocumentNumberExoneration;
            else if (IsCheckedPorcent && string.IsNullOrEmpty(ExonerationInstitution))
                error = Languages.ErrorExonerationInstitution;
            else if (IsCheckedPorcent && (ToDecimal(NumberPercent) <= 0 || ToDecimal(NumberPercent) > 100))
                error = Languages.ErrorExonerationPercent;
            if (error == null)
            {
                return true;
            }
            await Application.Current.MainPage.DisplayAlert(Languages.Error, error, Languages.Accept);
            return false;
        }

        /// <summary>
        /// Reads "1500", "1500.50" or "1500,50"; anything else is 0.
        /// </summary>
        static decimal ToDecimal(string text)
        {
            // A comma becomes a dot before the invariant parse, so "1,500.50" becomes "1.500.50",
            // which does not parse and yields 0. When TryParse fails, value is left at 0.
            decimal.TryParse((text ?? "").Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal value);
            return value;
        }

        Producto NewProduct()
        {
            // Each call reads "tokenFCL" again, so a token that is replaced in storage is used on
            // the next request.
            return new Producto { Cia_id = long.Parse(Cia_id), Token = CrossSecureStorage.Current.GetValue("tokenFCL") };
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            // The null-conditional skips raising the event while nothing is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
