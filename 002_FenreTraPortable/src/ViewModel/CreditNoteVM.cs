/*
 * Backs the credit-note list screen by fetching documents of type "NC" for a date range from the
 * service and saving them as JSON in secure storage under "Documents". Paging and searching then
 * read that stored list again, not the in-memory collection, so GetDocumentPaging has to run
 * before GetPaginDocument or SearchtoList return anything. A non-empty "DocumentsNote" entry takes
 * precedence over "Documents" in both readers, and the constructor deletes it so a new screen
 * starts from its own fetch. CreditNoteTemporal holds the current page, CreditNote the whole list
 * it came from, and Registros the total behind that page.
 */
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Acr.UserDialogs;

namespace FenreTra.Portable.ViewModel
{
    class CreditNoteVM : INotifyPropertyChanged
    {
        private bool isBusy = false;
        /// <summary>
        /// Setting IsBusy also sets IsEnabled to its inverse, so controls bound to IsEnabled are
        /// disabled while IsBusy is true and re-enabled when it goes back to false.
        /// </summary>
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                isBusy = value;
                IsEnabled = !isBusy;
                OnPropertyChanged("IsBusy");
            }
        }
        private bool isEnabled = true;
        public bool IsEnabled
        {
            get => isEnabled;
            set { isEnabled = value; OnPropertyChanged("IsEnabled"); }
        }
        /// <summary>
        /// FechaInicio and FechaFin are the date range sent to GetDocuments; both start at the
        /// current time and, as plain auto-properties, raise no PropertyChanged when set.
        /// </summary>
        public DateTime FechaInicio { get; set; }
        public DateTime FechaFin { get; set; }
        /// <summary>
        /// tipo, estado and Busqueda are the remaining GetDocuments filters; the constructor sets
        /// them to "NC", 0 and 0.
        /// </summary>
        public string tipo { get; set; }
        public int estado { get; set; }
        public long Busqueda { get; set; }
        public string Cia_id { get; set; }
        private ObservableCollection<Document> creditNote;
        public ObservableCollection<Document> CreditNote
        {
            get => creditNote;
            set
            {
                creditNote = value;
                OnPropertyChanged("CreditNote");
            }
        }
        private ObservableCollection<Document> creditNoteTemporal;
        public ObservableCollection<Document> CreditNoteTemporal
        {
            get => creditNoteTemporal;
            set
            {
                creditNoteTemporal = value;
                OnPropertyChanged("CreditNoteTemporal");
            }
        }
        /// <summary>
        /// Registros holds the number of documents in the full list or search result, not the size
        /// of the current page, so a pager can work out how many pages exist.
        /// </summary>
        private decimal registros = 0;
        public decimal Registros
        {
            get => registros;
            set
            {
                registros = value;
                OnPropertyChanged("Registros");
            }
        }

        public Command createCreditNote { get; set; }

        public CreditNoteVM()
        {
            this.FechaInicio = DateTime.Now;
            this.FechaFin = DateTime.Now;

            this.tipo = "NC";
            // Removing "DocumentsNote" makes the paging and search methods fall back to the
            // "Documents" list fetched by this screen.
            CrossSecureStorage.Current.DeleteKey("DocumentsNote");
            this.estado = 0;
            this.Busqueda = 0;
            // Cia_id keeps the stored string as is; GetDocumentPaging reads and parses the same
            // key again on each call.
            this.Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL");
            createCreditNote = new Command(findDocumentAsync);
           
        }

      
        public async void GotoDetailDocument(Action reversed)
        {
            var detailDocumentPage = new DetailDocumentPage("Nota Credito", reversed);

            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushPopupAsync(detailDocumentPage);
        }
       
        private async void findDocumentAsync()
        {
            // Opens the shared create page in credit-note mode; the debit-note screen opens the
            // same page with "ND".
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new CreateCreditNote(Languages.CreditNote,"NC"));
        }
        /// <summary>
        /// Queries the service with the date range and filter properties, then stores the result in
        /// three places: the "Documents" entry, CreditNote and Registros. A missing or non-numeric
        /// "ciaFCL" value makes Int64.Parse throw, which ends in the catch like a service failure.
        /// </summary>
        public async Task<ObservableCollection<Document>> GetDocumentPaging(string busqueda = "", int cantidad = 5, int indice = 0)
        {
            try
            {
                Document documentSL = new Document();
                documentSL.Cia_id = Int64.Parse(CrossSecureStorage.Current.GetValue("ciaFCL"));
                documentSL.Token = CrossSecureStorage.Current.GetValue("tokenFCL");
                var res = await documentSL.GetDocuments(FechaInicio, FechaFin,tipo,estado,Busqueda);
                 
                // The paging and search methods read this stored copy, so without this step they
                // would keep showing whatever list was saved before.
                var listDocuments = JsonConvert.SerializeObject(res.Obj);
                CrossSecureStorage.Current.SetValue("Documents",listDocuments);
                CreditNote = new ObservableCollection<Document>(res.Obj);
                // Registros takes the service's total rather than the count of returned items.
                Registros = res.Total;
                return CreditNote;
            }
            catch (Exception)
            {
                // On any failure CreditNote becomes an empty collection and is returned; Registros
                // keeps its previous value.
                return CreditNote = new ObservableCollection<Document>();
            }

        }
        /// <summary>
        /// Returns a five-item page starting at offset index. With 12 documents, index 0 gives
        /// items 0–4, 5 gives 5–9, 10 gives 10–11, and 15 gives an empty page, of the list stored
        /// by GetDocumentPaging ("Documents") or by the advanced search ("DocumentsNote").
        /// </summary>
        public ObservableCollection<Document> GetPaginDocument(int index)
        {
            List<Document> temporalList = new List<Document>();
            // Resetting the page first means the empty-list branch below returns an empty page
            // instead of the previous one.
            CreditNoteTemporal = new ObservableCollection<Document>(temporalList);
            int startIndex = 0;
            // The last fetched list ("Documents"), so the page's own instance has one too.
            CreditNote = new ObservableCollection<Document>(JsonConvert.DeserializeObject<List<Document>>(CrossSecureStorage.Current.GetValue("Documents") ?? "[]"));
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("DocumentsNote")))
            {
                CreditNote = new ObservableCollection<Document>(JsonConvert.DeserializeObject<List<Document>>(CrossSecureStorage.Current.GetValue("DocumentsNote")));
            }
            // With no stored documents Registros becomes 0 and the empty page is returned.
            if (CreditNote.Count == 0)
            {
                Registros = CreditNote.Count;

                return creditNoteTemporal;
            }
            else
            {
                // For offset 0 the end is the smaller of 5 and the count, so 3 documents give
                // items 0–2.
                if (index == 0)
                {
                    if (5 > CreditNote.Count)
                    {
                        index = CreditNote.Count;
                    }
                    else
                    {
                        index = 5;
                    }
                }
                else
                {
                    // Any other offset starts there and ends at offset plus 5, clipped to the
                    // count; an offset at or past the count leaves the loop empty.
                    startIndex = index;
                    index = index + 5;
                    if (index > CreditNote.Count)
                    {
                        index = CreditNote.Count;
                    }
                }

                for (int i = startIndex; i < index; i++)
                {
                    temporalList.Add(CreditNote[i]);

                }

                CreditNoteTemporal = new ObservableCollection<Document>(temporalList);
                // Registros is the whole list's count, so 12 documents still report 12 when the
                // page shows two.
                Registros = CreditNote.Count;
                return CreditNoteTemporal;
            }

        }

        /// <summary>
        /// Filters the stored list by customer and pages the matches five at a time, with the same
        /// offset rules as GetPaginDocument.
        /// </summary>
        public ObservableCollection<Document> SearchtoList(string word, int index)
        {
            List<Document> temporalList = new List<Document>();
            List<Document> temporalList1 = new List<Document>();
            // The search runs over the stored list, not over CreditNote as it stood before the
            // call.
            CreditNote = new ObservableCollection<Document>(JsonConvert.DeserializeObject<List<Document>>(CrossSecureStorage.Current.GetValue("Documents")));
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("DocumentsNote")))
            {
                CreditNote = new ObservableCollection<Document>(JsonConvert.DeserializeObject<List<Document>>(CrossSecureStorage.Current.GetValue("DocumentsNote")));
            }
            // All serves as a loop here: the lambda returns true so every document is visited. The
            // name is lowercased but word is not, so only a lowercase word can match a name, while
            // the identification is compared as it is.
            CreditNote.All(a =>
            {
                if (a.ClienteNombre.ToLower().Contains(word) || a.ClienteIdentificacion.Contains(word))
                {
                    temporalList.Add(a);
                }
                return true;

            });
            // With no matches Registros becomes 0 and an empty page replaces CreditNoteTemporal.
            if (temporalList.Count == 0)
            {
                Registros = temporalList.Count;
                return CreditNoteTemporal = new ObservableCollection<Document>(temporalList);
            }
            else
            {
                // With 8 matches, offset 0 gives matches 0–4, offset 5 gives 5–7, and Registros is
                // 8 either way.
                int startIndex = 0;
                if (index == 0)
                {
                    if (5 > temporalList.Count)
                    {
                        index = temporalList.Count;
                    }
                    else
                    {
                        index = 5;
                    }
                }
                else
                {
                    startIndex = index;
                    index = index + 5;
                    if (index > temporalList.Count)
                    {
                        index = temporalList.Count;
                    }
                }
                if (temporalList.Count == 0)
                {
                    startIndex = 0;
                }
                for (int i = startIndex; i < index; i++)
                {
                    temporalList1.Add(temporalList[i]);
                }

                CreditNoteTemporal = new ObservableCollection<Document>(temporalList1);
                Registros = temporalList.Count;
                return CreditNoteTemporal;
            }

        }

        /// <summary>
        /// Asks the service to run a document's pending processing and returns true only when the
        /// service reports success.
        /// </summary>
        public async Task<Boolean> RunPending(Document doc)
        {
            try
            {
                // For these three states the user must confirm first; choosing "No" returns false
                // without calling the service, and any other state goes straight to the call.
                if (doc.NombreEstado == "Firmando" || doc.NombreEstado == "Hacienda" || doc.NombreEstado == "Enviando")
                {
                    bool action = await App.Current.MainPage.DisplayAlert("Estado del Documento:", doc.NombreEstado, "Ejecutar Pendiente", "No");
                    if (!action)
                    {
                        return false;
                    }
                }
                // The loading dialog is disposed when the using block ends, so it closes on every
                // return inside it and when an exception leaves the block.
                using (UserDialogs.Instance.Loading(Languages.Ejecuting))
                {
                    Document documentoSL = new Document();
                    documentoSL.Token = CrossSecureStorage.Current.GetValue("tokenFCL");
                    var res = await documentoSL.RunPending(doc);
                    // A result that is not Ok becomes false; an exception reaches the catch and
                    // also becomes false.
                    if (!res.Ok)
                    {
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The names passed in are string literals that must match the property names for bindings
        /// to refresh.
        /// </summary>
        void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
