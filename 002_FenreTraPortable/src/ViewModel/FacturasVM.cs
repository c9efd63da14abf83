/*
 * Builds the invoice list screen's view model and an XML container for one customer and invoice
 * pair. FacturaData holds a customer view model and an invoice view model and converts itself to
 * and from an XML string. FacturasVM fetches invoices through Factura.GetInvoices for its date
 * range and search text, stores them in Facturas, and caches them as JSON under the "Invoices"
 * secure-storage key. The search and paging methods rebuild the list from that cache, or from
 * "Documents" when that key is non-empty, and put a block of five into FacturasTemporal. Registros
 * receives the total count. SearchtoList reads the "Invoices" cache, so it expects
 * GetFacturasPaging to have written it first.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.SfPdfViewer.XForms;
using Xamarin.Forms;
using System.Linq;
using Plugin.SecureStorage;
using Xamarin.Essentials;
using Acr.UserDialogs;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.IO;
using Syncfusion.Buttons.XForms;
using Xamarin.Forms.Internals;

#pragma warning disable 0219

namespace FenreTra.Portable.ViewModel
{
    public class FacturaData
    {
        public FacturaData()
        {
            // Initialize Customer and Invoice data
            // objects, or they might be null when
            // deserializing CurrentAppData.

            this.CurrentCustomer = new DocumentAddCustomerVM();
            this.CurrentInvoice = new CrearFacturaVM();
        }

        /// <summary>
        /// Public get and set, so XmlSerializer writes this property and reads it back.
        /// </summary>
        public DocumentAddCustomerVM CurrentCustomer { get; set; }
        public CrearFacturaVM CurrentInvoice { get; set; }


        // Serialize this object for persistence
        public string Serialize()
        {
            // XmlSerializer writes public read-write properties, so the output holds both view
            // models as nested elements.
            XmlSerializer xmlSer = new XmlSerializer(typeof(FacturaData));
            using (StringWriter strWriter = new StringWriter())
            {
                xmlSer.Serialize(strWriter, this);
                // Returns the whole buffer of the writer as the serialized XML text.
                return strWriter.GetStringBuilder().ToString();
            }
        }

        // Deserialize from a serialized string
        public static FacturaData Deserialize(string strAppData)
        {
            // XmlSerializer runs the parameterless constructor first and then overwrites the
            // properties found in the XML. Malformed input throws, and this method does not catch
            // it.
            XmlSerializer xmlSer = new XmlSerializer(typeof(FacturaData));
            using (StringReader strReader = new StringReader(strAppData))
            {
                FacturaData data =
                    (FacturaData)xmlSer.Deserialize(strReader);
                return data;
            }
        }
    }

    /// <summary>
    /// Shared by the invoice list: fetching fills Facturas, and the search and paging methods cut
    /// FacturasTemporal out of the cached list.
    /// </summary>
    internal class FacturasVM : INotifyPropertyChanged
    {

        public DateTime FechaInicio { get; set; }
        public DateTime FechaFin { get; set; }
        public string Busqueda { get; set; }
        /// <summary>
        /// Passed to GetInvoices as the status filter; GetFacturasPaging sets it to 0 on every
        /// call.
        /// </summary>
        public int estado { get; set; }
        private ObservableCollection<Factura> facturas;
        /// <summary>
        /// Raises a change notification only when the whole collection is replaced. The methods
        /// here always assign a new collection, so bindings refresh.
        /// </summary>
        public ObservableCollection<Factura> Facturas { 
            get { return facturas; } 
            set
            {
                facturas = value;
                OnPropertyChanged("Facturas");
            }
        }

        private ObservableCollection<Factura> facturasTemporal;
        /// <summary>
        /// Holds the current page or the current search results that the list shows.
        /// </summary>
        public ObservableCollection<Factura> FacturasTemporal
        {
            get { return facturasTemporal; }
            set
            {
                facturasTemporal = value;
                OnPropertyChanged("FacturasTemporal");
            }
        }
        public string Cia_id { get; set; }

        bool isBusy = false;
        /// <summary>
        /// Setting this also sets IsEnabled to the opposite value, so controls bound to IsEnabled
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
        bool isAplyCreditNote;
        public bool IsAplyCreditNote
        {
            get { return isAplyCreditNote; }
            set
            {
                isAplyCreditNote = value;
                OnPropertyChanged("IsAplyCreditNote");
            }
        }
        bool isEnabled = true;
        public bool IsEnabled {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
        decimal registros = 0;
        /// <summary>
        /// Total number of matching records, not the size of the current page.
        /// </summary>
        public decimal Registros { 
            get { return registros; } 
            set
            {
                registros = value;
                OnPropertyChanged("Registros");
            }
        }

        public Command addInvoiceCommand { get; set; }

        public Command BusquedaCommand { get; set; }

        public FacturasVM()
        {
            FechaInicio = DateTime.Now;
            FechaFin = DateTime.Now;
            // The company id is read from the "ciaFCL" key in secure storage.
            Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL");
            Busqueda = "";

            // Clearing "Documents" makes the paging methods use the "Invoices" cache or Facturas
            // until the key is written again.
            CrossSecureStorage.Current.DeleteKey("Documents");
            
            addInvoiceCommand = new Command(GotoCreateInvoice);

            Facturas = new ObservableCollection<Factura>();
        }

        async void GotoCreateInvoice()
        {
            await Application.Current.MainPage.Navigation.PushAsync(new CrearFacturaPage());
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(String name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Queries the server with FechaInicio, FechaFin, status 0 and the Busqueda property. Any
        /// exception, such as a failed parse of the company id, gives an empty collection.
        /// </summary>
        public async Task<ObservableCollection<Factura>> GetFacturasPaging(string busqueda = "", int cantidad = 5, int indice = 0)
        {
            try
            {
                

                estado = 0;

                Factura facturasSL = new Factura();
                // long.Parse throws on a missing or non-numeric company id; the catch below
                // handles it.
                facturasSL.Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL"));
                facturasSL.Token = CrossSecureStorage.Current.GetValue("tokenFCL");
                               

                var res = await facturasSL.GetInvoices(FechaInicio, FechaFin, estado, Busqueda, false, "0", "0");

                // SearchtoList later deserializes this JSON copy to rebuild Facturas.
                var listInvoices = JsonConvert.SerializeObject(res.Obj);
                CrossSecureStorage.Current.SetValue("Invoices", listInvoices);

                Facturas = new ObservableCollection<Factura>(res.Obj);
                // Takes the count from the server's Total instead of counting the returned list.
                Registros = res.Total;
                return Facturas;
            }
            catch(Exception ex)
            {
                // Assigning through the property raises the change notification, so the list on
                // screen clears.
                return Facturas = new ObservableCollection<Factura>();
            }
            
        }

        /// <summary>
        /// The states "Firmando", "Hacienda" and "Enviando" need the user to confirm first; other
        /// states go straight to the request. Returns true only when the response reports Ok, and
        /// false on decline, failure or exception.
        /// </summary>
        public async Task<bool> RunPending(Factura fac)
        {
            try
            {
                if (fac.NombreEstado == "Firmando" || fac.NombreEstado == "Hacienda" || fac.NombreEstado == "Enviando")
                {
                    bool action = await Application.Current.MainPage.DisplayAlert("Estado del Documento:", fac.NombreEstado, "Ejecutar Pendiente", "No");
                    if (!action)
                    {
                        return false;
                    }
                }
                // The loading dialog is disposed when the using block ends, so it closes on every
                // return path.
                using (var load = UserDialogs.Instance.Loading(Languages.Ejecuting, null, null, true, MaskType.Black))
                {
                    Factura facturasSL = new Factura();
                    facturasSL.Token = CrossSecureStorage.Current.GetValue("tokenFCL");
                    var res = await facturasSL.runPending(fac);
                    if (!res.Ok)
                    {
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Opens the detail page as a popup and passes the reversed callback to it.
        /// </summary>
        public async void GotoDetailDocument(Action reversed)
        {
            DetailDocumentPage detailDocumentPage = new DetailDocumentPage("Factura", reversed);
            await Application.Current.MainPage.Navigation.PushPopupAsync(detailDocumentPage);
           
        }

        /// <summary>
        /// Matches against the lower-cased client name, so an upper-case word never matches a name,
        /// while the identification match keeps case. Example: 12 matches with index 0 gives items
        /// 0 to 4; index 10 gives start 10, end 15 clamped to 12, so items 10 and 11.
        /// </summary>
        public ObservableCollection<Factura>SearchtoList(string word, int index)
        {
            List<Factura>temporalListQuery = new List<Factura>();

            List<Factura> temporalList = new List<Factura>();
            Facturas = new ObservableCollection<Factura>(JsonConvert.DeserializeObject<List<Factura>>(CrossSecureStorage.Current.GetValue("Invoices")));

            // A non-empty "Documents" value replaces the list just loaded from "Invoices".
            if (!String.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("Documents")))
            {
                Facturas = new ObservableCollection<Factura>(JsonConvert.DeserializeObject<List<Factura>>(CrossSecureStorage.Current.GetValue("Documents")));
            }
            

            // All is used only to iterate; the lambda returns true, so every invoice is visited.
            Facturas.All(a =>
            {
                if (a.ClienteNombre.ToLower().Contains(word) || a.ClienteIdentificacion.Contains(word))
                {
                    temporalListQuery.Add(a);
                }
                return true;
                
            });
            
            // With no matches the page is empty and Registros becomes 0.
            if (temporalListQuery.Count == 0)
            {
                Registros = temporalListQuery.Count;


                return FacturasTemporal = new ObservableCollection<Factura>(temporalListQuery);
            }
            else
            {

                int startIndex = 0;

                // Index 0 means the first page, capped at five items or fewer when there are fewer
                // matches.
                if (index == 0)
                {
                    if (5 > temporalListQuery.Count)
                    {
                        index = temporalListQuery.Count;
                    }
                    else
                    {
                        index = 5;
                    }
                }
                else
                {
                    // For a later page, index is the start position, and the end is five past it,
                    // clamped to the match count.
                    startIndex = index;
                    
                    index = index + 5;
                    if (index > temporalListQuery.Count)
                    {
                        index = temporalListQuery.Count;
                    }

                }
                

                if (temporalListQuery.Count == 0)
                {
                    startIndex = 0;
                }

                // When startIndex is at or past the clamped end, the loop does not run and the
                // page is empty. Example: 12 matches with index 15 gives end 12, so the page has
                // no items.
                for (int i = startIndex; i < index; i++)
                {
                    temporalList.Add(temporalListQuery[i]);
                }
                
                FacturasTemporal = new ObservableCollection<Factura>(temporalList);
                // Registros counts all matches, so the view can work out how many pages remain.
                Registros = temporalListQuery.Count;
                

                return FacturasTemporal;
            }
        }

        /// <summary>
        /// Pages Facturas in blocks of five with the same index rules as SearchtoList. It uses
        /// "Documents" when that key is set and otherwise keeps the current Facturas. Example: 7
        /// invoices with index 5 gives items 5 and 6.
        /// </summary>
        public ObservableCollection<Factura> GetPaginInvonces(int index)
        {
            List<Factura> temporalList = new List<Factura>();
            // FacturasTemporal is reset to an empty collection first, so the empty-list branch
            // returns and shows nothing.
            FacturasTemporal = new ObservableCollection<Factura>(temporalList);
            int _value = 0;

            if (!String.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("Documents")))
            {
                Facturas = new ObservableCollection<Factura>(JsonConvert.DeserializeObject<List<Factura>>(CrossSecureStorage.Current.GetValue("Documents")));
            }



            if (Facturas.Count == 0)
            {
                Registros = Facturas.Count;
                return FacturasTemporal;
            }
            else
            {
                if (index == 0)
                {
                    if (5 > Facturas.Count)
                    {
                        index = Facturas.Count;
                    }
                    else
                    {
                        index = 5;
                    }
                }
                else
                {
                    _value = index;

                    index = index + 5;
                    if (index > facturas.Count)
                    {
                        index = facturas.Count;
                    }

                }

                


                // _value stays 0 for the first page, so that page starts at item 0.
                for (int i = _value; i < index; i++)
                {
                    temporalList.Add(Facturas[i]);
                }


                FacturasTemporal = new ObservableCollection<Factura>(temporalList);
                // Registros is set to the full list size, not the page size.
                Registros = Facturas.Count;
                

                

                return FacturasTemporal;
                
            }
        }

    }
}
