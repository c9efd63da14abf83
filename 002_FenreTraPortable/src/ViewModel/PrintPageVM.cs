/*
 * Prints a sales document on a Bluetooth printer. The parameterless constructor gets the shared
 * Bluetooth service and fills the device list. The data constructor chains to it, then stores the
 * passed object in one of four typed fields, chosen by the document name kept in secure storage
 * under "nameDocumentPrint". PrintCommand reads that same key again and, when the matching field
 * is empty, rebuilds it from JSON stored under "dataDocument". It then copies the branch,
 * terminal, series, company and header id from the object, asks Document or Factura for the report
 * bytes, decodes them to text and sends the text to SelectedDevice.
 */
using Acr.UserDialogs;
using FenreTra.Portable.DependecyServices;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Windows.Input;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// PrintPageVM
    /// </summary>
    public class PrintPageVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the sucursal.
        /// </summary>
        /// <value>
        /// The sucursal.
        /// </value>
        public string sucursal { get; set; }
        /// <summary>
        /// Gets or sets the terminal.
        /// </summary>
        /// <value>
        /// The terminal.
        /// </value>
        public string terminal { get; set; }
        /// <summary>
        /// Gets or sets the serie.
        /// </summary>
        /// <value>
        /// The serie.
        /// </value>
        public string serie { get; set; }
        /// <summary>
        /// Gets or sets the tipo.
        /// </summary>
        /// <value>
        /// The tipo.
        /// </value>
        public string tipo { get; set; }
        /// <summary>
        /// Gets or sets the cia.
        /// </summary>
        /// <value>
        /// The cia.
        /// </value>
        public long cia { get; set; }
        /// <summary>
        /// Gets or sets the encabezado factura identifier.
        /// </summary>
        /// <value>
        /// The encabezado factura identifier.
        /// </value>
        public long encabezadoFactura_id { get; set; }
        /// <summary>
        /// The device list.
        /// </summary>
        private IList<string> _deviceList;
        /// <summary>
        /// Gets or sets the device list.
        /// </summary>
        /// <value>
        /// The device list.
        /// </value>
        public IList<string> DeviceList
        {
            // The list is created lazily as an ObservableCollection, so BindDeviceList can call
            // Clear and Add without a null check. The setter raises no change notification, so a
            // binding sees a replaced list only when it reads the property again.
            get
            {
                if (_deviceList == null)
                    _deviceList = new ObservableCollection<string>();
                return _deviceList;
            }
            set
            {
                _deviceList = value;
            }
        }
        /// <summary>
        /// The print message
        /// </summary>
        private string _printMessage;
        /// <summary>
        /// Gets or sets the print message.
        /// </summary>
        /// <value>
        /// The print message.
        /// </value>
        public string PrintMessage
        {
            // PrintCommand overwrites this on each successful fetch before sending it to the
            // printer.
            get
            {
                return _printMessage;
            }
            set
            {
                _printMessage = value;
            }
        }
        /// <summary>
        /// The selected device
        /// </summary>
        private string _selectedDevice;
        /// <summary>
        /// Gets or sets the selected device.
        /// </summary>
        /// <value>
        /// The selected device.
        /// </value>
        public string SelectedDevice
        {
            // PrintCommand reads this value as the device name and stops with a prompt when it is
            // null or empty.
            get
            {
                return _selectedDevice;
            }
            set
            {
                _selectedDevice = value;
            }
        }
        /// <summary>
        /// The data ticket
        /// </summary>
        private Tiquete dataTicket;
        /// <summary>
        /// Gets or sets the data ticket.
        /// </summary>
        /// <value>
        /// The data ticket.
        /// </value>
        public Tiquete DataTicket
        {
            // The setter notifies bindings, but the constructor and PrintCommand write the backing
            // field directly, so those assignments raise no event.
            get => dataTicket;
            set
            {
                dataTicket = value;
                OnPropertyChanged("DataTicket");
            }
        }
        /// <summary>
        /// The data invoice
        /// </summary>
        private Factura dataInvoice;
        /// <summary>
        /// Gets or sets the data invoice.
        /// </summary>
        /// <value>
        /// The data invoice.
        /// </value>
        public Factura DataInvoice
        {
            get => dataInvoice;
            set
            {
                dataInvoice = value;
                OnPropertyChanged("DataInvoice");
            }
        }
        /// <summary>
        /// The data document
        /// </summary>
        private Document dataDocument;
        /// <summary>
        /// Gets or sets the data document.
        /// </summary>
        /// <value>
        /// The data document.
        /// </value>
        public Document DataDocument
        {
            get => dataDocument;
            set
            {
                dataDocument = value;
                OnPropertyChanged("DataDocument");
            }
        }
        /// <summary>
        /// The data prof
        /// </summary>
        private Proforma dataProform;
        /// <summary>
        /// Gets or sets the data prof.
        /// </summary>
        /// <value>
        /// The data prof.
        /// </value>
        public Proforma DataProform
        {
            get => dataProform;
            set
            {
                dataProform = value;
                OnPropertyChanged("DataProform");
            }
        }

        /// <summary>  
        /// Initializes a new instance of the <see cref="PrintPageVM"/> class.
        /// </summary>
        /// <param name="data">The Data.</param>
        public PrintPageVM(object data = null) : this()
        {
            // When data is null every typed field stays null, and PrintCommand later falls back to
            // the JSON kept in secure storage.
            if (data != null)
            {
                string nameDocument = CrossSecureStorage.Current.GetValue("nameDocumentPrint");
                // The cast must match the stored name; a "Factura" name with a Tiquete object
                // throws InvalidCastException. An unknown or missing name leaves all four fields
                // null.
                switch (nameDocument)
                {
                    case "Tiquete":
                        dataTicket = (Tiquete)data;
                        break;
                    case "Factura":
                        dataInvoice = (Factura)data;
                        break;
                    case "Proforma":
                        dataProform = (Proforma)data;
                        break;
                    // Credit notes, debit notes and receipts all share the Document field.
                    case "Nota Credito":
                    case "Nota Debito":
                    case "Recibo":
                        dataDocument = (Document)data;
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>  
        /// To print the Document.  
        /// </summary>  
        public ICommand PrintCommand
        {
            // The getter builds a new Command each time it is read; the lambda keeps no state of
            // its own beyond this instance's fields.
            get => new Command(async () =>
            {
                if (string.IsNullOrEmpty(SelectedDevice))
                {
                    await Application.Current.MainPage.DisplayAlert(Languages.Information, Languages.MessageChoosePrinter, Languages.Ok);
                    return;
                }
                // Disposing the loading dialog at the end of the using block closes it on every
                // return inside, including the early return from the catch.
                using (UserDialogs.Instance.Loading(Languages.Printing, null, null, true, MaskType.Black))
                {
                    string nameDocument = CrossSecureStorage.Current.GetValue("nameDocumentPrint");
                    // With no stored document name nothing is printed and the dialog closes
                    // without a message.
                    if (!string.IsNullOrEmpty(nameDocument))
                    {
                        string n = CrossSecureStorage.Current.GetValue("nameDocumentPrint");
                        if (n == "Tiquete")
                        {
                            // Deserialization runs only when the field is null, so an object
                            // passed to the constructor takes precedence over the stored JSON.
                            if (dataTicket == null && !string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("dataDocument")))
                            {
                                dataTicket = JsonConvert.DeserializeObject<Tiquete>(CrossSecureStorage.Current.GetValue("dataDocument"));
                            }
                            // When no object is available, sucursal and the other identifiers keep
                            // whatever values they already hold, which may come from an earlier
                            // press on this same instance.
                            if (dataTicket != null)
                            {
                                sucursal = dataTicket.Sucursal_id;
                                terminal = dataTicket.Terminal_id;
                                serie = dataTicket.Serie_id;
                                cia = dataTicket.Cia_id;
                                encabezadoFactura_id = dataTicket.FacturaId;
                                // Each branch sets a two-letter type code that is passed unchanged
                                // to the report request.
                                tipo = "TQ";
                            }
                        }
                        if (n == "Factura")
                        {
                            if (dataInvoice == null && !string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("dataDocument")))
                            {
                                dataInvoice = JsonConvert.DeserializeObject<Factura>(CrossSecureStorage.Current.GetValue("dataDocument"));
                            }
                            if (dataInvoice != null)
                            {
                                sucursal = dataInvoice.Sucursal_id;
                                terminal = dataInvoice.Terminal_id;
                                serie = dataInvoice.Serie_id;
                                cia = dataInvoice.Cia_id;
                                encabezadoFactura_id = dataInvoice.FacturaId;
                                tipo = "FC";
                            }
                        }
                        if (n == "Recibo")
                        {
                            if (dataDocument == null && !string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("dataDocument")))
                            {
                                dataDocument = JsonConvert.DeserializeObject<Document>(CrossSecureStorage.Current.GetValue("dataDocument"));
                            }
                            if (dataDocument != null)
                            {
                                sucursal = dataDocument.Sucursal_id;
                                terminal = dataDocument.Terminal_id;
                                serie = dataDocument.Serie_id;
                                cia = dataDocument.Cia_id;
                                encabezadoFactura_id = dataDocument.documentoId;
                                tipo = "RC";
                            }
                        }
                        if (n == "Proforma")
                        {
                            if (dataProform == null && !string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("dataDocument")))
                            {
                                dataProform = JsonConvert.DeserializeObject<Proforma>(CrossSecureStorage.Current.GetValue("dataDocument"));
                            }
                            if (dataProform != null)
                            {
                                // Proformas take fixed branch, terminal and series strings instead
                                // of values from the object; only the company and header id come
                                // from the Proforma.
                                sucursal = "001";
                                terminal = "0001";
                                serie = "A";
                                cia = dataProform.Cia_id;
                                encabezadoFactura_id = dataProform.proformaEncabezado_id;
                                tipo = "PF";
                            }
                        }
                        // Both note types share one branch and differ only in the type code: "Nota
                        // Credito" gives "NC", anything else reaching this branch gives "ND".
                        if (n == "Nota Credito" || n == "Nota Debito")
                        {
                            if (dataDocument == null && !string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("dataDocument")))
                            {
                                dataDocument = JsonConvert.DeserializeObject<Document>(CrossSecureStorage.Current.GetValue("dataDocument"));
                            }
                            if (dataDocument != null)
                            {
                                sucursal = dataDocument.Sucursal_id;
                                terminal = dataDocument.Terminal_id;
                                serie = dataDocument.Serie_id;
                                cia = dataDocument.Cia_id;
                                encabezadoFactura_id = dataDocument.documentoId;
                                tipo = n == "Nota Credito" ? "NC" : "ND";
                            }
                        }
                        // Only branch and terminal are checked, so a null serie or a zero company
                        // id still goes on to the report request.
                        if (string.IsNullOrEmpty(sucursal) || string.IsNullOrEmpty(terminal))
                        {
                            await Application.Current.MainPage.DisplayAlert(Languages.Information, Languages.MessageNotFound, Languages.Ok);
                        }
                        else
                        {
                            byte[] res;
                            // Credit notes, debit notes, receipts and proformas use the Document
                            // report call; tickets and invoices use the Factura call. For example,
                            // n = "Tiquete" sets tipo "TQ" and goes to GetReportPDFFormatPrint.
                            if (n == "Nota Credito" || n == "Nota Debito" || n == "Recibo" || n == "Proforma")
                            {
                                Document documentSL = new Document
                                {
                                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                                };
                                // The token comes from secure storage on each press rather than
                                // being cached in the view model.
                                res = await documentSL.GetReportPDFDocumentFormatPrint(cia, sucursal, terminal, serie, encabezadoFactura_id, tipo);
                            }
                            else
                            {
                                Factura facturasSL = new Factura()
                                {
                                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                                };
                                res = await facturasSL.GetReportPDFFormatPrint(cia, sucursal, terminal, serie, encabezadoFactura_id, tipo);
                            }
                            // A null or empty response prints nothing and shows no message.
                            if (res != null && res.Length > 0)
                            {
                                try
                                {
                                    // The bytes are read as Windows code page 1252, trimmed, then
                                    // normalized to Form D, which splits accented letters into a
                                    // base letter and a combining mark, so "é" becomes "e"
                                    // followed by U+0301.
                                    PrintMessage = Encoding.GetEncoding(1252).GetString(res).Trim().Normalize(NormalizationForm.FormD);
                                    // Both the colón sign and the cent sign are removed from the
                                    // text before it is sent.
                                    PrintMessage = PrintMessage.Replace("₡", "").Replace("¢", "");
                                    // Four line breaks are appended so the printed output ends
                                    // with blank lines after the last line of the report.
                                    PrintMessage = PrintMessage + System.Environment.NewLine + System.Environment.NewLine + System.Environment.NewLine + System.Environment.NewLine;
                                    await _blueToothService.Print(SelectedDevice, PrintMessage);
                                }
                                catch (Exception ex)
                                {
                                    // Any exception thrown while decoding or printing is shown as
                                    // an information alert with its message, and the command then
                                    // returns.
                                    await Application.Current.MainPage.DisplayAlert(Languages.Information, ex.Message, Languages.Ok);
                                    return;
                                }
                            }
                        }
                    }
                }
            });
        }
        /// <summary>  
        /// Initializes a new instance of the <see cref="PrintPageVM"/> class.
        /// </summary>
        public PrintPageVM()
        {
            // GlobalInstance makes every DependencyService lookup return one shared service
            // object. The service must be assigned before BindDeviceList, which calls it straight
            // away.
            _blueToothService = DependencyService.Get<IBlueToothService>(DependencyFetchTarget.GlobalInstance);
            BindDeviceList();
        }
        /// <summary>
        /// The blue tooth service.
        /// </summary>
        private readonly IBlueToothService _blueToothService;
        /// <summary>  
        /// To Bind Device List.  
        /// </summary>  
        private void BindDeviceList()
        {
            try
            {
                // The list is cleared before copying, so a repeated call replaces the entries
                // instead of adding duplicates; a null result leaves the list empty.
                var deviceList = _blueToothService.GetDeviceList();
                DeviceList.Clear();
                if (deviceList != null)
                {
                    foreach (var item in deviceList)
                        DeviceList.Add(item);
                }
            }
            catch (Exception ex)
            {
                // The alert is not awaited, so the constructor finishes while the message is still
                // showing.
                Application.Current.MainPage.DisplayAlert("Información", "Se produjo un error al intentar verificar dispositivos(" + ex.Message + ")", "OK");
            }
        }

        /// <summary>  
        /// PropertyChanged Event.  
        /// </summary>  
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>  
        /// Used to Invoked when Property Changed User.  
        /// </summary>  
        /// <param name="name">The name.</param>  
        private void OnPropertyChanged(string name)
        {
            // With no subscribers the null-conditional call skips the event and does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
