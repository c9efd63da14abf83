/*
 * Backs the debit-note list screen and follows the same flow as the credit-note view model. It
 * fetches documents of type "ND" for a date range, optionally narrowed by a document number, and
 * saves them as JSON in secure storage under "Documents". GetPaginDocument and SearchtoList
 * rebuild DebitNote from that storage on every call, preferring a non-empty "DocumentsNote" entry,
 * which the constructor deletes. Unlike the credit-note screen, the dates and the document number
 * raise PropertyChanged when set through their PascalCase properties, and each fetch resets estado
 * and fills in a default document number.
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
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Acr.UserDialogs;

namespace FenreTra.Portable.ViewModel
{
    public class DebitNoteVM : INotifyPropertyChanged
    {
        public string Cia_id { get; set; }

        /// <summary>
        /// type is the document type sent to GetDocuments; the constructor sets it to "ND".
        /// </summary>
        public string type { get; set; }

        public int estado { get; set; }

        /// <summary>
        /// The lowercase auto-property is the storage behind DocumentNumber; writing it directly
        /// skips the change notification, and the same holds for dateStart and dateEnd.
        /// </summary>
        public string documentNumber { get; set; }
        public string DocumentNumber
        {
            get => documentNumber;
            set
            {
                documentNumber = value;
                OnPropertyChanged("DocumentNumber");
            }
        }
        public DateTime dateEnd { get; set; }
        public DateTime DateEnd
        {
            get => dateEnd;
            set
            {
                dateEnd = value;
                OnPropertyChanged("DateEnd");
            }
        }
        public DateTime dateStart { get; set; }
        public DateTime DateStart
        {
            get => dateStart;
            set
            {
                dateStart = value;
                OnPropertyChanged("DateStart");
            }
        }

        /// <summary>
        /// DebitNote is the full list read from storage or the service, and DebitNoteTemporal is
        /// the page taken from it.
        /// </summary>
        ObservableCollection<Document> debitNote;
        public ObservableCollection<Document> DebitNote
        {
            get => debitNote;
            set
            {
                debitNote = value;

                OnPropertyChanged("DebitNote");
            }
        }
        ObservableCollection<Document> debitNoteTemporal;
        public ObservableCollection<Document> DebitNoteTemporal
        {
            get => debitNoteTemporal;
            set
            {
                debitNoteTemporal = value;

                OnPropertyChanged("DebitNoteTemporal");
            }
        }
        /// <summary>
        /// Records is the number of documents in the full list or search result, not the page size.
        /// </summary>
        private decimal records = 0;
        public decimal Records
        {
            get => records;
            set
            {
                records = value;
                OnPropertyChanged("Records");
            }
        }
        public Command addDebitNoteCommand { get; set; }
        public DebitNoteVM()
        {
            // The constructor writes the backing fields directly, so these start values raise no
            // notification.
            this.dateStart = DateTime.Now;
            this.dateEnd = DateTime.Now;
            this.Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL");

            this.type = "ND";
            // Deleting "DocumentsNote" lets paging and search fall back to the list this screen
            // fetches.
            CrossSecureStorage.Current.DeleteKey("DocumentsNote");
            addDebitNoteCommand = new Command(GotoCreateDebitNote);
        }
        async void GotoCreateDebitNote()
        {
            // Opens the create page shared with credit notes, passing the debit-note title and
            // type "ND".
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new CreateCreditNote(Languages.DebitNote, "ND"));

        }
        public async void GotoDetailDocument(Action reversed)
        {
            var detailDocumentPage = new DetailDocumentPage("Nota Debito", reversed);

            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushPopupAsync(detailDocumentPage);
        }
        /// <summary>
        /// Queries the service for the date range, type and document number, then saves the result
        /// under "Documents", in DebitNote and in Records. A missing "ciaFCL" value, a non-numeric
        /// document number or a service error all end in the catch.
        /// </summary>
        public async Task<ObservableCollection<Document>> GetDocumentPaging(string busqueda = "", int cantidad = 5, int indice = 0)
        {
            try
            {
                // estado is forced to 0 on every fetch, so earlier assignments to it don't carry
                // into the query.
                estado = 0;
                // An empty document number becomes "0" before parsing; the setter notifies, so a
                // bound field then shows 0.
                if (string.IsNullOrEmpty(DocumentNumber))
                {
                    DocumentNumber = "0";
                }
                Document documentSL = new Document();
                documentSL.Cia_id = Int64.Parse(CrossSecureStorage.Current.GetValue("ciaFCL"));
                documentSL.Token = CrossSecureStorage.Current.GetValue("tokenFCL");
                // DocumentNumber must parse as a whole number: "123" is sent as 123, while "12a"
                // throws a FormatException.
                var res = await documentSL.GetDocuments(DateStart, DateEnd, type, estado, Int64.Parse(DocumentNumber));

                // The paging and search methods read this stored copy rather than the collection
                // kept in memory.
                var listDocuments = JsonConvert.SerializeObject(res.Obj);
                CrossSecureStorage.Current.SetValue("Documents", listDocuments);
                DebitNote = new ObservableCollection<Document>(res.Obj);
                Records = res.Total;
                return DebitNote;
            }
            catch (Exception)
            {
               // On failure DebitNote becomes an empty collection and is returned; Records keeps
               // its previous value.
               return DebitNote = new ObservableCollection<Document>();
            }

        }
        /// <summary>
        /// Returns a five-item page starting at offset index. With 7 documents, index 0 gives items
        /// 0–4, 5 gives 5–6, and 10 gives an empty page, of the list stored by GetDocumentPaging
        /// ("Documents") or by the advanced search ("DocumentsNote").
        /// </summary>
        public ObservableCollection<Document> GetPaginDocument(int index)
        {
            List<Document> temporalList = new List<Document>();
            // The last fetched list ("Documents"), so the page's own instance has one too.
            DebitNote = new ObservableCollection<Document>(JsonConvert.DeserializeObject<List<Document>>(CrossSecureStorage.Current.GetValue("Documents") ?? "[]"));
            // A non-empty "DocumentsNote" entry replaces the list just read from "Documents".
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("DocumentsNote")))
            {
                DebitNote = new ObservableCollection<Document>(JsonConvert.DeserializeObject<List<Document>>(CrossSecureStorage.Current.GetValue("DocumentsNote")));
            }
            // With no stored documents Records becomes 0 and DebitNote itself, now empty, is
            // returned, while DebitNoteTemporal keeps its previous page.
            if (DebitNote.Count == 0)
            {
                Records = DebitNote.Count;

                return DebitNote;
            }
            else
            {
                int startIndex = 0;
                // For offset 0 the end is the smaller of 5 and the count; any other offset starts
                // there and ends at offset plus 5 clipped to the count, so offset 10 over 7
                // documents runs no iterations.
                if (index == 0)
                {
                    if (5 > DebitNote.Count)
                    {
                        index = DebitNote.Count;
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
                    if (index > DebitNote.Count)
                    {
                        index = DebitNote.Count;
                    }
                }

                for (int i = startIndex; i < index; i++)
                {
                    temporalList.Add(DebitNote[i]);

                }

                DebitNoteTemporal = new ObservableCollection<Document>(temporalList);
                // Records is the full list's count, so 7 documents report 7 even on the two-item
                // second page.
                Records = DebitNote.Count;
                return DebitNoteTemporal;
            }

        }

        /// <summary>
        /// Filters the stored list by customer name or identification, then pages the matches five
        /// at a time.
        /// </summary>
        public ObservableCollection<Document> SearchtoList(string word, int index)
        {
            List<Document> temporalList = new List<Document>();
            List<Document> temporalList1 = new List<Document>();
            // The search always starts from storage, so it reflects the last saved fetch or
            // advanced search.
            DebitNote = new ObservableCollection<Document>(JsonConvert.DeserializeObject<List<Document>>(CrossSecureStorage.Current.GetValue("Documents")));
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("DocumentsNote")))
            {
                DebitNote = new ObservableCollection<Document>(JsonConvert.DeserializeObject<List<Document>>(CrossSecureStorage.Current.GetValue("DocumentsNote")));
            }
            // The lambda returns true so All visits every document. The name is lowercased before
            // comparison but word is not, while the identification is matched as stored.
            DebitNote.All(a =>
            {
                if (a.ClienteNombre.ToLower().Contains(word) || a.ClienteIdentificacion.Contains(word))
                {
                    temporalList.Add(a);
                }
                return true;

            });
            // With no matches Records becomes 0 and an empty page replaces DebitNoteTemporal.
            if (temporalList.Count == 0)
            {
                Records = temporalList.Count;
                return DebitNoteTemporal = new ObservableCollection<Document>(temporalList);
            }
            else
            {
                // With 6 matches, offset 0 gives matches 0–4 and offset 5 gives match 5, and
                // Records stays 6 either way.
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
                DebitNoteTemporal = new ObservableCollection<Document>(temporalList1);
                Records = temporalList.Count;
                return DebitNoteTemporal;
            }

        }
        /// <summary>
        /// Runs a document's pending processing on the service and returns whether it succeeded.
        /// </summary>
        public async Task<Boolean> RunPending(Document ducument)
        {
            try
            {
                // Documents in these three states need the user's confirmation; declining returns
                // false before any service call.
                if (ducument.NombreEstado == "Firmando" || ducument.NombreEstado == "Hacienda" || ducument.NombreEstado == "Enviando")
                {
                    bool action = await App.Current.MainPage.DisplayAlert("Estado del Documento:", ducument.NombreEstado, "Ejecutar Pendiente", "No");
                    if (!action)
                    {
                        return false;
                    }
                }
                // Disposing the loading dialog at the end of the using block closes it on both
                // returns and when an exception leaves the block.
                using (UserDialogs.Instance.Loading(Languages.Ejecuting))
                {
                    Document documentsSL = new Document();
                    documentsSL.Token = CrossSecureStorage.Current.GetValue("tokenFCL");
                    var res = await documentsSL.RunPending(ducument);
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
        /// The string literals passed here must match the property names, or bound controls won't
        /// refresh.
        /// </summary>
        void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
