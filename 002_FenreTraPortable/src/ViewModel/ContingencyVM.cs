/*
 * Backs a popup form that captures contingency data: number, date, time, a type and a code picked
 * from fixed lists, and a reason. The constructor fills both picker lists with default selections.
 * If secure storage holds JSON under "datosContingencia", it then replaces the defaults with those
 * saved values. The enable command serializes the current values under that key, the disable
 * command deletes the key, and both then close the popup. Setters on the capitalised properties
 * raise PropertyChanged so bound controls refresh.
 */
namespace FenreTra.Portable.ViewModel
{
    #region NameSpaces
    using FenreTra.Portable.Models;
    using Newtonsoft.Json;
    using Plugin.SecureStorage;
    using Rg.Plugins.Popup.Extensions;
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using Xamarin.Forms;
    #endregion

    public class ContingencyVM : INotifyPropertyChanged
    {
        #region Attributes
        /// <summary>
        /// These public fields back the two selection properties; assigning them directly skips the
        /// change notification.
        /// </summary>
        public TipoId selectContingencyType;
        public TipoId selectContingencyCode;
        #endregion

        #region Properties

        /// <summary>
        /// These lower-case auto-properties act as backing stores; the constructor writes them
        /// directly, so restoring values there raises no change events.
        /// </summary>
        public DateTime minDate { get; set; }
        public DateTime MinDate
        {
            get
            {
                return minDate;
            }
            set
            {
                minDate = value;
                OnPropertyChanged("MinDate");
            }
        }

        public DateTime date { get; set; }

        public DateTime Date
        {
            get
            {
                return date;
            }
            set
            {
                date = value;
                OnPropertyChanged("Date");
            }
        }

        public string number { get; set; }


        public string Number
        {
            get
            {
                return number;
            }
            // Assigning the cleaned string back to Number re-enters this setter, so each pass
            // strips one character kind until none is left. For example, "1,234.5-6" becomes
            // "1234.5-6", then "12345-6", then "123456", and the outer calls then find nothing
            // more to remove.
            set
            {
                number = value;
                OnPropertyChanged("Number");
                if (!String.IsNullOrEmpty(Number))
                {
                    if (Number.Contains(","))
                    {
                        Number = Number.Replace(",", "");
                    }

                    if (Number.Contains("."))
                    {
                        Number = Number.Replace(".", "");
                    }
                    if (Number.Contains("-"))
                    {
                        Number = Number.Replace("-", "");
                    }
                }

            }
        }

        public TimeSpan time { get; set; }


        public TimeSpan Time
        {
            get
            {
                return time;
            }
            set
            {
                time = value;
                OnPropertyChanged("Time");
            }
        }

        public ObservableCollection<TipoId> ListContingencyType { get; set; }

        public TipoId SelectContingencyType
        {
            get
            {
                return selectContingencyType;
            }
            set
            {
                selectContingencyType = value;
                OnPropertyChanged("SelectContingencyType");
            }
        }

        public ObservableCollection<TipoId> ListContingencyCode { get; set; }

        public TipoId SelectContingencyCode
        {
            get
            {
                return selectContingencyCode;
            }
            set
            {
                selectContingencyCode = value;
                OnPropertyChanged("SelectContingencyCode");
            }
        }


        public string reason { get; set; }


        public string Reason
        {
            get
            {
                return reason;
            }
            set
            {
                reason = value;
                OnPropertyChanged("Reason");
            }
        }


        /// <summary>
        /// Both commands are created at the end of the constructor, so they stay null if an earlier
        /// step throws.
        /// </summary>
        public Command desableCommand { get; set; }



        public Command enableCommand { get; set; }


        #endregion

        #region Constructors
        public ContingencyVM()
        {
            try
            {
                // Lower bound exposed through MinDate.
                minDate = Convert.ToDateTime("1900 - 01 - 01");
                // The starting date and time come from UTC, not local time; at 14:05:09 UTC the
                // time becomes 14:05:09.
                date = DateTime.UtcNow;
                time = new TimeSpan(date.Hour, date.Minute, date.Second);

                // The lists must be built before restoring, because the saved type and code ids
                // are looked up in them.
                GetContingency();
                GetCodeContingency();

                if (!String.IsNullOrWhiteSpace(CrossSecureStorage.Current.GetValue("datosContingencia", null)))
                {
                    Contingency dataContingency = JsonConvert.DeserializeObject<Contingency>(CrossSecureStorage.Current.GetValue("datosContingencia", null));
                    number = dataContingency.number;
                    // The stored date string already includes the time of day, so Date is restored
                    // with that time attached.
                    date = Convert.ToDateTime(dataContingency.date);
                    time = dataContingency.time;
                    // FirstOrDefault yields null when the stored id is not in the list, which
                    // replaces the default selection with no selection.
                    SelectContingencyType = ListContingencyType.FirstOrDefault(c => c.id == dataContingency.typeContingency);
                    SelectContingencyCode = ListContingencyCode.FirstOrDefault(c => c.id == dataContingency.codeContingency);
                    reason = dataContingency.reason;
                }

                desableCommand = new Command(DesableContingency);
                enableCommand = new Command(EnableContingency);
            }
            catch (Exception e)
            {
                // Any failure here is only logged, leaving whatever fields were set before it.
                Console.WriteLine(e.Message);
            }
        }




        #endregion

        #region Private methods
        private async void DesableContingency() // Metodo para deshabilitar la contingencia
        {
            try
            {

                // Removing the key means the next ContingencyVM starts from the defaults.
                CrossSecureStorage.Current.DeleteKey("datosContingencia");
                await Application.Current.MainPage.Navigation.PopPopupAsync(true);


            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        private async void EnableContingency() // Metodo para Habilitar la contingencia
        {
            try
            {

                // Formatting with "yyyy/M/d" and parsing back drops Date's own time of day. Adding
                // Time then gives that day at, say, 08:30:00, which is stored as "yyyy/MM/dd
                // H:mm:ss".
                string dateTeporal = string.Format("{0:yyyy/M/d}", Date);
                DateTime dateAll = Convert.ToDateTime(dateTeporal).Add(Time);

                // If either selection is null, reading its id throws. The catch only logs it, so
                // nothing is saved and the popup stays open.
                Contingency dataContingency = new Contingency()
                {
                    number = Number,
                    date = string.Format("{0:yyyy/MM/dd H:mm:ss}", dateAll),
                    typeContingency = SelectContingencyType.id,
                    time = Time,
                    codeContingency = SelectContingencyCode.id,
                    reason = Reason

                };

                // The same key is read by the constructor, so the saved values reappear the next
                // time the form opens.
                CrossSecureStorage.Current.SetValue("datosContingencia", JsonConvert.SerializeObject(dataContingency));
                await Application.Current.MainPage.Navigation.PopPopupAsync(true);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

        }

        private void GetContingency() // Metodo para el picker de los tipos
        {
            ListContingencyType = new ObservableCollection<TipoId>()
            {
                new TipoId(){id = "01",name = "Factura electrónica"},
                new TipoId(){id = "02",name = "Nota de débito electrónica"},
                new TipoId(){id = "03",name = "Nota de crédito electrónica"},
                new TipoId(){id = "04",name = "Tiquete electrónico"},
                new TipoId(){id = "05",name = "Nota de despacho"},
                new TipoId(){id = "06",name = "Contrato"},
                new TipoId(){id = "07",name = "Procedimiento"},
                new TipoId(){id = "08",name = "Comprobante emitido en contingencia"},
                new TipoId(){id = "09",name = "Devolución mercadería"},
                new TipoId(){id = "10",name = "Sustituye factura rechazada por el Ministerio de Hacienda"},
                new TipoId(){id = "11",name = "Sustituye factura rechazada por el Receptor del comprobante"},
                new TipoId(){id = "12",name = "Sustituye Factura de exportación"},
                new TipoId(){id = "13",name = "Facturación mes vencido"},
                new TipoId(){id = "99",name = "Otros"}
            };


            // "08" is the default type until saved data overrides it.
            SelectContingencyType = ListContingencyType.FirstOrDefault(c => c.id == "08");


        }

        private void GetCodeContingency() // Metodo para el picker de los codigos
        {
            ListContingencyCode = new ObservableCollection<TipoId>()
            {
                 new TipoId(){id = "01",name = "Anula documento de referencia"},
                 new TipoId(){id = "02",name = "Corrige texto de ocumento de referencia"},
                 new TipoId(){id = "03",name = "Corrige monto"},
                 new TipoId(){id = "04",name = "Referencia a otro documento"},
                 new TipoId(){id = "05",name = "Sustituye comprobante provisional por contigencia"},
                 new TipoId(){id = "99",name = "Otros"}
            };


            // "99" is the default code until saved data overrides it.
            SelectContingencyCode = ListContingencyCode.FirstOrDefault(c => c.id == "99");

        }



        #endregion

        #region events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is subscribed; the name passed must match the bound
        /// property name.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
