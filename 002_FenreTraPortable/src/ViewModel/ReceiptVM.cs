using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// View model for the receipt list (type "RC"), as DebitNoteVM is for debit notes: Receipt
    /// holds today's receipts (or the advanced search's, "DocumentsNote"), paged five at a time.
    /// </summary>
    public class ReceiptVM : INotifyPropertyChanged
    {
        ObservableCollection<Document> receipt;
        public ObservableCollection<Document> Receipt
        {
            get => receipt;
            set
            {
                receipt = value;
                OnPropertyChanged("Receipt");
            }
        }

        decimal records;
        public decimal Records
        {
            get => records;
            set
            {
                records = value;
                OnPropertyChanged("Records");
            }
        }

        public DateTime DateStart { get; set; } = DateTime.Now;
        public DateTime DateEnd { get; set; } = DateTime.Now;

        public Command addReceiptCommand { get; set; }

        public ReceiptVM()
        {
            CrossSecureStorage.Current.DeleteKey("DocumentsNote");
            addReceiptCommand = new Command(async () => await Application.Current.MainPage.Navigation.PushAsync(new CreateCreditNote(Languages.Receipt, "RC")));
        }

        public async void GotoDetailRecipt(Document document)
        {
            await Application.Current.MainPage.Navigation.PushPopupAsync(new DetailReceiptPage(document));
        }

        /// <summary>
        /// Fetches the receipts between DateStart and DateEnd and caches them under "Documents" for the search.
        /// </summary>
        public async Task<ObservableCollection<Document>> GetDocumentPaging(string busqueda = "", int cantidad = 5, int indice = 0)
        {
            try
            {
                Document documentSL = new Document { Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL")), Token = CrossSecureStorage.Current.GetValue("tokenFCL") };
                var res = await documentSL.GetDocuments(DateStart, DateEnd, "RC", 0, 0);
                CrossSecureStorage.Current.SetValue("Documents", JsonConvert.SerializeObject(res.Obj));
                Receipt = new ObservableCollection<Document>(res.Obj);
                Records = res.Total;
                return Receipt;
            }
            catch (Exception)
            {
                return Receipt = new ObservableCollection<Document>();
            }
        }

        /// <summary>
        /// The five receipts from offset index, of the advanced search's list or else of the last fetched one.
        /// </summary>
        public ObservableCollection<Document> GetPaginDocument(int index)
        {
            string note = CrossSecureStorage.Current.GetValue("DocumentsNote");
            Receipt = new ObservableCollection<Document>(JsonConvert.DeserializeObject<List<Document>>(string.IsNullOrEmpty(note) ? CrossSecureStorage.Current.GetValue("Documents") ?? "[]" : note));
            Records = Receipt.Count;
            return new ObservableCollection<Document>(Receipt.Skip(index).Take(5));
        }

        /// <summary>
        /// The receipts whose customer name or identification contains word, five from offset index.
        /// </summary>
        public ObservableCollection<Document> SearchtoList(string word, int index)
        {
            GetPaginDocument(0);
            var found = Receipt.Where(r => (r.ClienteNombre ?? "").ToLower().Contains(word) || (r.ClienteIdentificacion ?? "").Contains(word)).ToList();
            Records = found.Count;
            return new ObservableCollection<Document>(found.Skip(index).Take(5));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
