using Acr.UserDialogs;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using Plugin.SecureStorage;
using Syncfusion.SfDataGrid.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// ViewModel del help
    /// </summary>
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public class HelpVM : System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// Almacena el Cia_id
        /// </summary>
        public string Cia_id { get; set; }

        /// <summary>
        /// Almacena los videos mostrados
        /// </summary>
        ObservableCollection<Help> videos = null;
        /// <summary>
        /// Gets or sets the videos.
        /// </summary>
        /// <value>
        /// The videos shown.
        /// </value>
        public ObservableCollection<Help> Videos
        {
            get
            {
                return this.videos;
            }

            set
            {
                this.videos = value;
                OnPropertyChanged("Videos");
            }
        }

        /// <summary>
        /// Almacena la cantidad de registros
        /// </summary>
        decimal records = 0;
        /// <summary>
        /// Gets or sets the total number of records.
        /// </summary>
        /// <value>
        /// The total number of records.
        /// </value>
        public decimal Records
        {
            get
            {
                return this.records;
            }

            set
            {
                this.records = value;
                OnPropertyChanged("Records");
            }
        }

        public HelpVM()
        {
            // This is null when "ciaFCL" has not been stored; GetVideosPaging then fails at
            // long.Parse and returns an empty collection.
            Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL", null);
        }


        /// <summary>
        /// Gets a page of help videos.
        /// </summary>
        /// <param name="busqueda">The search text.</param>
        /// <param name="cantidad">The quantity.</param>
        /// <param name="indice">The page index.</param>
        /// <returns></returns>
        public async Task<ObservableCollection<Help>> GetVideosPaging(string busqueda, int cantidad = 5, int indice = 0)
        {
            try
            {
                // The loading dialog is disposed on every exit from this block, including when an
                // exception is thrown.
                using (UserDialogs.Instance.Loading(Languages.Loading, null, null, true))
                {
                    Help videosSL = new Help();
                    videosSL.Cia_id = long.Parse(this.Cia_id);
                    videosSL.Token =
                        CrossSecureStorage.Current.GetValue("tokenFCL", null);
                    Reply<List<Help>> res = await videosSL.GetVideosPaging(busqueda,cantidad,indice, Configuracion.appName);
                    List<Help> temporalList = res.Obj;
                    // All is used only to visit each item; the lambda always returns true, so it
                    // never stops early. A null res.Obj throws here and ends in the catch.
                    temporalList.All(a => {
                        var htmlSource = new HtmlWebViewSource();
                        // This is plain text replacement: every occurrence of "460" and "315"
                        // anywhere in linkvideo is rewritten, e.g. "a460b315" becomes "a330b275".
                        htmlSource.Html = "<html><head></head><body><div>" + a.linkvideo.Replace("460", "330").Replace("315", "275") + "</div></body></html>";
                        a.link = a.link = htmlSource;
                        return true;
                    });

                    Videos = new ObservableCollection<Help>(temporalList);
                    // Records holds the server's Total, which can exceed the number of items in
                    // this page.
                    Records = res.Total;
                    return Videos;
                }
            }
            catch (Exception)
            {
                // Videos and Records keep their previous values on failure, and the caller only
                // gets an empty collection.
                return new ObservableCollection<Help>();
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="name">The property name.</param>
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
    }
}
