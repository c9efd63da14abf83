/*
 * Backs a settings screen where the user picks a print template for each document type and sets a
 * few preferences, all kept in device secure storage. The constructor reads the company id and the
 * start-page choice, fills default custom names, builds the fixed template lists and then restores
 * each selection from storage. The default is the first-run fallback. When a template named
 * "Personalizado" is selected, the matching custom-name entry becomes visible and its text is
 * saved in place of a built-in template key. Two save paths exist: saveFormatCommand writes the
 * choices back to storage, and SaveFormatCompany posts them to the server together with
 * DataConfigation and DataCompany.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Acr.UserDialogs;
using System.Collections.ObjectModel;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// Every settable property here stores its value first and then raises PropertyChanged with its
    /// own name. The lower-case members are the raw storage, so writing them directly changes state
    /// without notifying bindings.
    /// </summary>
    public class SettingsVM : INotifyPropertyChanged
    {
        #region Checkbox Variables
        /// <summary>
        /// Set by the constructor from the single "principalPage" value, so at most one of the
        /// three flags starts true. The setters do not clear the other two flags.
        /// </summary>
        bool isCheckedInvoice;
        public bool IsCheckedInvoice
        {
            get { return isCheckedInvoice; }
            set
            {
                isCheckedInvoice = value;
                OnPropertyChanged(nameof(IsCheckedInvoice));
            }
        }
        bool isCheckedTicket = false;
        public bool IsCheckedTicket
        {
            get { return isCheckedTicket; }
            set
            {
                isCheckedTicket = value;
                OnPropertyChanged(nameof(IsCheckedTicket));
            }
        }
        bool isCheckedProforma;
        public bool IsCheckedProforma
        {
            get { return isCheckedProforma; }
            set
            {
                isCheckedProforma = value;
                OnPropertyChanged(nameof(IsCheckedProforma));
            }
        }
        #endregion
        /// <summary>
        /// Read from secure storage on every access and never announced through PropertyChanged.
        /// SaveFormat decides it by writing or deleting "defaultFormart": any non-empty stored
        /// value reads as true.
        /// </summary>
        public bool IsCheckedPos => !string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("defaultFormart"));

        /// <summary>
        /// Copied as text from "ciaFCL" in the constructor. It also forms the default custom names,
        /// and SaveFormatCompany runs long.Parse on it, so a non-numeric value there ends in the
        /// generic error alert.
        /// </summary>
        public string Cia_id { get; set; }

        #region Company List
        Company parameterCompany;
        /// <summary>
        /// Must be assigned before SaveFormatCompany runs, because that method reads its Cia_id and
        /// logo without a null check. A null value throws inside the try block and only the generic
        /// error alert is shown.
        /// </summary>
        public Company DataCompany
        {
            get { return parameterCompany; }
            set
            {
                parameterCompany = value;
                OnPropertyChanged(nameof(DataCompany));
            }
        }

        bool isEnable;
        public bool IsEnable
        {
            get { return isEnable; }
            set
            {
                isEnable = value;
                OnPropertyChanged(nameof(IsEnable));

            }
        }
        #region Companies
        /// <summary>
        /// Replacing either collection raises PropertyChanged. Adding to or removing from the same
        /// instance is reported by ObservableCollection itself.
        /// </summary>
        ObservableCollection<Company> companies = null;
        public ObservableCollection<Company> Companies { get { return companies; } set { companies = value; OnPropertyChanged("Companies"); } }
        ObservableCollection<Company> pagincompanies = null;
        public ObservableCollection<Company> PaginCompanies { get { return pagincompanies; } set { pagincompanies = value; OnPropertyChanged("PaginCompanies"); } }
        #endregion
        #endregion

        #region Command
        /// <summary>
        /// Created once at the end of the constructor and bound to SaveFormatIntoLocalStorage. If
        /// the constructor fails before that point, it stays null.
        /// </summary>
        public Command saveFormatCommand { get; set; }
        #endregion

        #region EntryVariables
        /// <summary>
        /// An auto-property, not a plain field. Assigning it skips the notification that Invoice
        /// raises, and the constructor relies on this for most of the defaults. The same pattern
        /// holds for ticket, receipt, creditNote, debitNote and proforma.
        /// </summary>
        public string invoice { get; set; }
        public string Invoice
        {
            get { return invoice; }
            set
            {
                invoice = value;
                OnPropertyChanged(nameof(Invoice));
            }
        }
        public string ticket { get; set; }
        public string Ticket
        {
            get { return ticket; }
            set
            {
                ticket = value;
                OnPropertyChanged(nameof(Ticket));
            }
        }
        public string receipt { get; set; }
        public string Receipt
        {
            get { return receipt; }
            set
            {
                receipt = value;
                OnPropertyChanged(nameof(Receipt));
            }
        }

        public string creditNote { get; set; }
        public string CreditNote
        {
            get { return creditNote; }
            set
            {
                creditNote = value;
                OnPropertyChanged(nameof(CreditNote));
            }
        }

        public string debitNote { get; set; }
        public string DebitNote
        {
            get { return debitNote; }
            set
            {
                debitNote = value;
                OnPropertyChanged(nameof(DebitNote));
            }
        }

        public string proforma { get; set; }
        public string Proforma
        {
            get { return proforma; }
            set
            {
                proforma = value;
                OnPropertyChanged(nameof(Proforma));
            }
        }
        #endregion

        #region ConfiguraCompany

        Configuration parameterConfigation;
        /// <summary>
        /// Holds the company configuration used by SetPickersfromConfiguration and
        /// SaveFormatCompany. Both read it without a null check. SaveFormatCompany also rewrites
        /// its two colour strings in place.
        /// </summary>
        public Configuration DataConfigation
        {
            get { return parameterConfigation; }
            set
            {
                parameterConfigation = value;
                OnPropertyChanged(nameof(DataConfigation));
            }
        }
        public string decimals { get; set; }
        public string Decimals
        {
            get { return decimals; }
            set
            {
                decimals = value;
                OnPropertyChanged(nameof(Decimals));
            }
        }

        public string codeActivity { get; set; }
        public string CodeActivity
        {
            get { return codeActivity; }
            set
            {
                codeActivity = value;
                OnPropertyChanged(nameof(CodeActivity));
            }
        }
        #endregion


        #region Pickers
        #region InvoiceTemplates
        ObservableCollection<TemplateStructure> invoiceTemplates = null;
        public ObservableCollection<TemplateStructure> ListInvoiceTemplates { get { return invoiceTemplates; } set { invoiceTemplates = value; OnPropertyChanged("ListInvoiceTemplates"); } }
        /// <summary>
        /// Public storage behind SelectInvoiceTemplate. Assigning it directly leaves
        /// IsVisibleInvoice unchanged; the other select* fields work the same way.
        /// </summary>
        public TemplateStructure selectInvoiceTemplate;
        bool isVisibleInvoice;
        /// <summary>
        /// The setter reads value.name, so assigning null throws a NullReferenceException. A picker
        /// that clears its selection would hit this.
        /// </summary>
        public TemplateStructure SelectInvoiceTemplate
        {
            get { return selectInvoiceTemplate; }
            set
            {
                selectInvoiceTemplate = value; OnPropertyChanged("SelectInvoiceTemplate");
                // Matches on the display name, not on dataBaseName, with an exact case-sensitive
                // comparison. For example, "Standar" hides the custom entry and "Personalizado"
                // shows it.
                if (SelectInvoiceTemplate.name == "Personalizado")
                {
                    IsVisibleInvoice = true;
                }
                else
                {
                    IsVisibleInvoice = false;
                }
            }
        }
        #endregion
        #region ExportInvoiceTemplates
        /// <summary>
        /// Filled with copies of the invoice templates, not with the same objects. None of the
        /// shown methods restore its selection from storage or configuration.
        /// </summary>
        ObservableCollection<TemplateStructure> exportInvoiceTemplates = null;
        public ObservableCollection<TemplateStructure> ListExportInvoiceTemplates { get { return exportInvoiceTemplates; } set { exportInvoiceTemplates = value; OnPropertyChanged("ListExportInvoiceTemplates"); } }
        public TemplateStructure selectExportInvoiceTemplate;
        bool isVisibleExportInvoice;
        public TemplateStructure SelectExportInvoiceTemplate
        {
            get { return selectExportInvoiceTemplate; }
            set
            {
                selectExportInvoiceTemplate = value; OnPropertyChanged("SelectExportInvoiceTemplate");
                if (SelectExportInvoiceTemplate.name == "Personalizado")
                {
                    IsVisibleExportInvoice = true;
                }
                else
                {
                    IsVisibleExportInvoice = false;
                }
            }
        }
        #endregion
        #region TicketTemplates
        ObservableCollection<TemplateStructure> ticketTemplates = null;
        /// <summary>
        /// Offers only two templates, so a stored ticket key that matches neither of them is
        /// treated as a custom name.
        /// </summary>
        public ObservableCollection<TemplateStructure> ListTicketTemplates { get { return ticketTemplates; } set { ticketTemplates = value; OnPropertyChanged("ListTicketTemplates"); } }
        public TemplateStructure selectTicketTemplate;
        bool isVisibleTicket;
        public TemplateStructure SelectTicketTemplate
        {
            get { return selectTicketTemplate; }
            set { selectTicketTemplate = value; OnPropertyChanged("SelectTicketTemplate");
                if (SelectTicketTemplate.name == "Personalizado")
                {
                    IsVisibleTicket = true;
                }
                else
                {
                    IsVisibleTicket = false;
                }
            }
        }
        #endregion
        #region ReceiptTemplates
        ObservableCollection<TemplateStructure> receiptTemplates = null;
        public ObservableCollection<TemplateStructure> ListReceiptTemplates { get { return receiptTemplates; } set { receiptTemplates = value; OnPropertyChanged("ListReceiptTemplates"); } }
        public TemplateStructure selectReceiptTemplate;
        bool isVisibleReceipt;
        public TemplateStructure SelectReceiptTemplate
        {
            get { return selectReceiptTemplate; }
            set
            {
                selectReceiptTemplate = value; OnPropertyChanged("SelectReceiptTemplate");
                if (SelectReceiptTemplate.name == "Personalizado")
                {
                    IsVisibleReceipt = true;
                }
                else
                {
                    IsVisibleReceipt = false;
                }
            }
        }
        #endregion

        #region CreditNoteTemplates
        ObservableCollection<TemplateStructure> creditNoteTemplates = null;
        public ObservableCollection<TemplateStructure> ListCreditNoteTemplates { get { return creditNoteTemplates; } set { creditNoteTemplates = value; OnPropertyChanged("ListCreditNoteTemplates"); } }
        public TemplateStructure selectCreditNoteTemplate;
        bool isVisibleCreditNote;
        public TemplateStructure SelectCreditNoteTemplate
        {
            get { return selectCreditNoteTemplate; }
            set
            {
                selectCreditNoteTemplate = value; OnPropertyChanged("SelectCreditNoteTemplate");
                if (SelectCreditNoteTemplate.name == "Personalizado")
                {
                    IsVisibleCreditNote = true;
                }
                else
                {
                    IsVisibleCreditNote = false;
                }
            }
        }
        #endregion

        #region DebitNoteTemplates
        ObservableCollection<TemplateStructure> debitNoteTemplates = null;
        public ObservableCollection<TemplateStructure> ListDebitNoteTemplates { get { return debitNoteTemplates; } set { debitNoteTemplates = value; OnPropertyChanged("ListDebitNoteTemplates"); } }
        public TemplateStructure selectDebitNoteTemplate;
        bool isVisibleDebitNote;
        public TemplateStructure SelectDebitNoteTemplate
        {
            get { return selectDebitNoteTemplate; }
            set
            {
                selectDebitNoteTemplate = value; OnPropertyChanged("SelectDebitNoteTemplate");
                if (SelectDebitNoteTemplate.name == "Personalizado")
                {
                    IsVisibleDebitNote = true;
                }
                else
                {
                    IsVisibleDebitNote = false;
                }
            }
        }
        #endregion

        #region ProformaTemplates
        ObservableCollection<TemplateStructure> proformaTemplates = null;
        public ObservableCollection<TemplateStructure> ListProformaTemplates { get { return proformaTemplates; } set { proformaTemplates = value; OnPropertyChanged("ListProformaTemplates"); } }
        public TemplateStructure selectProformaTemplate;
        bool isVisibleProforma;
        public TemplateStructure SelectProformaTemplate
        {
            get { return selectProformaTemplate; }
            set
            {
                selectProformaTemplate = value; OnPropertyChanged("SelectProformaTemplate");
                if (SelectProformaTemplate.name == "Personalizado")
                {
                    IsVisibleProforma = true;
                }
                else
                {
                    IsVisibleProforma = false;
                }
            }
        }
        #endregion


        /// <summary>
        /// Each visibility flag is driven only by its Select*Template setter. The constructor sets
        /// the flags to false before the pickers are restored.
        /// </summary>
        public bool IsVisibleInvoice
        {
            get { return isVisibleInvoice; }
            set
            {
                isVisibleInvoice = value;
                OnPropertyChanged(nameof(IsVisibleInvoice));
            }
        }
        public bool IsVisibleExportInvoice
        {
            get { return isVisibleExportInvoice; }
            set
            {
                isVisibleExportInvoice = value;
                OnPropertyChanged(nameof(IsVisibleExportInvoice));
            }
        }
        public bool IsVisibleTicket
        {
            get { return isVisibleTicket; }
            set
            {
                isVisibleTicket = value;
                OnPropertyChanged(nameof(IsVisibleTicket));
            }
        }
        public bool IsVisibleReceipt
        {
            get { return isVisibleReceipt; }
            set
            {
                isVisibleReceipt = value;
                OnPropertyChanged(nameof(IsVisibleReceipt));
            }
        }

        public bool IsVisibleCreditNote
        {
            get { return isVisibleCreditNote; }
            set
            {
                isVisibleCreditNote = value;
                OnPropertyChanged(nameof(IsVisibleCreditNote));
            }
        }

        public bool IsVisibleDebitNote
        {
            get { return isVisibleDebitNote; }
            set
            {
                isVisibleDebitNote = value;
                OnPropertyChanged(nameof(IsVisibleDebitNote));
            }
        }

        public bool IsVisibleProforma
        {
            get { return isVisibleProforma; }
            set
            {
                isVisibleProforma = value;
                OnPropertyChanged(nameof(IsVisibleProforma));
            }
        }
        #endregion
        /// <summary>
        /// Turned off while a save is running and turned back on along every path that finishes,
        /// whether it succeeds, returns early on a failed response or catches an exception.
        /// </summary>
        bool isEnabled = true;
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));

            }
        }
        #region Constructor
        /// <summary>
        /// Any exception is written to the console and the object is still returned, possibly
        /// without saveFormatCommand. SetPickersfromStorageOrDefault catches its own errors, so a
        /// failed lookup there does not reach this catch.
        /// </summary>
        public SettingsVM()
        {
            try
            {
                // Compares against three fixed strings that SavePrincipal writes. Any other value,
                // or no value at all, leaves all three checkboxes false.
                if (CrossSecureStorage.Current.GetValue("principalPage") == "Facturas")
                {
                    isCheckedInvoice = true;
                }
                if (CrossSecureStorage.Current.GetValue("principalPage") == "Tiquetes")
                {
                    isCheckedTicket = true;
                }
                if (CrossSecureStorage.Current.GetValue("principalPage") == "Proformas")
                {
                    isCheckedProforma = true;
                }

                // If "ciaFCL" is missing, Cia_id is null and the defaults below become just the
                // prefixes. For example, "Factura_" + null gives "Factura_".
                Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL");
                isEnabled = true;
                #region VisibleSettings
                // These are set through the fields before any picker is restored. The
                // Select*Template setters called later then set the real visibility and notify the
                // view.
                isVisibleInvoice = false;
                isVisibleExportInvoice = false;
                isVisibleTicket = false;
                isVisibleReceipt = false;
                isVisibleCreditNote = false;
                IsVisibleDebitNote = false;
                isVisibleProforma = false;
                #endregion
                // Default custom names, for example "Factura_12" when Cia_id is "12". They must be
                // in place before the restore step, which overwrites one only when storage holds a
                // custom name for that type.
                invoice = Invoice = "Factura_" + Cia_id;
                ticket = "Tiquete_" + Cia_id;
                receipt = "Recibo_" + Cia_id;
                creditNote = "NotaCredito_" + Cia_id;
                debitNote = "NotaDebito_" + Cia_id;
                proforma = "Proforma_" + Cia_id;
                // Order matters: the restore step searches the lists that GetAllPickers creates.
                // Run the other way round, the first lookup would hit a null list and the catch in
                // that method would show an error alert.
                GetAllPickers();
                SetPickersfromStorageOrDefault();
                // The command runs SaveFormatIntoLocalStorage as async void, so the command
                // returns before the save finishes.
                saveFormatCommand = new Command(SaveFormatIntoLocalStorage);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        #endregion


        #region Methods
        /// <summary>
        /// Rebuilds every list as new instances and replaces the old ones. Any selected template
        /// object from an earlier build is then no longer in the list, so the selection must be
        /// restored afterwards.
        /// </summary>
        private void GetAllPickers()
        {
            ListInvoiceTemplates = new ObservableCollection<TemplateStructure>() {
                new TemplateStructure(){  dataBaseName = "ReporteFactura2",        name = "Standar" },
                new TemplateStructure(){  dataBaseName = "ReporteFactura3",        name = "Plantilla 1" },
                new TemplateStructure(){  dataBaseName = "ReporteFactura4",        name = "Plantilla 2" },
                new TemplateStructure(){  dataBaseName = "ReporteFactura5",        name = "Plantilla 3" },
                new TemplateStructure(){  dataBaseName = "ReporteFactura6",        name = "Plantilla 4" },
                new TemplateStructure(){  dataBaseName = "ReporteFacturaPos",      name = "Punto de Venta" },
                new TemplateStructure(){  dataBaseName = "ReporteFacturaPersonalizado", name = "Personalizado" }
            };
            // Each entry is copied into a new object because GetValuesEntry overwrites
            // dataBaseName on the selected invoice entry. Without the copies, typing a custom
            // invoice name would also rename the export entry.
            ListExportInvoiceTemplates = new ObservableCollection<TemplateStructure>(ListInvoiceTemplates.Select(t => new TemplateStructure { dataBaseName = t.dataBaseName, name = t.name }));
            ListTicketTemplates = new ObservableCollection<TemplateStructure>() {
                new TemplateStructure(){  dataBaseName = "ReporteTiquetePos",      name = "Punto de Venta" },
                new TemplateStructure(){  dataBaseName = "ReporteTiquetePersonalizado", name = "Personalizado" }
            };

            ListReceiptTemplates = new ObservableCollection<TemplateStructure>() {
                new TemplateStructure(){  dataBaseName = "ReporteRecibo2",        name = "Standar" },
                new TemplateStructure(){  dataBaseName = "ReporteReciboPos",      name = "Punto de Venta" },
                new TemplateStructure(){  dataBaseName = "ReporteReciboPersonalizado", name = "Personalizado" }
            };

            ListCreditNoteTemplates = new ObservableCollection<TemplateStructure>() {
                new TemplateStructure(){  dataBaseName = "ReporteNotaCredito2",        name = "Standar" },
                new TemplateStructure(){  dataBaseName = "ReporteNotaCredito3",        name = "Plantilla 1" },
                new TemplateStructure(){  dataBaseName = "ReporteNotaCredito4",        name = "Plantilla 2" },
                new TemplateStructure(){  dataBaseName = "ReporteNotaCredito5",        name = "Plantilla 3" },
                new TemplateStructure(){  dataBaseName = "ReporteNotaCredito6",        name = "Plantilla 4" },
                new TemplateStructure(){  dataBaseName = "ReporteNotaCreditoPos",      name = "Punto de Venta" },
                new TemplateStructure(){  dataBaseName = "ReporteNotaCreditoPersonalizado", name = "Personalizado" }
            };

            ListDebitNoteTemplates = new ObservableCollection<TemplateStructure>() {
                new TemplateStructure(){  dataBaseName = "ReporteNotaDebito2",        name = "Standar" },
                new TemplateStructure(){  dataBaseName = "ReporteNotaDebito3",        name = "Plantilla 1" },
                new TemplateStructure(){  dataBaseName = "ReporteNotaDebito4",        name = "Plantilla 2" },
                new TemplateStructure(){  dataBaseName = "ReporteNotaDebito5",        name = "Plantilla 3" },
                new TemplateStructure(){  dataBaseName = "ReporteNotaDebito6",        name = "Plantilla 4" },
                new TemplateStructure(){  dataBaseName = "ReporteNotaDebitoPos",      name = "Punto de Venta" },
                new TemplateStructure(){  dataBaseName = "ReporteNotaDebitoPersonalizado", name = "Personalizado" }
            };

            ListProformaTemplates = new ObservableCollection<TemplateStructure>() {
                new TemplateStructure(){  dataBaseName = "ReporteProforma2",        name = "Standar" },
                new TemplateStructure(){  dataBaseName = "ReporteProforma3",        name = "Plantilla 1" },
                new TemplateStructure(){  dataBaseName = "ReporteProforma4",        name = "Plantilla 2" },
                new TemplateStructure(){  dataBaseName = "ReporteProforma5",        name = "Plantilla 3" },
                new TemplateStructure(){  dataBaseName = "ReporteProforma6",        name = "Plantilla 4" },
                new TemplateStructure(){  dataBaseName = "ReporteProformaPos",      name = "Punto de Venta" },
                new TemplateStructure(){  dataBaseName = "ReporteProformaPersonalizado", name = "Personalizado" }
            };
        }

        /// <summary>
        /// Failures surface only through the alert. The server configuration is stored as JSON under "ciaConfiguration".
        /// "ciaFCL" must hold a number.
        /// </summary>
        public async Task GetConfig()
        {
            // The loading overlay is disposed when the using block ends. The error alert is
            // awaited inside the block, so the overlay stays up until that alert is closed.
            using (UserDialogs.Instance.Loading(Languages.LoadingList, null, null, true, MaskType.Black))
            {
                try
                {
                    Configuration config = new Configuration();
                    // Both parses read "ciaFCL" again and not Cia_id. A missing or non-numeric
                    // value throws here and ends in the error alert.
                    config.Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL"));
                    string token = CrossSecureStorage.Current.GetValue("tokenFCL");
                    config.Token = token;
                    var response = await config.GetConfiguration(long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL")));
                    // Only response.Obj is serialized. The code does not check any success flag on
                    // the response first, so whatever Obj holds is written to "ciaConfiguration".
                    CrossSecureStorage.Current.SetValue("ciaConfiguration", Newtonsoft.Json.JsonConvert.SerializeObject(response.Obj));
                }
                catch (Exception)
                {
                    await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessageGettingData, Languages.Accept);
                }
            }
        }

        /// <summary>
        /// For each document type, looks up the template key stored in DataConfigation. If the key
        /// is one of the built-in ones, that entry is selected. Otherwise the "Personalizado" entry
        /// is selected and the stored key becomes the custom-name text. Every exception is
        /// swallowed, so a null DataConfigation leaves the selections made before the failing step
        /// and shows nothing.
        /// </summary>
        protected void SetPickersfromConfiguration()
        {
            try
            {
                // Example: plantillaFactura "ReporteFactura4" matches and selects "Plantilla 2". A
                // value such as "Factura_12" matches nothing, so the else branch selects
                // "Personalizado", sets Invoice to "Factura_12" and shows the entry.
                TemplateStructure response = ListInvoiceTemplates.FirstOrDefault(pt => pt.dataBaseName == DataConfigation.plantillaFactura);
                if (response != null)
                {
                    SelectInvoiceTemplate = ListInvoiceTemplates.FirstOrDefault(pt => pt.dataBaseName == DataConfigation.plantillaFactura);
                }
                else
                {
                    // The setter of the selected template runs first and shows the custom entry.
                    // The next line then fills that entry with the configured key.
                    SelectInvoiceTemplate = ListInvoiceTemplates.FirstOrDefault(pt => pt.dataBaseName == "ReporteFacturaPersonalizado");
                    Invoice = DataConfigation.plantillaFactura;
                }
                // The ticket, receipt, credit-note, debit-note and proforma blocks below repeat
                // the invoice lookup against their own lists and configuration fields.
                TemplateStructure response2 = ListTicketTemplates.FirstOrDefault(pt => pt.dataBaseName == DataConfigation.plantillaTiquete);
                if (response2 != null)
                {
                    SelectTicketTemplate = ListTicketTemplates.FirstOrDefault(pt => pt.dataBaseName == DataConfigation.plantillaTiquete);
                }
                else
                {
                    SelectTicketTemplate = ListTicketTemplates.FirstOrDefault(pt => pt.dataBaseName == "ReporteTiquetePersonalizado");
                    Ticket = DataConfigation.plantillaTiquete;

                }
                TemplateStructure response3 = ListReceiptTemplates.FirstOrDefault(pt => pt.dataBaseName == DataConfigation.plantillaRecibo);
                if (response3 != null)
                {
                    SelectReceiptTemplate = ListReceiptTemplates.FirstOrDefault(pt => pt.dataBaseName == DataConfigation.plantillaRecibo);
                }
                else
                {
                    SelectReceiptTemplate = ListReceiptTemplates.FirstOrDefault(pt => pt.dataBaseName == "ReporteReciboPersonalizado");
                    Receipt = DataConfigation.plantillaRecibo;
                }
                TemplateStructure response4 = ListCreditNoteTemplates.FirstOrDefault(pt => pt.dataBaseName == DataConfigation.plantillaNotaCredito);
                if (response4 != null)
                {
                    SelectCreditNoteTemplate = ListCreditNoteTemplates.FirstOrDefault(pt => pt.dataBaseName == DataConfigation.plantillaNotaCredito);
                }
                else
                {
                    SelectCreditNoteTemplate = ListCreditNoteTemplates.FirstOrDefault(pt => pt.dataBaseName == "ReporteNotaCreditoPersonalizado");
                    CreditNote = DataConfigation.plantillaNotaCredito;

                }
                TemplateStructure response5 = ListDebitNoteTemplates.FirstOrDefault(pt => pt.dataBaseName == DataConfigation.plantillaNotaDebito);
                if (response5 != null)
                {
                    SelectDebitNoteTemplate = ListDebitNoteTemplates.FirstOrDefault(pt => pt.dataBaseName == DataConfigation.plantillaNotaDebito);
                }
                else
                {
                    SelectDebitNoteTemplate = ListDebitNoteTemplates.FirstOrDefault(pt => pt.dataBaseName == "ReporteNotaDebitoPersonalizado");
                    DebitNote = DataConfigation.plantillaNotaDebito;
                }
                TemplateStructure response6 = ListProformaTemplates.FirstOrDefault(pt => pt.dataBaseName == DataConfigation.plantillaProforma);
                if (response6 != null)
                {
                    SelectProformaTemplate = ListProformaTemplates.FirstOrDefault(pt => pt.dataBaseName == DataConfigation.plantillaProforma);
                }
                else
                {
                    SelectProformaTemplate = ListProformaTemplates.FirstOrDefault(pt => pt.dataBaseName == "ReporteProformaPersonalizado");
                    Proforma = DataConfigation.plantillaProforma;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Posts the company format first and the template configuration second. It stops at the
        /// first failed response and returns to the previous page only when both succeed. Because
        /// it is async void, callers cannot await it or see its exceptions; everything inside is
        /// caught and shown as the generic error alert.
        /// </summary>
        protected async void SaveFormatCompany()
        {
            try
            {
                // Validation runs before the overlay and before IsEnabled changes. An invalid
                // entry shows its own alert and leaves the page unchanged.
                bool isValid = await ValidateDatatoFormat();
                if (isValid)
                {
                    using (UserDialogs.Instance.Loading(Languages.Edit, null, null, true, MaskType.Black))
                    {
                        IsEnabled = false;
                        // Uses DataCompany.Cia_id as the selected company and Cia_id as the
                        // signed-in company. DataCompany must be set or this line throws.
                        ModelEditFormat nFormat = new ModelEditFormat
                        {
                            cia_Id = Cia_id,
                            selectCia_Id = DataCompany.Cia_id,
                            logo = DataCompany.logo,
                        };

                        Company company = new Company()
                        {
                            Cia_id = long.Parse(Cia_id),
                            Token = CrossSecureStorage.Current.GetValue("tokenFCL"),
                        };
                        // Uses the token stored under "tokenFCL". A failed response returns inside
                        // the using block, so the overlay closes and PopAsync is skipped.
                        var response = await company.PostFormat<ModelEditFormat>(nFormat);
                        if (!response.Ok)
                        {
                            await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                            IsEnabled = true;
                            return;
                        }
                        else
                        {
                            Configuration configation = new Configuration()
                            {
                                Cia_id = long.Parse(Cia_id),
                                Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                            };
                            // Must run before SaveConfiguration: it puts the custom text into
                            // dataBaseName on every selected "Personalizado" template. Without it,
                            // the built-in placeholder keys would be sent instead of the custom
                            // names.
                            GetValuesEntry();
                            string lineExt = DataConfigation.colorLineExternal;
                            string lineInt = DataConfigation.colorLineInternal;
                            // Changes DataConfigation itself, so after this call the colours hold
                            // '%' where they held '#'. For example, "#FF0000" becomes "%FF0000". A
                            // second save finds no '#' left and sends the same values.
                            DataConfigation.colorLineExternal = lineExt.Replace("#", "%");
                            DataConfigation.colorLineInternal = lineInt.Replace("#", "%");
                            // Every Select*Template must be non-null here, including
                            // SelectExportInvoiceTemplate. A null one throws and ends in the
                            // generic error alert.
                            var response3 = await configation.SaveConfiguration(DataConfigation.colorLineExternal, DataConfigation.colorLineInternal, DataConfigation.configuracion_id, DataConfigation.emailReply, DataConfigation.Notaplantilla, SelectInvoiceTemplate.dataBaseName,
                                SelectExportInvoiceTemplate.dataBaseName, SelectCreditNoteTemplate.dataBaseName, SelectDebitNoteTemplate.dataBaseName, SelectProformaTemplate.dataBaseName, SelectReceiptTemplate.dataBaseName, SelectTicketTemplate.dataBaseName, DataCompany.Cia_id);
                            if (!response3.Ok)
                            {
                                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                                IsEnabled = true;
                                return;
                            }
                            else
                            {
                                // IsEnabled is restored before the success alert is awaited, while
                                // the overlay is still showing.
                                IsEnabled = true;
                                await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseEditCompanyFormat, Languages.Accept);
                            }
                        }
                    }
                    // Reached only when both requests succeed. Both failure branches return before
                    // this line, and an exception jumps to the catch.
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                IsEnabled = true;
            }
        }
        /// <summary>
        /// Overwrites dataBaseName on the selected list entry itself, not on a copy. After this
        /// call that entry keeps the typed name until GetAllPickers rebuilds the lists. Templates
        /// with any other name are left unchanged.
        /// </summary>
        void GetValuesEntry()
        {
            if (SelectInvoiceTemplate.name == "Personalizado")
            {
                SelectInvoiceTemplate.dataBaseName = Invoice;
            }
            if (SelectCreditNoteTemplate.name == "Personalizado")
            {
                SelectCreditNoteTemplate.dataBaseName = CreditNote;
            }
            if (SelectDebitNoteTemplate.name == "Personalizado")
            {
                SelectDebitNoteTemplate.dataBaseName = DebitNote;
            }
            if (SelectProformaTemplate.name == "Personalizado")
            {
                SelectProformaTemplate.dataBaseName = Proforma;
            }
            if (SelectReceiptTemplate.name == "Personalizado")
            {
                SelectReceiptTemplate.dataBaseName = Receipt;
            }
            if (SelectTicketTemplate.name == "Personalizado")
            {
                SelectTicketTemplate.dataBaseName = Ticket;
            }
        }
        /// <summary>
        /// Checks the six custom-name entries in a fixed order, shows the error for the first empty
        /// one and stops there. An entry is checked even when a built-in template is selected for
        /// its type, so clearing a hidden entry still blocks saving.
        /// </summary>
        async Task<bool> ValidateDatatoFormat()
        {
            // Only an exact empty string fails. A null entry passes this check.
            if (Invoice == "")
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorInvoice, Languages.Accept);
                return false;
            }
            if (Ticket == "")
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorTicket, Languages.Accept);
                return false;
            }
            if (Receipt == "")
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorReceipt, Languages.Accept);
                return false;
            }
            if (CreditNote == "")
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorCreditNote, Languages.Accept);
                return false;
            }
            if (DebitNote == "")
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorDebitNote, Languages.Accept);
                return false;
            }
            if (Proforma == "")
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorProforma, Languages.Accept);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes one "SelectedFormat*" key per document type. These are the keys that
        /// SetPickersfromStorageOrDefault reads on the next construction. Unlike GetValuesEntry, it
        /// leaves the list entries unchanged and does not navigate away.
        /// </summary>
        async void SaveFormatIntoLocalStorage()
        {
            try
            {
                bool isValid = await ValidateDatatoFormat();
                if (isValid)
                {
                    using (UserDialogs.Instance.Loading(Languages.Edit, null, null, true, MaskType.Black))
                    {
                        IsEnabled = false;
                        // A built-in template stores its key, for example "ReporteFactura3".
                        // "Personalizado" stores the typed text, for example "Factura_12", which
                        // on reload matches no entry and brings back the custom selection.
                        if (SelectInvoiceTemplate.name != "Personalizado")
                        {
                            CrossSecureStorage.Current.SetValue("SelectedFormatInvoice", SelectInvoiceTemplate.dataBaseName);
                        }
                        else
                        {
                            CrossSecureStorage.Current.SetValue("SelectedFormatInvoice", Invoice);
                        }
                        if (SelectCreditNoteTemplate.name != "Personalizado")
                        {
                            CrossSecureStorage.Current.SetValue("SelectedFormatCreditNote", SelectCreditNoteTemplate.dataBaseName);
                        }
                        else
                        {
                            CrossSecureStorage.Current.SetValue("SelectedFormatCreditNote", CreditNote);
                        }
                        if (SelectDebitNoteTemplate.name != "Personalizado")
                        {
                            CrossSecureStorage.Current.SetValue("SelectedFormatDebitNote", SelectDebitNoteTemplate.dataBaseName);
                        }
                        else
                        {
                            CrossSecureStorage.Current.SetValue("SelectedFormatDebitNote", DebitNote);
                        }
                        if (SelectProformaTemplate.name != "Personalizado")
                        {
                            CrossSecureStorage.Current.SetValue("SelectedFormatProforma", SelectProformaTemplate.dataBaseName);
                        }
                        else
                        {
                            CrossSecureStorage.Current.SetValue("SelectedFormatProforma", Proforma);
                        }
                        if (SelectReceiptTemplate.name != "Personalizado")
                        {
                            CrossSecureStorage.Current.SetValue("SelectedFormatReceipt", SelectReceiptTemplate.dataBaseName);
                        }
                        else
                        {
                            CrossSecureStorage.Current.SetValue("SelectedFormatReceipt", Receipt);
                        }
                        if (SelectTicketTemplate.name != "Personalizado")
                        {
                            CrossSecureStorage.Current.SetValue("SelectedFormatTicket", SelectTicketTemplate.dataBaseName);
                        }
                        else
                        {
                            CrossSecureStorage.Current.SetValue("SelectedFormatTicket", Ticket);
                        }
                        // IsEnabled goes back to true before the confirmation is awaited. If any
                        // Select*Template is null, the catch re-enables instead.
                        IsEnabled = true;
                        await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseEditCompanyFormat, Languages.Accept);

                    }
                }

            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                IsEnabled = true;
            }
        }


        /// <summary>
        /// Restores each picker from its "SelectedFormat*" key. A stored key that matches an entry
        /// selects it. Any other stored text selects "Personalizado" and fills the custom entry
        /// with that text. A missing key selects a default and writes that default back to storage,
        /// so the next run takes the stored path.
        /// </summary>
        void SetPickersfromStorageOrDefault()
        {
            try
            {
                #region Invoice
                // The ?? null has no effect, so only a missing key counts as absent. A stored
                // empty string is treated as a custom name and leaves the custom entry empty, and
                // ValidateDatatoFormat then blocks saving.
                string InvoiceSelected = CrossSecureStorage.Current.GetValue("SelectedFormatInvoice") ?? null;
                if (InvoiceSelected != null)
                {
                    // Matches on dataBaseName, the same value the save paths store for built-in
                    // templates. Example: "ReporteFactura5" selects "Plantilla 3".
                    TemplateStructure response = ListInvoiceTemplates.FirstOrDefault(pt => pt.dataBaseName == InvoiceSelected);
                    if (response != null)
                    {
                        SelectInvoiceTemplate = response;   
                    }
                    else
                    {
                        SelectInvoiceTemplate = ListInvoiceTemplates.FirstOrDefault(pt => pt.dataBaseName == "ReporteFacturaPersonalizado");
                        Invoice = InvoiceSelected;
                    }
                }
                else
                {
                    // With no stored key, "Standar" ("ReporteFactura2") is selected and persisted.
                    // Receipt, credit note, debit note and proforma use their own "2" keys the
                    // same way.
                    SelectInvoiceTemplate = ListInvoiceTemplates.FirstOrDefault(pt => pt.dataBaseName == "ReporteFactura2");
                    CrossSecureStorage.Current.SetValue("SelectedFormatInvoice", SelectInvoiceTemplate.dataBaseName);
                }
                #endregion

                #region Ticket
                string TicketSelected = CrossSecureStorage.Current.GetValue("SelectedFormatTicket") ?? null;

                if (TicketSelected != null)
                {
                    TemplateStructure response = ListTicketTemplates.FirstOrDefault(pt => pt.dataBaseName == TicketSelected);
                    if (response != null)
                    {
                        SelectTicketTemplate = response;
                    }
                    else
                    {
                        SelectTicketTemplate = ListTicketTemplates.FirstOrDefault(pt => pt.dataBaseName == "ReporteTiquetePersonalizado");
                        Ticket = TicketSelected;
                    }
                }
                else
                {
                    // Tickets have no "Standar" entry, so the point-of-sale key is the default
                    // here.
                    SelectTicketTemplate = ListTicketTemplates.FirstOrDefault(pt => pt.dataBaseName == "ReporteTiquetePos");
                    CrossSecureStorage.Current.SetValue("SelectedFormatTicket", SelectTicketTemplate.dataBaseName);
                }
                #endregion

                #region Receipt
                string ReceiptSelected = CrossSecureStorage.Current.GetValue("SelectedFormatReceipt") ?? null;
                if (ReceiptSelected != null)
                {
                    TemplateStructure response = ListReceiptTemplates.FirstOrDefault(pt => pt.dataBaseName == ReceiptSelected);
                    if (response != null)
                    {
                        SelectReceiptTemplate = response;
                    }
                    else
                    {
                        SelectReceiptTemplate = ListReceiptTemplates.FirstOrDefault(pt => pt.dataBaseName == "ReporteReciboPersonalizado");
                        Receipt = ReceiptSelected;
                    }
                }
                else
                {
                    SelectReceiptTemplate = ListReceiptTemplates.FirstOrDefault(pt => pt.dataBaseName == "ReporteRecibo2");
                    CrossSecureStorage.Current.SetValue("SelectedFormatReceipt", SelectReceiptTemplate.dataBaseName);
                }
                #endregion

                #region CreditNote
                string CreditNoteSelected = CrossSecureStorage.Current.GetValue("SelectedFormatCreditNote") ?? null;
                if (CreditNoteSelected != null)
                {
                    TemplateStructure response = ListCreditNoteTemplates.FirstOrDefault(pt => pt.dataBaseName == CreditNoteSelected);
                    if (response != null)
                    {
                        SelectCreditNoteTemplate = response;
                    }
                    else
                    {
                        SelectCreditNoteTemplate = ListCreditNoteTemplates.FirstOrDefault(pt => pt.dataBaseName == "ReporteNotaCreditoPersonalizado");
                        CreditNote = CreditNoteSelected;
                    }
                }
                else
                {
                    SelectCreditNoteTemplate = ListCreditNoteTemplates.FirstOrDefault(pt => pt.dataBaseName == "ReporteNotaCredito2");
                    CrossSecureStorage.Current.SetValue("SelectedFormatCreditNote", SelectCreditNoteTemplate.dataBaseName);
                }
                #endregion
                #region DebitNote
                string DebitNoteSelected = CrossSecureStorage.Current.GetValue("SelectedFormatDebitNote") ?? null;
                if (DebitNoteSelected != null)
                {
                    TemplateStructure response = ListDebitNoteTemplates.FirstOrDefault(pt => pt.dataBaseName == DebitNoteSelected);
                    if (response != null)
                    {
                        SelectDebitNoteTemplate = response;
                    }
                    else
                    {
                        SelectDebitNoteTemplate = ListDebitNoteTemplates.FirstOrDefault(pt => pt.dataBaseName == "ReporteNotaDebitoPersonalizado");
                        DebitNote = DebitNoteSelected;
                    }
                }
                else
                {
                    SelectDebitNoteTemplate = ListDebitNoteTemplates.FirstOrDefault(pt => pt.dataBaseName == "ReporteNotaDebito2");
                    CrossSecureStorage.Current.SetValue("SelectedFormatDebitNote", SelectDebitNoteTemplate.dataBaseName);
                }
                #endregion
                #region Proforma
                string ProformaSelected = CrossSecureStorage.Current.GetValue("SelectedFormatProforma") ?? null;
                if (ProformaSelected != null)
                {
                    TemplateStructure response = ListProformaTemplates.FirstOrDefault(pt => pt.dataBaseName == ProformaSelected);
                    if (response != null)
                    {
                        SelectProformaTemplate = response;
                    }
                    else
                    {
                        SelectProformaTemplate = ListProformaTemplates.FirstOrDefault(pt => pt.dataBaseName == "ReporteProformaPersonalizado");
                        Proforma = ProformaSelected;
                    }
                }
                else
                {
                    SelectProformaTemplate = ListProformaTemplates.FirstOrDefault(pt => pt.dataBaseName == "ReporteProforma2");
                    CrossSecureStorage.Current.SetValue("SelectedFormatProforma", SelectProformaTemplate.dataBaseName);
                }
                #endregion
            }
            catch (Exception)
            {
                // The alert is not awaited because this method is synchronous and runs from the
                // constructor. It is shown while construction carries on.
                Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, 
                                                                           Languages.Accept);
            }
        }

        /// <summary>
        /// Writes the value that the constructor maps to the three checkboxes. "0" means
        /// "Facturas", "1" means "Tiquetes" and "2" means "Proformas"; any other classId leaves
        /// storage unchanged. The current checkbox properties are not updated here.
        /// </summary>
        public void SavePrincipal(string classId)
        {
            if (classId == "0")
            {
                CrossSecureStorage.Current.SetValue("principalPage", "Facturas");
            }
            if (classId == "1")
            {
                CrossSecureStorage.Current.SetValue("principalPage", "Tiquetes");
            }
            if (classId == "2")
            {
                CrossSecureStorage.Current.SetValue("principalPage", "Proformas");
            }
        }
        /// <summary>
        /// "0" removes the key, so IsCheckedPos reads false. "1" stores a non-empty value, so it
        /// reads true. Any other classId changes nothing.
        /// </summary>
        public void SaveFormat(string classId)
        {
            if (classId == "0")
            {
                CrossSecureStorage.Current.DeleteKey("defaultFormart");
            }
            if (classId == "1")
            {
                CrossSecureStorage.Current.SetValue("defaultFormart", "Punto de Venta");
            }
        }

        #endregion
        #region PropertyChangedMethods
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null-conditional call makes raising safe when no view is subscribed. The name passed
        /// must match the property name for a binding to refresh.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
