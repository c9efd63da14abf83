/*
 * Edits the exoneration of one document line in one of three scopes, "Cliente", "Producto" or
 * "Personalizado", starting in "Personalizado". The customer scope fills the fields from the
 * customer JSON stored under "datosCliente"; GetExoneration looks up a typed document number
 * through ClientesVM.FindExoneration; the product scope needs the CABYS code passed to the
 * constructor. The picker setters decide which extra fields are shown. SaveExoneration checks the
 * fields in a fixed order, then stores a Producto that carries only exoneration fields under
 * "datosExoneracion" and pops the page; the clear command stores an empty Producto the same way
 * without any checks.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// Code and text of an exoneration picker entry (document type shows valor, institution nombre).
    /// </summary>
    public class ExonerationItem
    {
        public string codigo { get; set; }
        public string valor { get; set; }
        /// <summary>
        /// nombre just returns valor, so a picker bound to either property shows the same text.
        /// </summary>
        public string nombre => valor;
    }

    /// <summary>
    /// The exoneration of one document line: the customer's, the product's (by its CABYS code) or
    /// one typed in. Saving leaves it as a Producto's exoneration fields under "datosExoneracion"
    /// for the line editor.
    /// </summary>
    public class ExonerationVM : INotifyPropertyChanged
    {
        /// <summary>
        /// When null or empty, the product scope cannot be chosen.
        /// </summary>
        readonly string cabys;

        public ExonerationVM(string cabys)
        {
            this.cabys = cabys;
            ListExonerationTipo = new ObservableCollection<ExonerationItem>
            {
                new ExonerationItem { codigo = "01", valor = "Compras autorizadas" },
                new ExonerationItem { codigo = "02", valor = "Ventas exentas a diplomáticos" },
                new ExonerationItem { codigo = "03", valor = "Autorizado por ley especial" },
                new ExonerationItem { codigo = "04", valor = "Exenciones Dirección General de Hacienda" },
                new ExonerationItem { codigo = "05", valor = "Transitorio V" },
                new ExonerationItem { codigo = "06", valor = "Transitorio IX" },
                new ExonerationItem { codigo = "07", valor = "Transitorio XVII" },
                new ExonerationItem { codigo = "99", valor = "Otros" }
            };
            ListExonerationInstitution = new ObservableCollection<ExonerationItem>
            {
                new ExonerationItem { codigo = "01", valor = "Ministerio de Hacienda" },
                new ExonerationItem { codigo = "02", valor = "Ministerio de Relaciones Exteriores y Culto" },
                new ExonerationItem { codigo = "03", valor = "Ministerio de Agricultura y Ganadería" },
                new ExonerationItem { codigo = "04", valor = "Ministerio de Economía, Industria y Comercio" },
                new ExonerationItem { codigo = "05", valor = "Cruz Roja Costarricense" },
                new ExonerationItem { codigo = "06", valor = "Benemérito Cuerpo de Bomberos de Costa Rica" },
                new ExonerationItem { codigo = "99", valor = "Otros" }
            };
            // The date picker can go back as far as 1900, and the issue date starts at today.
            MinDate = new DateTime(1900, 1, 1);
            DateExoneration = DateTime.Today;
            customerCommand = new Command(SelectCustomer);
            productCommand = new Command(SelectProduct);
            personalizedCommand = new Command(() => Select("Personalizado"));
            // Only sets the percent text to 100; nothing is checked or saved until the save
            // command runs.
            calculateExonerationCommand = new Command(() => NumberPercent = "100");
            // Stores an empty Producto, which clears the line's exoneration, and pops the page
            // with no validation.
            clearExonerationCommand = new Command(() => Save(new Producto()));
            saveExonerationCommand = new Command(SaveExoneration);
            getExonerationCommand = new Command(GetExoneration);
            // The screen opens in the typed-in scope.
            Select("Personalizado");
        }

        #region Properties
        string exonerationSelected;
        public string ExonerationSelected
        {
            get => exonerationSelected;
            set
            {
                exonerationSelected = value;
                OnPropertyChanged("ExonerationSelected");
            }
        }

        bool isExonetation;
        public bool IsExonetation
        {
            get => isExonetation;
            set
            {
                isExonetation = value;
                OnPropertyChanged("IsExonetation");
            }
        }

        public ObservableCollection<ExonerationItem> ListExonerationTipo { get; set; }

        ExonerationItem selectExonerationTipo;
        public ExonerationItem SelectExonerationTipo
        {
            get => selectExonerationTipo;
            set
            {
                selectExonerationTipo = value;
                OnPropertyChanged("SelectExonerationTipo");
                // Type "99" shows the free-text type and "03" shows article and subsection; any
                // other choice, or null, hides both.
                ShowTipoDocumentoOtro = value?.codigo == "99";
                ShowArticuloInciso = value?.codigo == "03";
            }
        }

        bool showTipoDocumentoOtro;
        public bool ShowTipoDocumentoOtro
        {
            get => showTipoDocumentoOtro;
            set
            {
                showTipoDocumentoOtro = value;
                OnPropertyChanged("ShowTipoDocumentoOtro");
            }
        }

        string exonerationType;
        public string ExonerationType
        {
            get => exonerationType;
            set
            {
                exonerationType = value;
                OnPropertyChanged("ExonerationType");
            }
        }

        string documentNumber;
        public string DocumentNumber
        {
            get => documentNumber;
            set
            {
                documentNumber = value;
                OnPropertyChanged("DocumentNumber");
            }
        }

        public ObservableCollection<ExonerationItem> ListExonerationInstitution { get; set; }

        ExonerationItem selectExonerationInstitution;
        public ExonerationItem SelectExonerationInstitution
        {
            get => selectExonerationInstitution;
            set
            {
                selectExonerationInstitution = value;
                OnPropertyChanged("SelectExonerationInstitution");
                // Code "99" shows the free-text institution, which then has to be filled in before
                // saving.
                ShowInstitucionOtro = value?.codigo == "99";
            }
        }

        bool showInstitucionOtro;
        public bool ShowInstitucionOtro
        {
            get => showInstitucionOtro;
            set
            {
                showInstitucionOtro = value;
                OnPropertyChanged("ShowInstitucionOtro");
            }
        }

        string exonerationInstitution;
        public string ExonerationInstitution
        {
            get => exonerationInstitution;
            set
            {
                exonerationInstitution = value;
                OnPropertyChanged("ExonerationInstitution");
            }
        }

        public DateTime MinDate { get; set; }

        DateTime dateExoneration;
        public DateTime DateExoneration
        {
            get => dateExoneration;
            set
            {
                dateExoneration = value;
                OnPropertyChanged("DateExoneration");
            }
        }

        string numberPercent;
        public string NumberPercent
        {
            get => numberPercent;
            set
            {
                numberPercent = value;
                OnPropertyChanged("NumberPercent");
            }
        }

        bool showArticuloInciso;
        public bool ShowArticuloInciso
        {
            get => showArticuloInciso;
            set
            {
                showArticuloInciso = value;
                OnPropertyChanged("ShowArticuloInciso");
            }
        }

        string articulo;
        public string Articulo
        {
            get => articulo;
            set
            {
                articulo = value;
                OnPropertyChanged("Articulo");
            }
        }

        string inciso;
        public string Inciso
        {
            get => inciso;
            set
            {
                inciso = value;
                OnPropertyChanged("Inciso");
            }
        }

        /// <summary>
        /// Nothing in this class changes it, so it stays true unless set from outside.
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        public Command customerCommand { get; set; }
        public Command productCommand { get; set; }
        public Command personalizedCommand { get; set; }
        public Command calculateExonerationCommand { get; set; }
        public Command clearExonerationCommand { get; set; }
        public Command saveExonerationCommand { get; set; }
        public Command getExonerationCommand { get; set; }
        #endregion

        void Select(string scope)
        {
            ExonerationSelected = scope;
            // IsExonetation is true for every scope except "Cliente".
            IsExonetation = scope != "Cliente";
        }

        /// <summary>
        /// The customer's exoneration document, as recorded on the customer.
        /// </summary>
        void SelectCustomer()
        {
            Select("Cliente");
            // When nothing is stored an empty customer is deserialized, and Fill then empties the
            // pickers, number and percent but keeps the date.
            Fill(JsonConvert.DeserializeObject<Cliente>(CrossSecureStorage.Current.GetValue("datosCliente") ?? "{}"));
        }

        /// <summary>
        /// The exoneration of the typed document number, looked up as the customer form does.
        /// </summary>
        async void GetExoneration()
        {
            // Uses the company id and token from storage; a null result from the lookup leaves
            // every field as it was.
            var customer = new Cliente { Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL")), Token = CrossSecureStorage.Current.GetValue("tokenFCL") };
            Cliente data = await ClientesVM.FindExoneration(customer, DocumentNumber);
            if (data != null)
            {
                Fill(data);
            }
        }

        /// <summary>
        /// The fields from a customer's exoneracion_* fields.
        /// </summary>
        void Fill(Cliente customer)
        {
            // An unknown or missing type code leaves the type picker empty, and its setter then
            // hides the article and "other" fields too.
            SelectExonerationTipo = ListExonerationTipo.FirstOrDefault(t => t.codigo == customer.exoneracion_tipo_documento);
            DocumentNumber = customer.exoneracion_numero_documento;
            // The institution is matched by code first and by its name second, so a record that
            // has only a name can still select an entry.
            SelectExonerationInstitution = ListExonerationInstitution.FirstOrDefault(i => i.codigo == customer.exoneracion_nombre_institucion_codigo)
                ?? ListExonerationInstitution.FirstOrDefault(i => i.valor == customer.exoneracion_nombre_institucion);
            ExonerationInstitution = customer.exoneracion_nombre_institucion;
            // A missing or unparseable issue date keeps whichever date was already shown.
            if (DateTime.TryParse(customer.exoneracion_fecha_emision, out DateTime date))
            {
                DateExoneration = date;
            }
            // The customer's percent is copied as text; it is only parsed when saving.
            NumberPercent = customer.exoneracion_porcentaje_compra;
        }

        /// <summary>
        /// A product exoneration goes by the line's CABYS code, so the line must have one.
        /// </summary>
        async void SelectProduct()
        {
            // Without a CABYS code the product scope is refused with a message and the current
            // scope is kept.
            if (string.IsNullOrEmpty(cabys))
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseExonerationCabys, Languages.Accept);
                return;
            }
            Select("Producto");
        }

        async void SaveExoneration()
        {
            string error = null;
            decimal percent = 0;
            // Only the first failing check is shown, in this order: document number, institution,
            // empty percent, unreadable or over-100 percent, negative percent.
            if (string.IsNullOrWhiteSpace(DocumentNumber))
            {
                error = Languages.ErrorDocumentNumberExoneration;
            }
            else if (SelectExonerationInstitution == null || (ShowInstitucionOtro && string.IsNullOrWhiteSpace(ExonerationInstitution)))
            {
                error = Languages.ErrorExonerationInstitution;
            }
            else if (string.IsNullOrWhiteSpace(NumberPercent))
            {
                error = Languages.ErrorExonerationPercent;
            }
            else if (!decimal.TryParse(NumberPercent.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out percent) || percent > 100)
            {
                error = Languages.ErrorNumberPercent;
            }
            else if (percent < 0)
            {
                error = Languages.ErrorExonerationPercentNegative;
            }
            if (error != null)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, error, Languages.Accept);
                return;
            }
            // Only the customer scope keeps the percent in exoneracion_porcentaje_compra; the
            // product and typed-in scopes put it in porcentajeExoneracion and leave the other
            // field null.
            bool customer = ExonerationSelected == "Cliente";
            // Type "99" saves the typed type text in place of a code. The institution name is the
            // typed text while "other" is shown and the picker's name otherwise, with the picker's
            // code kept in both cases; the checks above ensure a picker entry exists. The date is
            // written with a 24-hour hour, and article and subsection are kept only while type
            // "03" is selected.
            Save(new Producto
            {
                exoneracion_selecionada = ExonerationSelected,
                exoneracion_tipo_documento = SelectExonerationTipo?.codigo == "99" ? ExonerationType : SelectExonerationTipo?.codigo,
                exoneracion_numero_documento = DocumentNumber,
                exoneracion_nombre_institucion = ShowInstitucionOtro ? ExonerationInstitution : SelectExonerationInstitution.valor,
                exoneracion_nombre_institucion_codigo = SelectExonerationInstitution.codigo,
                exoneracion_fecha_emision = string.Format("{0:yyyy/MM/dd H:mm:ss}", DateExoneration),
                exoneracion_porcentaje_compra = customer ? NumberPercent : null,
                porcentajeExoneracion = customer ? null : NumberPercent,
                exoneracion_articulo = ShowArticuloInciso ? Articulo : null,
                exoneracion_inciso = ShowArticuloInciso ? Inciso : null
            });
        }

        /// <summary>
        /// Shared by saving and clearing; as async void, its callers cannot await the navigation.
        /// </summary>
        async void Save(Producto exoneration)
        {
            // Written before the pop so the line editor finds the value when it reappears.
            CrossSecureStorage.Current.SetValue("datosExoneracion", JsonConvert.SerializeObject(exoneration));
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
