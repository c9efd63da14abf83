/*
 * Two view models that back the proforma screens and a provider picker, and pass their state
 * between pages through Plugin.SecureStorage keys rather than constructor arguments.
 * ProformaInvoiceVM reads the company id and token ("ciaFCL", "tokenFCL") for every service call,
 * and takes the selected document id from "proformaEncabezado", which GotoMenuProforma writes
 * before the per-document popup opens. The list is fetched once, cached as JSON under "Invoices",
 * and then paged and searched in memory five items at a time. ProviderVM loads providers for the
 * affected or default company and hands a chosen one back to the previous page under
 * "ProviderSelected".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using FenreTra.Portable.Interfaces;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using FenreTra.Portable.Helpers;
using Xamarin.Forms;
using SecureStorage = Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;
using Newtonsoft.Json;
using System.ComponentModel;
using Acr.UserDialogs;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// Binds the proforma list, paging state and per-document actions; its constructor reads
    /// storage that GotoMenuProforma and ResendDocument write, so its state depends on what those
    /// calls left behind.
    /// </summary>
    class ProformaInvoiceVM : INotifyPropertyChanged
    {
        #region variableRelacionalesconlaPropiedad
        /// <summary>
        /// Holds the full list that the paging and search methods slice, loaded from the service or
        /// from the "Documents" or "Invoices" storage entries.
        /// </summary>
        private ObservableCollection<Proforma> proformas;
        /// <summary>
        /// Holds the current page of up to five items that the paging and search methods return.
        /// </summary>
        private ObservableCollection<Proforma> proformaTemporal;
        private bool isBusy = false;
        private bool isEnabled = true;
        private bool isRunning = false;
        private decimal registros = 0;
        /// <summary>
        /// Public fields that sit behind Facturated and Done; assigning them directly, as the
        /// constructor does, raises no PropertyChanged.
        /// </summary>
        public bool? facturated = null;
        public bool done = false;
        /// <summary>
        /// Document loaded from the "dataDocument" storage entry; ResendDocument acts only when
        /// this is set.
        /// </summary>
        private Proforma dataDocument;
        #endregion
        #region PROPIEDADES
        public DateTime FechaInicio { get; set; }
        public DateTime FechaFin { get; set; }
        public string Busqueda { get; set; }
        public string Name { get; set; }
        public ObservableCollection<Proforma> Proformas
        {
            get { return proformas; }
            set
            {
                proformas = value;
                OnPropertyChanged("Proformas");
            }

        }
        public ObservableCollection<Proforma> ProformaTemporal
        {
            get { return proformaTemporal; }
            set
            {
                proformaTemporal = value;
                OnPropertyChanged("ProformaTemporal");
            }

        }
        public string Cia_id { get; set; }
        /// <summary>
        /// Setting busy also flips IsEnabled to the opposite value, so controls bound to IsEnabled
        /// turn off while work runs.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                IsEnabled = !isBusy;
                OnPropertyChanged("IsBusy");
            }
        }
        public bool IsRunning
        {
            get { return isRunning; }
            set
            {
                isRunning = value;
                OnPropertyChanged("IsRunning");
            }
        }
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
        /// <summary>
        /// Total count of the list being paged, not the size of the current page; the paging and
        /// search methods set it from the full or filtered list.
        /// </summary>
        public decimal Registros
        {
            get { return registros; }
            set
            {
                registros = value;
                OnPropertyChanged("Registros");
            }
        }
        public Boolean? Facturated
        {
            get => facturated;
            set
            {
                facturated = value;
                OnPropertyChanged("Facturated");
            }
        }
        /// <summary>
        /// True when the document is not invoiced; the constructor always derives it as the
        /// negation of facturated.
        /// </summary>
        public Boolean Done
        {
            get => done;
            set
            {
                done = value;
                OnPropertyChanged("Done");
            }
        }
        public Proforma DataDocument
        {
            get { return dataDocument; }
            set
            {
                dataDocument = value;
                OnPropertyChanged("DataDocument");
            }
        }
        #endregion
        #region COMMANDOS

        public Command addInvoiceProformaCommand { get; set; }
        public Command editProformaInvoiceCommand { get; set; }
        public Command deleteProformaInvoiceCommand { get; set; }
        public Command addProformaInvoiceCommand { get; set; }
        public Command addProformaTicketCommand { get; set; }
        public Command downloadProformaInvoiceCommand { get; set; }
        public Command BusquedaCommand { get; set; }

        public Command resendCommand { get; set; }
        public Command printCommand { get; set; }
        #endregion
        #region CONSTRUCTOR
        /// <summary>
        /// Reads company, billing state and the pending document from storage and wires the
        /// commands; it runs before any command, so storage must already hold "ciaFCL" for the
        /// service calls that parse it.
        /// </summary>
        public ProformaInvoiceVM()
        {
            FechaInicio = DateTime.Now;
            FechaFin = DateTime.Now;
            Cia_id = SecureStorage.CrossSecureStorage.Current.GetValue("ciaFCL");
            Busqueda = "";
            // Removes any cached "Documents" list, so paging reads only what GetProformaPaging
            // loads into Proformas, unless another writer sets the key again.
            SecureStorage.CrossSecureStorage.Current.DeleteKey("Documents");
            SecureStorage.CrossSecureStorage.Current.SetValue("nameDocumentPrint", "Proforma");
            // Reads back the "True"/"False" text that GotoMenuProforma stores; Convert.ToBoolean
            // gives false for a missing (null) value, so done then becomes true.
            facturated = Convert.ToBoolean(SecureStorage.CrossSecureStorage.Current.GetValue("Done"));
            if (facturated == true)
            {
                done = false;

            }
            else
            {
                done = true;
            }
            
            // Restores the document that ResendDocument serialised, when one is stored.
            if (!string.IsNullOrEmpty(SecureStorage.CrossSecureStorage.Current.GetValue("dataDocument")))
            {
                DataDocument = JsonConvert.DeserializeObject<Proforma>(SecureStorage.CrossSecureStorage.Current.GetValue("dataDocument"));
            }
            addInvoiceProformaCommand = new Command(GotoCreateProformaInvoice);
            editProformaInvoiceCommand = new Command(GotoEditProformaIvoice);
            deleteProformaInvoiceCommand = new Command(deleteProformaInvoice);
            addProformaInvoiceCommand = new Command(CreateInvoiceProforma);
            addProformaTicketCommand = new Command(CreateTicketProforma);
            downloadProformaInvoiceCommand = new Command(DownloadProformaInvoiceCommand);
            resendCommand = new Command(ResendDocument);
            printCommand = new Command(PrintQuotation);
            Proformas = new ObservableCollection<Proforma>();
            isRunning = false;
        }


        /// <summary>
        /// Closes the open popup first, then shows PrintPage as a new popup; the constructor has
        /// already stored "Proforma" under "nameDocumentPrint".
        /// </summary>
        private async void PrintQuotation()
        {
            await App.Current.MainPage.Navigation.PopPopupAsync(true);
            PrintPage printPage = new PrintPage(null);
            await App.Current.MainPage.Navigation.PushPopupAsync(printPage, true);
        }


        /// <summary>
        /// Stores the document and the "Proforma" marker under "resendDocument", then fetches its
        /// customer and opens that customer's contact list popup.
        /// </summary>
        private async void ResendDocument()
        {

            if (DataDocument != null)
            {
                Cliente customerSL = new Cliente();
                // long.Parse throws if "ciaFCL" is missing or not numeric, and nothing in this
                // method catches it.
                customerSL.Cia_id = long.Parse(Cia_id);
                customerSL.Token = SecureStorage.CrossSecureStorage.Current.GetValue("tokenFCL");
                SecureStorage.CrossSecureStorage.Current.SetValue("resendDocument", "Proforma");
                SecureStorage.CrossSecureStorage.Current.SetValue("dataDocument", JsonConvert.SerializeObject(DataDocument));
                // The customer is looked up by the document's cliente_id using the company id and
                // token set just above.
                Cliente Customer = await customerSL.GetOne(DataDocument.cliente_id);
                //Navegar a lista de contactos del cliente
                var contactscustomerPage = new ContactosCliente(Customer, Languages.ResendDocuments);
                await App.Current.MainPage.Navigation.PushPopupAsync(contactscustomerPage, true);
            }
        }
        #endregion

        /// <summary>
        /// downloadProforma descarga el PDF correspondiente al documento seleccionado
        /// </summary>
        public async void DownloadProformaInvoiceCommand() //Metodo para descargar la proforma 
        {
            // The loading dialog stays up for the whole using block and closes when it is
            // disposed, including on the early returns.
            using (Acr.UserDialogs.UserDialogs.Instance.Loading(Languages.Ejecuting, null, null, true))            {
                // Falls back to the "ReporteProforma2" report format when no format has been
                // chosen and stored.
                string format = SecureStorage.CrossSecureStorage.Current.GetValue("SelectedFormatProforma");
                if (string.IsNullOrEmpty(format))
                {
                    format = "ReporteProforma2";
                }
                try
                {
                    Proforma proforma = new Proforma();
                    proforma.Cia_id = Int64.Parse(Cia_id);
                    proforma.Token = SecureStorage.CrossSecureStorage.Current.GetValue("tokenFCL");
                    // The empty first argument and the stored "proformaEncabezado" id go to the
                    // report service; a missing id makes Int64.Parse throw, which lands in the
                    // catch below.
                    var PDF = await proforma.GetReportPDFormat("", format, Int64.Parse(SecureStorage.CrossSecureStorage.Current.GetValue("proformaEncabezado"))); //Llamar el servicio de reportería electronica
                    if (PDF == null)
                    {
                        IsRunning = false;
                        await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessagePdf, Languages.Accept);
                        return;
                    }
                    else
                    {
                        // A fresh GUID file name keeps repeated downloads from overwriting one
                        // another; the saved path is kept under "filePDF".
                        var name = Guid.NewGuid().ToString() + ".pdf";
                        var file = DependencyService.Get<IFiles>().DownloadPdfFile(PDF, name);
                        SecureStorage.CrossSecureStorage.Current.SetValue("filePDF", file);
                        await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseDownloadDocumentPDF, Languages.Accept);
                        // Closes the action popup before pushing the viewer, so the viewer is not
                        // left beneath it.
                        await App.Current.MainPage.Navigation.PopPopupAsync(true);
                        await Application.Current.MainPage.Navigation.PushAsync(new PdfViewerPage(PDF)); //Navegar a la función PDFViewer
                    }
                }
                catch (Exception)
                {
                    // Any failure, from parsing stored ids through the service call to saving the
                    // file, ends in the same PDF error alert as a null result.
                    IsRunning = false;
                    await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessagePdf, Languages.Accept);
                    return;
                                                                   
                }
            }
            
            
        }
        #region METODO

        /// <summary>
        /// Metodo mostrar la lista de las proformas en Facturación y Tiquete
        /// </summary>
        public async Task<ObservableCollection<Proforma>> GetProformaPaging(int estado = 0, int cantidad = 5, int indice = 0)
        {
            // Fetches proformas for the FechaInicio to FechaFin range, caches them as JSON under
            // "Invoices" for SearchtoList, and replaces Proformas; on any exception it returns,
            // and assigns, an empty list.
            try
            {   
                Proforma proformasSL = new Proforma();
                proformasSL.Cia_id = long.Parse(SecureStorage.CrossSecureStorage.Current.GetValue("ciaFCL"));
                proformasSL.Token = SecureStorage.CrossSecureStorage.Current.GetValue("tokenFCL");
                var res = await proformasSL.GetProformasInvoices(FechaInicio, FechaFin, estado = 0, "0");
                // This cached copy is what SearchtoList reloads, so search works on the last fetch
                // and not on a fresh call.
                var listInvoicesProforma = JsonConvert.SerializeObject(res.Obj);
                SecureStorage.CrossSecureStorage.Current.SetValue("Invoices", listInvoicesProforma);
               
                Proformas = new ObservableCollection<Proforma>(res.Obj);
                // Registros takes the service's Total, which may differ from the number of items
                // returned.
                Registros = res.Total;
                return Proformas;
            }
            catch (Exception)
            {
                return Proformas = new ObservableCollection<Proforma>();
            }

        }

        /// <summary>
        /// Loads the full selected proforma, stores it under "getProformaInvoice" with its other
        /// charges, and opens CreateProformaPage for editing.
        /// </summary>
        public async void GotoEditProformaIvoice()
        {
            Proforma proformasSL = new Proforma();
            proformasSL.Cia_id = long.Parse(SecureStorage.CrossSecureStorage.Current.GetValue("ciaFCL"));
            proformasSL.Token = SecureStorage.CrossSecureStorage.Current.GetValue("tokenFCL");
            var res = await proformasSL.GetProformaEditInvoices(long.Parse(SecureStorage.CrossSecureStorage.Current.GetValue("proformaEncabezado")));
            var Proforma = JsonConvert.SerializeObject(res.Obj);
            SecureStorage.CrossSecureStorage.Current.SetValue("getProformaInvoice", Proforma);
            // When the other-charges list is null, the "datosOtrosCargos" key is not written and
            // keeps whatever value it already had.
            if (res.Obj.doc_proformaOtrosCargos != null)
            {
                List<OtherCharges> otherCharges = res.Obj.doc_proformaOtrosCargos;
                SecureStorage.CrossSecureStorage.Current.SetValue("datosOtrosCargos", JsonConvert.SerializeObject(otherCharges));
            }
            // Closes the per-document popup before navigating, so the edit page opens on the main
            // stack.
            await App.Current.MainPage.Navigation.PopPopupAsync(true);
            var createProforma = new CreateProformaPage();
            await Application.Current.MainPage.Navigation.PushAsync(createProforma);
        }

        /// <summary>
        /// Asks for confirmation inside the loading dialog; on yes it deletes the stored
        /// "proformaEncabezado" document, shows the service message and closes the popup.
        /// </summary>
        public async void deleteProformaInvoice()
        {           
            using (Acr.UserDialogs.UserDialogs.Instance.Loading(Languages.Ejecuting, null, null, true))            {
                // A "No" answer skips the delete, but execution still reaches the navigation reset
                // below.
                var action = await Application.Current.MainPage.DisplayAlert("Alerta:", "Desea eliminar esta proforma", "Sí", "No");
                
                if (action == true)
                {
                    Proforma proformasSL = new Proforma();
                    proformasSL.Cia_id = long.Parse(SecureStorage.CrossSecureStorage.Current.GetValue("ciaFCL"));
                    proformasSL.Token = SecureStorage.CrossSecureStorage.Current.GetValue("tokenFCL");
                    var res = await proformasSL.deleteProformaInvoices(long.Parse(SecureStorage.CrossSecureStorage.Current.GetValue("proformaEncabezado")));
                    await Application.Current.MainPage.DisplayAlert("Mensaje", res.Msg.ToString(), "ok");
                    await App.Current.MainPage.Navigation.PopPopupAsync(true);
                }
            }
            // Runs after either answer; replacing MainPage with a new NavigationPage drops the
            // whole navigation stack and reopens the menu, with "namePage" stored as "Proformas".
            SecureStorage.CrossSecureStorage.Current.SetValue("namePage", "Proformas");
            Application.Current.MainPage = new NavigationPage(new HamburgerMenu());
        }

        /// <summary>
        /// Loads the selected proforma like the edit flow, but opens CrearFacturaPage to turn it
        /// into an invoice.
        /// </summary>
        public async void CreateInvoiceProforma()
        {
            Proforma proformasSL = new Proforma();
            proformasSL.Cia_id = long.Parse(SecureStorage.CrossSecureStorage.Current.GetValue("ciaFCL"));
            proformasSL.Token = SecureStorage.CrossSecureStorage.Current.GetValue("tokenFCL");
            var res = await proformasSL.GetProformaEditInvoices(long.Parse(SecureStorage.CrossSecureStorage.Current.GetValue("proformaEncabezado")));
            var Proforma = JsonConvert.SerializeObject(res.Obj);
            // Removes "getInvoice" so the invoice page holds only the proforma data stored next
            // under "getProformaInvoice".
            SecureStorage.CrossSecureStorage.Current.DeleteKey("getInvoice");
            SecureStorage.CrossSecureStorage.Current.SetValue("getProformaInvoice", Proforma);
            if (res.Obj.doc_proformaOtrosCargos != null)
            {
                List<OtherCharges> otherCharges = res.Obj.doc_proformaOtrosCargos;
                SecureStorage.CrossSecureStorage.Current.SetValue("datosOtrosCargos", JsonConvert.SerializeObject(otherCharges));
            }
            await App.Current.MainPage.Navigation.PopPopupAsync(true);
            var documentInvoiceProforma = new CrearFacturaPage();
            await Application.Current.MainPage.Navigation.PushAsync(documentInvoiceProforma);
        }

        /// <summary>
        /// Same load and storage steps as CreateInvoiceProforma; the only difference is that it
        /// opens CrearTiquetePage for a ticket.
        /// </summary>
        public async void CreateTicketProforma()
        {
            Proforma proformasSL = new Proforma();
            proformasSL.Cia_id = long.Parse(SecureStorage.CrossSecureStorage.Current.GetValue("ciaFCL"));
            proformasSL.Token = SecureStorage.CrossSecureStorage.Current.GetValue("tokenFCL");
            var res = await proformasSL.GetProformaEditInvoices(long.Parse(SecureStorage.CrossSecureStorage.Current.GetValue("proformaEncabezado")));
            var Proforma = JsonConvert.SerializeObject(res.Obj);
            SecureStorage.CrossSecureStorage.Current.DeleteKey("getInvoice");
            SecureStorage.CrossSecureStorage.Current.SetValue("getProformaInvoice", Proforma);
            if (res.Obj.doc_proformaOtrosCargos != null)
            {
                List<OtherCharges> otherCharges = res.Obj.doc_proformaOtrosCargos;
                SecureStorage.CrossSecureStorage.Current.SetValue("datosOtrosCargos", JsonConvert.SerializeObject(otherCharges));
            }
            await App.Current.MainPage.Navigation.PopPopupAsync(true);
            var createTicketisActive = new CrearTiquetePage();
            await Application.Current.MainPage.Navigation.PushAsync(createTicketisActive);
        }
        #endregion
        /// <summary>
        /// Stores the chosen document id and its billing state, then opens the MenuProforma popup;
        /// the actions above and a view model built after this call read those keys back.
        /// </summary>
        public async void GotoMenuProforma(long proforaEncabezado_id, Boolean? facturado)
        {
            SecureStorage.CrossSecureStorage.Current.SetValue("proformaEncabezado", proforaEncabezado_id.ToString());
            // Only an explicit false stays false; null and true are both stored as "True", so an
            // unknown state reads back as invoiced.
            if (facturado == false)
            {
                facturado = false;
            }
            else
            {
                facturado = true;
            }
            SecureStorage.CrossSecureStorage.Current.SetValue("Done", facturado.ToString());
              
            MenuProforma menuProformaPage = new MenuProforma();
            await Application.Current.MainPage.Navigation.PushPopupAsync(menuProformaPage, true);
        }

        /// <summary>
        /// Removes the keys that the edit and conversion flows write, so none of their data remains
        /// in storage when CreateProformaPage opens for a new proforma.
        /// </summary>
        private async void GotoCreateProformaInvoice()
        {
            SecureStorage.CrossSecureStorage.Current.DeleteKey("getProformaInvoice");
            SecureStorage.CrossSecureStorage.Current.DeleteKey("getInvoice");
            SecureStorage.CrossSecureStorage.Current.DeleteKey("datosOtrosCargos");
            var createproform = new CreateProformaPage();
            await Application.Current.MainPage.Navigation.PushAsync(createproform);
        }
        /// <summary>
        /// Returns the page of up to five items that starts at offset index; index 0 means the
        /// first page, and Registros becomes the full count.
        /// </summary>
        public ObservableCollection<Proforma> GetPaginProformaInvonces(int index)
        {
            List<Proforma> tempList = new List<Proforma>();
            ProformaTemporal = new ObservableCollection<Proforma>(tempList);
            int a = 0;
            // A stored "Documents" list, when present, replaces the in-memory list before paging.
            if (!string.IsNullOrEmpty(SecureStorage.CrossSecureStorage.Current.GetValue("Documents")))
            {
                Proformas = new ObservableCollection<Proforma>(JsonConvert.DeserializeObject<List<Proforma>>(SecureStorage.CrossSecureStorage.Current.GetValue("Documents")));
            }
            // An empty list returns the empty page straight away, before the do-while below, which
            // would otherwise read item 0.
            if (Proformas.Count == 0) { Registros = Proformas.Count; return ProformaTemporal; }
            // With 12 items, index 0 gives items 0 to 4; index 10 sets a to 10 and the end to 15,
            // which is capped to 12, so it gives items 10 and 11.
            if (index == 0)
            {
                if (5 > Proformas.Count)
                {
                    index = Proformas.Count;
                }
                else
                {
                    index = 5;
                }
            }
            else
            {
                a = index;
                index = index + 5;
                if (index > Proformas.Count)
                {
                    index = Proformas.Count;
                }
            }
            // A do-while runs its body at least once, so a is read before the end check; the empty
            // case is handled above.
            do
            {
                tempList.Add(Proformas[a]);
                a++;
            } while (a < index);
            ProformaTemporal = new ObservableCollection<Proforma>(tempList);
            Registros = Proformas.Count;
            return ProformaTemporal;

        }
        /// <summary>
        /// Filters the cached list by customer name or id, then returns the page at offset index of
        /// the matches, using the same five-item paging as GetPaginProformaInvonces.
        /// </summary>
        public ObservableCollection<Proforma> SearchtoList(string word, int index)
        {
            List<Proforma> temporalList1 = new List<Proforma>();
            List<Proforma> temporalList2 = new List<Proforma>();
            // Reads the "Invoices" cache written by GetProformaPaging; "Documents", when present,
            // takes its place.
            Proformas = new ObservableCollection<Proforma>(JsonConvert.DeserializeObject<List<Proforma>>(SecureStorage.CrossSecureStorage.Current.GetValue("Invoices")));

            if (!string.IsNullOrEmpty(SecureStorage.CrossSecureStorage.Current.GetValue("Documents")))
            {
                Proformas = new ObservableCollection<Proforma>(JsonConvert.DeserializeObject<List<Proforma>>(SecureStorage.CrossSecureStorage.Current.GetValue("Documents")));
            }
            Proformas.All(a =>
            {
                // Names are lowercased but the word is not, so only lowercase search text can
                // match a name; the id match is a plain substring test on its digits, so "12"
                // matches ids 12 and 312.
                if ((a.clienteNombre.ToLower().Contains(word)||(a.cliente_id.ToString().Contains(word))))
                {
                    temporalList1.Add(a);
                }
                return true;
            });
            // No matches gives an empty page and a Registros of zero, before the paging arithmetic
            // runs.
            if (temporalList1.Count == 0) { Registros = temporalList1.Count; return ProformaTemporal = new ObservableCollection<Proforma>(temporalList1); }
            int a2 = 0;

            // Offsets work as in GetPaginProformaInvonces, but against the match count: 7 matches
            // with index 5 gives matches 5 and 6.
            if (index == 0)
            {
                if (5 > temporalList1.Count)
                {
                    index = temporalList1.Count;
                }
                else
                {
                    index = 5;
                }
            }
            else
            {
                a2 = index;
                index = index + 5;

                if (index > temporalList1.Count)
                {
                    index = temporalList1.Count;
                }
            }
            if (temporalList1.Count == 0)
            {
                a2 = 0;
            }

            // The end of the slice is the capped index worked out above; Registros then takes the
            // match count, not the full list size.
            do
            {
                temporalList2.Add(temporalList1[a2]);
                a2++;
            } while (a2 < index);

            ProformaTemporal = new ObservableCollection<Proforma>(temporalList2);
            Registros = temporalList1.Count;
            return ProformaTemporal;

        }
        #region PROPIEDADESINTERFAZ
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name; each property setter passes its own name as
        /// a literal string.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
    /// <summary>
    /// Loads providers for the provider picker and returns the chosen one to the previous page
    /// through storage.
    /// </summary>
    public class ProviderVM : INotifyPropertyChanged
    {
        #region VARIABLES RELACIONADAS A LAS PROPERTIES
        private decimal records = 0;
        /// <summary>
        /// Public fields behind ProveedorSelect and ProveedorName; writing them directly raises no
        /// PropertyChanged.
        /// </summary>
        public Proveedor proveedorSelect;
        public string proveedorName;
        private ObservableCollection<Proveedor> listProviders;
        #endregion
        #region PROPIEDADES
        public Proveedor ProveedorSelect
        {
            get { return proveedorSelect; }
            set
            {
                proveedorSelect = value;
                OnPropertyChanged("ProveedorSelect");
            }

        }
        public string ProveedorName
        {
            get { return proveedorName; }
            set
            {
                proveedorName = value;
                OnPropertyChanged("ProveedorName");
            }

        }
        public ObservableCollection<Proveedor> ListProviders
        {
            get { return listProviders; }
            set
            {
                listProviders = value;
                OnPropertyChanged("ListProviders");
            }

        }
        public decimal Records
        {
            get { return records; }
            set
            {
                records = value;
                OnPropertyChanged("Records");
            }
        }
        #endregion
        #region CONSTRUCTOR
        /// <summary>
        /// Clears "ProviderSelected" so a provider picked in an earlier session is not read back as
        /// a new choice.
        /// </summary>
        public ProviderVM()
        {
            listProviders = new ObservableCollection<Proveedor>();
            SecureStorage.CrossSecureStorage.Current.DeleteKey("ProviderSelected");
        }
        #endregion
        #region METODOS
        /// <summary>
        /// Fetches the page of providers that matches busqueda, replacing ListProviders and
        /// Records; any exception gives an empty list instead of an error.
        /// </summary>
        public async Task<ObservableCollection<Proveedor>> GetProveedoresPaging(string busqueda, int cantidad = 5, int indice = 0)
        {
            try
            {
                ConfiguracionInventarios prov = new ConfiguracionInventarios();
                long cia_id;
                // A stored "CiaAfectaSelected" company takes priority over the signed-in company
                // from "ciaFCL".
                if (!string.IsNullOrEmpty(SecureStorage.CrossSecureStorage.Current.GetValue("CiaAfectaSelected")))
                {
                    var ciaAfecta = SecureStorage.CrossSecureStorage.Current.GetValue("CiaAfectaSelected");
                    var cia = JsonConvert.DeserializeObject<Company>(ciaAfecta);
                    cia_id = cia.Cia_id;
                }
                else
                {
                    cia_id = long.Parse(SecureStorage.CrossSecureStorage.Current.GetValue("ciaFCL"));
                }
                prov.Cia_id = cia_id;
                prov.Token = Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("tokenFCL");

                // cantidad and indice pass through as the page size and offset; the last argument
                // is a fixed 1.
                var res = await prov.GetProvidersPaging(busqueda, cantidad, indice, 1);
                ListProviders = new ObservableCollection<Proveedor>(res.Obj);
                Records = res.Total;
                return ListProviders;
            }
            catch (Exception ex)
            {
                // Assigns the empty list too, so the bound list clears on failure rather than
                // keeping old results.
                return ListProviders = new ObservableCollection<Proveedor>();
            }
        }

        //FUncion para guardar los datos en el viewmodel
        public async void SaveProvider(Proveedor prov)
        {
            // Stores the provider as JSON for the caller to read back, then pops the picker page;
            // exceptions from either step are swallowed.
            try
            {
                SecureStorage.CrossSecureStorage.Current.SetValue("ProviderSelected", JsonConvert.SerializeObject(prov));
                await Application.Current.MainPage.Navigation.PopAsync();
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
        #region PROPIEDADESINTERFAZ
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
