/*
 * Drives an advanced-search popup that queries documents, notes, tickets, invoices or proformas by
 * date range, state and number, and saves the JSON results in secure storage. The constructor
 * fixes the search kind from its type argument, which decides both which input fields are visible
 * and which model call GetDocuments makes. The state picker binds to ListTypeState through
 * SelectTypeStateIndex, which also keeps SelectTypeState in step. searchCommand runs GetDocuments,
 * which writes to the "DocumentsNote" or "Documents" key instead of returning anything, then
 * closes the popup.
 */
using Acr.UserDialogs;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    public class AdvancedVM : INotifyPropertyChanged
    {
        private bool isDocumentNote;

        private bool isDocument;

        /// <summary>
        /// Backing field for SelectTypeState; it stays null until an index is set, and GetDocuments
        /// treats null as state 0.
        /// </summary>
        public TipoId selectTypeState;
        public int _selectTypeStateIndex = 0;


        public string Cia_id { get; set; }

        public string type { get; set; }

        public int estado { get; set; }

        public string documentNumber { get; set; }
        public string DocumentNumber
        {
            get { return documentNumber; }
            set
            {
                documentNumber = value;
                OnPropertyChanged(nameof(DocumentNumber));
            }
        }

        public DateTime dateEnd { get; set; }

        public DateTime DateEnd
        {
            get { return dateEnd; }
            set
            {
                dateEnd = value;
                OnPropertyChanged(nameof(DateEnd));
            }
        }

        public DateTime dateStart { get; set; }

        public DateTime DateStart
        {
            get { return dateStart; }
            set
            {
                dateStart = value;
                OnPropertyChanged(nameof(DateStart));
            }
        }

        public DateTime minDate { get; set; }

        public DateTime MinDate
        {
            get { return minDate; }
            set
            {
                minDate = value;
                OnPropertyChanged(nameof(MinDate));
            }
        }


        public bool IsDocumentNote
        {
            get { return isDocumentNote; }
            set
            {
                isDocumentNote = value;
                OnPropertyChanged(nameof(IsDocumentNote));
            }
        }

        public bool IsDocument
        {
            get { return isDocument; }
            set
            {
                isDocument = value;
                OnPropertyChanged(nameof(IsDocument));
            }
        }

        public ObservableCollection<TipoId> ListTypeState { get; set; }

        public TipoId SelectTypeState
        {
            get { return selectTypeState; }
            set
            {
                selectTypeState = value;
                OnPropertyChanged(nameof(SelectTypeState));
            }
        }

        /// <summary>
        /// The index must lie within ListTypeState (0 to 5 with the six states built in
        /// GetTypesEstado), or the list lookup below throws; setting it also raises
        /// SelectTypeState's change through that property's setter.
        /// </summary>
        public int SelectTypeStateIndex
        {
            get { return _selectTypeStateIndex; }
            set
            {
                _selectTypeStateIndex = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectTypeStateIndex)));
                SelectTypeState = ListTypeState[_selectTypeStateIndex];
            }
        }
        public Command searchCommand { get; set; }

        /// <summary>
        /// The constructor writes backing fields directly, so none of these initial values raises
        /// PropertyChanged.
        /// </summary>
        public AdvancedVM(string type)
        {
            this.minDate = Convert.ToDateTime("1900 - 01 - 01");
            this.dateStart = DateTime.Now;
            this.dateEnd = DateTime.Now;
            // Read from the same "ciaFCL" key that GetDocuments reads again for each request; the
            // search itself does not use this property.
            this.Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL", null);
            this.documentNumber = "";
            this.type = type;
            // NC, ND and RC are the note kinds; IsDocument and IsDocumentNote are always set
            // opposite to each other, so exactly one group of fields shows.
            if (type == "NC" || type == "ND" || type == "RC")
            {
                this.isDocument = false;
                this.isDocumentNote = true;
            }
            else
            {
                this.isDocument = true;
                this.isDocumentNote = false;
            }

            this.GetTypesEstado();

            this.searchCommand = new Command(GetDocuments);
        }

        /// <summary>
        /// Async void, so the command cannot await it; the loading dialog stays up until the using
        /// block ends, and the popup is popped only after the search has run.
        /// </summary>
        private async void GetDocuments()
        {
            using (UserDialogs.Instance.Loading(Languages.Searching))
            {
                if (this.SelectTypeState != null)
                {
                    this.estado = Convert.ToInt32(SelectTypeState.id);
                }
                else
                {
                    this.estado = 0;
                }

                if (type == "NC" || type == "ND" || type == "RC")
                {
                    // An empty number becomes "0" before long.Parse, and the property setter is
                    // used so the field shows the 0 too; any other text must parse as a long.
                    if (string.IsNullOrEmpty(this.DocumentNumber))
                    {
                        this.DocumentNumber = "0";
                    }

                    Document documentSL = new Document
                    {
                        Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL", null)),
                        Token = CrossSecureStorage.Current.GetValue("tokenFCL", null)
                    };
                    var res = await documentSL.GetDocuments(this.DateStart, this.DateEnd, this.type, this.estado, long.Parse(this.DocumentNumber));

                    // Note results go to "DocumentsNote" while the other kinds share "Documents",
                    // so a later search of another non-note kind replaces the earlier list.
                    var listDocuments = JsonConvert.SerializeObject(res.Obj);
                    CrossSecureStorage.Current.SetValue("DocumentsNote", listDocuments);
                }
                else
                {
                    // Tiquete, Factura and Proforma are tested one by one; any other type value
                    // makes no request, stores nothing and still closes the popup.
                    if (type == "Tiquete")
                    {
                        Tiquete ticketSL = new Tiquete
                        {
                            Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL", null)),
                            Token = CrossSecureStorage.Current.GetValue("tokenFCL", null)
                        };
                        // Tickets take the document number as the raw string, unlike notes, which
                        // parse it to a long.
                        var res = await ticketSL.GetListTickets(this.DateStart, this.DateEnd, this.estado, this.DocumentNumber);

                        var listDocuments = JsonConvert.SerializeObject(res.Obj);
                        CrossSecureStorage.Current.SetValue("Documents", listDocuments);

                    }
                    if (type == "Factura")
                    {
                        Factura facturasSL = new Factura
                        {
                            Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL", null)),
                            Token = CrossSecureStorage.Current.GetValue("tokenFCL", null)
                        };
                        var res = await facturasSL.GetInvoices(this.DateStart, this.DateEnd, this.estado, this.DocumentNumber, false, "0", "0");

                        var listDocuments = JsonConvert.SerializeObject(res.Obj);
                        CrossSecureStorage.Current.SetValue("Documents", listDocuments);
                    }
                    if (type == "Proforma")
                    {
                        Proforma proformasSL = new Proforma
                        {
                            Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL", null)),
                            Token = CrossSecureStorage.Current.GetValue("tokenFCL", null)
                        };
                        var res = await proformasSL.GetProformasInvoices(this.DateStart, this.DateEnd, this.estado = 0, "0");

                        var listDocuments = JsonConvert.SerializeObject(res.Obj);
                        CrossSecureStorage.Current.SetValue("Documents", listDocuments);
                    }
                }
            }
            await Application.Current.MainPage.Navigation.PopPopupAsync();
        }

        /// <summary>
        /// Fills the state picker; the ids are sent as the numeric estado filter, and id 3 is not
        /// among them.
        /// </summary>
        private void GetTypesEstado()
        {
            this.ListTypeState = new ObservableCollection<TipoId>
            {
                new TipoId
                {
                    id = "0",
                    name = "Todos"
                },
                new TipoId
                {
                    id = "1",
                    name = "Firmando"
                },
                new TipoId
                {
                    id = "2",
                    name = "Enviando"
                },
                new TipoId
                {
                    id = "4",
                    name = "Hacienda"
                },
                new TipoId
                {
                    id = "5",
                    name = "Aceptado"
                },
                new TipoId
                {
                    id = "6",
                    name = "Rechazado"
                },
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
