/*
 * Backs the ticket list screen. GetListTickets fetches tickets for the company id and token held
 * in secure storage, caches them as JSON under "Tickets", and publishes them through Tickets and
 * Records. GetPaginListTickets and SearchtoList never call the service; they rebuild the list from
 * cached JSON, where a non-empty "Documents" entry takes precedence over "Tickets". Both return
 * windows of at most five items in TicketsTemporal. The constructor deletes "Documents", so a new
 * instance starts from the "Tickets" cache, and the notifying setters let bound views refresh when
 * a collection is replaced.
 */
using Acr.UserDialogs;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    public class TiquetesVM : System.ComponentModel.INotifyPropertyChanged
    {
        #region Propiedades

        /// <summary>
        /// Full list that paging reads from; ticketsTemporal holds only the current window of up to
        /// five items.
        /// </summary>
        private ObservableCollection<Tiquete> tickets;
        private ObservableCollection<Tiquete> ticketsTemporal;
        private bool isEnabled;
        public string Cia_id { get; set; }
        public DateTime dateStart { get; set; }
        public DateTime dateEnd { get; set; }
        public string search { get; set; }
        /// <summary>
        /// Status filter passed to the service, but GetListTickets resets it to 0 before every
        /// fetch, so a value set from outside is not used there.
        /// </summary>
        public int estado { get; set; }

        public ObservableCollection<Tiquete> Tickets
        {
            get { return tickets; }
            set
            {
                tickets = value;
                OnPropertyChanged("Tickets");
            }
        }

        public ObservableCollection<Tiquete> TicketsTemporal
        {
            get { return ticketsTemporal; }
            set
            {
                ticketsTemporal = value;
                OnPropertyChanged("TicketsTemporal");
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
        /// Count shown to the view. After a fetch it is the service's Total; after paging or search
        /// it is the size of the full or filtered list, never the size of the current window.
        /// </summary>
        decimal records = 0;
        public decimal Records
        {
            get { return records; }
            set
            {
                records = value;
                OnPropertyChanged("Records");
            }
        }

        public Command addTicketCommand { get; set; }

        #endregion Propiedades

        public TiquetesVM()
        {
            dateStart = DateTime.Now;
            dateEnd = DateTime.Now;
            // Read once here; GetListTickets reads the same key again instead of using this
            // property.
            Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL");
            search = "";
            // Clearing "Documents" makes paging and search fall back to the "Tickets" cache until
            // that key is stored again.
            CrossSecureStorage.Current.DeleteKey("Documents");

            addTicketCommand = new Command(GotoCreateTicket);
        }

        /// <summary>
        /// Lleva a la página de agregar tickets
        /// </summary>
        private async void GotoCreateTicket()
        {
            CrearTiquetePage createticketPage = new CrearTiquetePage();
            await Application.Current.MainPage.Navigation.PushAsync(createticketPage);
        }

        /// <summary>
        /// Obtiene una lista de tiquetes
        /// </summary>
        /// <returns>lista de tickets</returns>
        public async System.Threading.Tasks.Task<ObservableCollection<Tiquete>> GetListTickets()
        {
            try
            {
                estado = 0;
                Tiquete tiquetesSL = new Tiquete();
                // Int64.Parse throws when the stored company id is missing or not numeric; the
                // catch below then yields an empty list.
                tiquetesSL.Cia_id = Int64.Parse(CrossSecureStorage.Current.GetValue("ciaFCL"));
                tiquetesSL.Token = CrossSecureStorage.Current.GetValue("tokenFCL");
                Reply<List<Tiquete>> res = await tiquetesSL.GetListTickets(dateStart, dateEnd, estado, search);
                // The raw result is cached so that paging and search, which work only from
                // storage, can rebuild the list later.
                string listTickets = JsonConvert.SerializeObject(res.Obj);
                CrossSecureStorage.Current.SetValue("Tickets", listTickets);
                Tickets = new ObservableCollection<Tiquete>(res.Obj);
                Records = res.Total;
                return Tickets;
            }
            catch (Exception)
            {
                // On failure the "Tickets" cache and Records keep their previous values while
                // Tickets becomes empty. A later GetPaginListTickets on this instance without
                // "Documents" then sees an empty non-null list and returns an empty page.
                return Tickets = new ObservableCollection<Tiquete>();
            }
        }

        /// <summary>
        /// navega a la página detalle documento para descargar el tiquete electrónico
        /// </summary>
        /// <returns>void</returns>
        public async void GotoDetailDocument(Action reversed)
        {
            DetailDocumentPage detailPage = new DetailDocumentPage("Tiquete", reversed);
            // Shown as a popup over the current page rather than pushed onto the navigation stack.
            await Application.Current.MainPage.Navigation.PushPopupAsync(detailPage);
        }

        /// <summary>
        /// Ejecuta el estado pendiente
        /// </summary>
        /// <param name="tick"></param>
        /// <returns>bool</returns>
        public async System.Threading.Tasks.Task<bool> RunPending(Tiquete tick)
        {
            try
            {
                // Only these three states ask for confirmation. Declining returns false without
                // calling the service; any other state runs straight away.
                if (tick.NombreEstado == "Firmando" || tick.NombreEstado == "Hacienda" || tick.NombreEstado == "Enviando")
                {
                    var action = await Application.Current.MainPage.DisplayAlert("Estado del Documento:", tick.NombreEstado, "Ejecutar Pendiente", "No");
                    if (!action)
                        return false;
                }

                // The loading indicator is disposed when the block is left, including through the
                // early returns and through an exception.
                using (var dialog = UserDialogs.Instance.Loading(Languages.Ejecuting))
                {
                    Tiquete tiquetesSL = new Tiquete();
                    tiquetesSL.Token = CrossSecureStorage.Current.GetValue("tokenFCL");
                    Reply<Boolean> res = await tiquetesSL.RunPending(tick);
                    // Only Ok decides the result; the Boolean payload of the reply is not read.
                    if (!res.Ok)
                        return false;
                    else
                        return true;
                }
            }
            catch (Exception)
            {
                // Failures of the alert or the service also come back as false, so callers cannot
                // tell them apart from a declined confirmation.
                return false;
            }
        }

        /// <summary>
        /// paginacion lista de tiquetes
        /// </summary>
        /// <returns>Observable Collection</returns>
        public ObservableCollection<Tiquete> GetPaginListTickets(int index)
        {
            List<Tiquete> temporalList = new List<Tiquete>();
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("Documents")))
                Tickets = new ObservableCollection<Tiquete>(JsonConvert.DeserializeObject<List<Tiquete>>(CrossSecureStorage.Current.GetValue("Documents")));
            // The page's instance loads nothing itself: it pages the list the paging behavior cached.
            if (Tickets == null)
                Tickets = new ObservableCollection<Tiquete>(JsonConvert.DeserializeObject<List<Tiquete>>(CrossSecureStorage.Current.GetValue("Tickets") ?? "[]"));

            // With nothing to show, Records becomes 0 and an empty page is returned.
            if (Tickets.Count == 0)
            {
                Records = Tickets.Count;
                return TicketsTemporal = new ObservableCollection<Tiquete>();
            }

            // An index of 0 means the first page, up to five items from the start. Any other index
            // is the start offset of a window ending five items later, clamped to the list size.
            // With 12 tickets, index 10 gives items 10 and 11, while index 15 gives an empty page
            // because the loop starts past the end.
            int i = 0;
            if (index == 0)
            {
                if (5 > Tickets.Count)
                {
                    index = Tickets.Count;
                }
                else
                {
                    index = 5;
                }
            }
            else
            {
                i = index;
                index += 5;

                if (index > Tickets.Count)
                {
                    index = Tickets.Count;
                }
            }
            for (int h = i; h < index; h++)
            {
                temporalList.Add(Tickets[h]);
            }

            TicketsTemporal = new ObservableCollection<Tiquete>(temporalList);
            Records = Tickets.Count;
            return TicketsTemporal;
        }

        /// <summary>
        /// Search of list
        /// </summary>
        /// <returns>Observable Collection</returns>
        public ObservableCollection<Tiquete> SearchtoList(string word, int index)
        {
            List<Tiquete> temporalList1 = new List<Tiquete>();
            List<Tiquete> temporalList = new List<Tiquete>();
            // Unlike GetPaginListTickets, search always rebuilds Tickets from storage and discards
            // any in-memory list; "Documents" still overrides "Tickets" when present.
            Tickets = new ObservableCollection<Tiquete>(JsonConvert.DeserializeObject<List<Tiquete>>(CrossSecureStorage.Current.GetValue("Tickets")));
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("Documents")))
                Tickets = new ObservableCollection<Tiquete>(JsonConvert.DeserializeObject<List<Tiquete>>(CrossSecureStorage.Current.GetValue("Documents")));

            // All serves as a loop: the lambda always returns true, so every ticket is visited.
            // The client name is lowercased before the test, while the word and the identification
            // are compared as given.
            Tickets.All(a =>
            {
                if (a.ClienteNombre.ToLower().Contains(word) || a.ClienteIdentificacion.Contains(word))
                {
                    temporalList1.Add(a);
                }
                return true;
            });

            // With no matches, Records becomes 0 and an empty window is returned.
            if (temporalList1.Count == 0)
            {
                Records = temporalList1.Count;
                return TicketsTemporal = new ObservableCollection<Tiquete>(temporalList1);
            }

            // Same window rules as GetPaginListTickets, applied to the matches; with 7 matches,
            // index 5 yields matches 5 and 6.
            int i = 0;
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
                i = index;
                index += 5;

                if (index > temporalList1.Count)
                {
                    index = temporalList1.Count;
                }
            }
            if (temporalList1.Count == 0)
            {
                i = 0;
            }
            for (int h = i; h < index; h++)
            {
                temporalList.Add(temporalList1[h]);
            }

            TicketsTemporal = new ObservableCollection<Tiquete>(temporalList);
            // Records reports the number of matches, not the size of the full list.
            Records = temporalList1.Count;
            return TicketsTemporal;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised by the four backing-field setters with the property name as a string, so renaming
        /// a property means updating its string too; the auto-properties do not notify.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
    }
}
