/*
 * Builds and exposes the lists of reports a view shows, grouped by category, and starts report
 * generation for a chosen entry. The constructor reads the company id and a connection string from
 * secure storage, stores the category name and calls GetTypeReports, which picks that category's
 * entries and publishes them through the bindable Reports collection. GetReportsPagging instead
 * slices a fixed 21-entry catalog from GetReports into pages of five, replacing that same
 * collection and setting Records to the catalog size. GotoGenerateReport opens a popup for one
 * entry. The two async generation methods build a request object, map the chosen file type to its
 * content code, await the result and show an alert for success or failure.
 */
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// Class Reports ViewModel
    /// </summary>
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public class ReportsVM : INotifyPropertyChanged
    {
        /// <summary>
        /// The reports
        /// </summary>
        private ObservableCollection<Reports> reports = null;
        /// <summary>
        /// The notificatios
        /// </summary>
        private ObservableCollection<Reports> notificatios = null;
        /// <summary>
        /// The records
        /// </summary>
        private decimal records = 0;
        /// <summary>
        /// The type report
        /// </summary>
        private string typeReport;
        /// <summary>
        /// Gets or sets the cia identifier.
        /// </summary>
        /// <value>The cia identifier.</value>
        public string Cia_id { get; set; }
        /// <summary>
        /// Gets or sets the list reports.
        /// </summary>
        /// <value>The list reports.</value>
        public List<Reports> listReports { get; set; }
        /// <summary>
        /// Gets or sets the signal r conn.
        /// </summary>
        /// <value>The signal r conn.</value>
        public string signalRConn { get; set; }

        /// <summary>
        /// Gets or sets the reports.
        /// </summary>
        /// <value>The reports.</value>
        public ObservableCollection<Reports> Reports
        {
            // Views read the current list here. The collection is only ever replaced as a whole,
            // never edited in place, so every change goes through the setter and raises a
            // notification.
            get { return reports; }
            set
            {
                reports = value;
                // The field is assigned before the event is raised, so listeners that read the
                // property in their handler see the new collection.
                OnPropertyChanged(nameof(Reports));
            }
        }


        /// <summary>
        /// Gets or sets the list notificatios.
        /// </summary>
        /// <value>The list notificatios.</value>
        public ObservableCollection<Reports> ListNotificatios
        {
            // Backing field for ListNotificatios. Nothing in this class fills it; it only changes
            // when a caller sets the property.
            get { return notificatios; }
            set
            {
                notificatios = value;
                // The name is a literal string rather than nameof, so it must be kept equal to the
                // property name for bindings to refresh.
                OnPropertyChanged("ListNotificatios");
            }
        }

        /// <summary>
        /// Gets or sets the records.
        /// </summary>
        /// <value>The records.</value>
        public decimal Records
        {
            // Holds the size of the whole catalog, not the size of the current page;
            // GetReportsPagging sets it to 21.
            get { return records; }
            set
            {
                records = value;
                // Notifies after storing, the same order as the other setters.
                OnPropertyChanged(nameof(Records));
            }
        }


        /// <summary>
        /// Gets or sets the type report.
        /// </summary>
        /// <value>The type report.</value>
        public string TypeReport
        {
            // Category name the constructor stores; GetTypeReports compares it against the
            // localized category strings.
            get { return typeReport; }
            set
            {
                typeReport = value;
                // Setting the property only stores the value and notifies; it does not rebuild the
                // list, so GetTypeReports must be called again for a new category to take effect.
                OnPropertyChanged(nameof(TypeReport));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportsVM"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        public ReportsVM(string name = "")
        {
            // Kept as a string here and parsed to long only when a report is requested, so a
            // missing or non-numeric stored value surfaces there, inside the try block.
            Cia_id = Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("ciaFCL");
            // Assigns the field directly, so no change event fires during construction. This must
            // run before GetTypeReports, which reads the field to choose the category.
            typeReport = name;
            // Stored once and passed unchanged to every report generation call.
            signalRConn = Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("signalRConn");
            // Runs before the constructor returns, so Reports is already filled, possibly with an
            // empty collection, when a view first binds.
            GetTypeReports();

        }

        /// <summary>
        /// Gets the reports.
        /// </summary>
        /// <returns>List&lt;Reports&gt;.</returns>
        public List<Reports> GetReports()
        {
            // Each call builds 21 new objects. They differ only in reporte_nombre; every one
            // carries the same three extensions and content codes and leaves reporte_nombreshow
            // unset. Because the objects are new, numbering them during paging does not touch
            // objects handed out earlier.
            var listreports = new List<Reports>()
            {
                new Reports(){
                // reporte_nombre is the value the generation methods pass on as the report's name.
                // The same strings appear as reporte_nombre in GetTypeReports.
                reporte_nombre = "Listado de Clientes",
                reporte_extension_Xmls = "xls",
                reporte_extension_Word = "doc",
                reporte_extension_Pdf = "pdf",
                code_extension_Xmls = "vnd.ms-excel",
                code_extension_Word = "msword",
                code_extension_Pdf = "pdf"
                },
                new Reports(){
                reporte_nombre = "Listado de Productos",
                reporte_extension_Xmls = "xls",
                reporte_extension_Word = "doc",
                reporte_extension_Pdf = "pdf",
                code_extension_Xmls = "vnd.ms-excel",
                code_extension_Word = "msword",
                code_extension_Pdf = "pdf"
                },
                new Reports(){
                reporte_nombre = "Listado de Documentos",
                reporte_extension_Xmls = "xls",
                reporte_extension_Word = "doc",
                reporte_extension_Pdf = "pdf",
                code_extension_Xmls = "vnd.ms-excel",
                code_extension_Word = "msword",
                code_extension_Pdf = "pdf"
                },
                new Reports(){
                reporte_nombre = "Listado de Facturas de Compra",
                reporte_extension_Xmls = "xls",
                reporte_extension_Word = "doc",
                reporte_extension_Pdf = "pdf",
                code_extension_Xmls = "vnd.ms-excel",
                code_extension_Word = "msword",
                code_extension_Pdf = "pdf"
                },
                new Reports(){
                reporte_nombre = "Listado de Impuestos por Documento",
                reporte_extension_Xmls = "xls",
                reporte_extension_Word = "doc",
                reporte_extension_Pdf = "pdf",
                code_extension_Xmls = "vnd.ms-excel",
                code_extension_Word = "msword",
                code_extension_Pdf = "pdf"
                },
                new Reports(){
                reporte_nombre = "Ventas de Producto",
                reporte_extension_Xmls = "xls",
                reporte_extension_Word = "doc",
                reporte_extension_Pdf = "pdf",
                code_extension_Xmls = "vnd.ms-excel",
                code_extension_Word = "msword",
                code_extension_Pdf = "pdf"
                },
                new Reports(){
                reporte_nombre = "Ventas de Producto por Cliente",
                reporte_extension_Xmls = "xls",
                reporte_extension_Word = "doc",
                reporte_extension_Pdf = "pdf",
                code_extension_Xmls = "vnd.ms-excel",
                code_extension_Word = "msword",
                code_extension_Pdf = "pdf"
                },
                new Reports(){
                reporte_nombre = "Listado de Documentos por Cliente",
                reporte_extension_Xmls = "xls",
                reporte_extension_Word = "doc",
                reporte_extension_Pdf = "pdf",
                code_extension_Xmls = "vnd.ms-excel",
                code_extension_Word = "msword",
                code_extension_Pdf = "pdf"
                },
                new Reports(){
                reporte_nombre = "Ingresos por Cliente Resumido",
                reporte_extension_Xmls = "xls",
                reporte_extension_Word = "doc",
                reporte_extension_Pdf = "pdf",
                code_extension_Xmls = "vnd.ms-excel",
                code_extension_Word = "msword",
                code_extension_Pdf = "pdf"
                },
                new Reports(){
                reporte_nombre = "Listado de Documentos por Usuario",
                reporte_extension_Xmls = "xls",
                reporte_extension_Word = "doc",
                reporte_extension_Pdf = "pdf",
                code_extension_Xmls = "vnd.ms-excel",
                code_extension_Word = "msword",
                code_extension_Pdf = "pdf"
                },
                new Reports(){
                reporte_nombre = "Listado de Clientes con Saldo",
                reporte_extension_Xmls = "xls",
                reporte_extension_Word = "doc",
                reporte_extension_Pdf = "pdf",
                code_extension_Xmls = "vnd.ms-excel",
                code_extension_Word = "msword",
                code_extension_Pdf = "pdf"
                },
                new Reports(){
                reporte_nombre = "Estado de Cuenta por Cliente",
                reporte_extension_Xmls = "xls",
                reporte_extension_Word = "doc",
                reporte_extension_Pdf = "pdf",
                code_extension_Xmls = "vnd.ms-excel",
                code_extension_Word = "msword",
                code_extension_Pdf = "pdf"
                },
                new Reports(){
                reporte_nombre = "Análisis de Antiguedad de Saldos",
                reporte_extension_Xmls = "xls",
                reporte_extension_Word = "doc",
                reporte_extension_Pdf = "pdf",
                code_extension_Xmls = "vnd.ms-excel",
                code_extension_Word = "msword",
                code_extension_Pdf = "pdf"
                },
                new Reports(){
                reporte_nombre = "Listado de Vencimientos",
                reporte_extension_Xmls = "xls",
                reporte_extension_Word = "doc",
                reporte_extension_Pdf = "pdf",
                code_extension_Xmls = "vnd.ms-excel",
                code_extension_Word = "msword",
                code_extension_Pdf = "pdf"
                },
                new Reports(){
                reporte_nombre = "Tipos de Pago por Fecha",
                reporte_extension_Xmls = "xls",
                reporte_extension_Word = "doc",
                reporte_extension_Pdf = "pdf",
                code_extension_Xmls = "vnd.ms-excel",
                code_extension_Word = "msword",
                code_extension_Pdf = "pdf"
                },
                new Reports(){
                reporte_nombre = "Tipos de Pago por Usuario por Fecha",
                reporte_extension_Xmls = "xls",
                reporte_extension_Word = "doc",
                reporte_extension_Pdf = "pdf",
                code_extension_Xmls = "vnd.ms-excel",
                code_extension_Word = "msword",
                code_extension_Pdf = "pdf"
                },
                new Reports(){
                reporte_nombre = "Listado de Documentos Recepcionados",
                reporte_extension_Xmls = "xls",
                reporte_extension_Word = "doc",
                reporte_extension_Pdf = "pdf",
                code_extension_Xmls = "vnd.ms-excel",
                code_extension_Word = "msword",
                code_extension_Pdf = "pdf"
                },
                new Reports(){
                reporte_nombre ="Recepción de Documentos por Fecha",
                reporte_extension_Xmls = "xls",
                reporte_extension_Word = "doc",
                reporte_extension_Pdf = "pdf",
                code_extension_Xmls = "vnd.ms-excel",
                code_extension_Word = "msword",
                code_extension_Pdf = "pdf"
                },
                new Reports(){
                reporte_nombre = "Listado de Impuestos por Recepción",
                reporte_extension_Xmls = "xls",
                reporte_extension_Word = "doc",
                reporte_extension_Pdf = "pdf",
                code_extension_Xmls = "vnd.ms-excel",
                code_extension_Word = "msword",
                code_extension_Pdf = "pdf"
                },
                new Reports(){
                reporte_nombre ="Recepción de Documentos por Usuario",
                reporte_extension_Xmls = "xls",
                reporte_extension_Word = "doc",
                reporte_extension_Pdf = "pdf",
                code_extension_Xmls = "vnd.ms-excel",
                code_extension_Word = "msword",
                code_extension_Pdf = "pdf"
                },
                new Reports(){
                reporte_nombre = "Recepción de Documentos por Proveedor",
                reporte_extension_Xmls = "xls",
                reporte_extension_Word = "doc",
                reporte_extension_Pdf = "pdf",
                code_extension_Xmls = "vnd.ms-excel",
                code_extension_Word = "msword",
                code_extension_Pdf = "pdf"
                }
            };

            // The caller gets its own list, so adding to it or reordering it has no effect on
            // later calls.
            return listreports;
        }

        /// <summary>
        /// Gets the type reports.
        /// </summary>
        public void GetTypeReports()
        {

            // Each category is tested with its own if, not else-if. When the name matches none of
            // them, listReports keeps whatever it held before: null on the first call, or the list
            // from an earlier call or from outside.
            if (typeReport == Languages.Generals)
            {
                // General category with two entries. Each entry also fixes the extension and the
                // content code used for each of the three output types.
                listReports = new List<Reports>()
                {
                    new Reports(){
                    // reporte_nombreshow is the label meant for display, and reporte_nombre is
                    // what is sent when generating. In this category both are the same text.
                    reporte_nombreshow = "Listado de Clientes",
                    reporte_nombre = "Listado de Clientes",
                    reporte_extension_Xmls = "xls",
                    reporte_extension_Word = "doc",
                    reporte_extension_Pdf = "pdf",
                    code_extension_Xmls = "vnd.ms-excel",
                    code_extension_Word = "msword",
                    code_extension_Pdf = "pdf"
                    },
                     new Reports(){
                    reporte_nombreshow = "Listado de Productos",
                    reporte_nombre = "Listado de Productos",
                    reporte_extension_Xmls = "xls",
                    reporte_extension_Word = "doc",
                    reporte_extension_Pdf = "pdf",
                    code_extension_Xmls = "vnd.ms-excel",
                    code_extension_Word = "msword",
                    code_extension_Pdf = "pdf"
                    },
                };
            }
            // Income category. It comes after the general check, so if both conditions were true
            // this assignment would replace the earlier one.
            if (typeReport == Languages.Incomes)
            {
                // Nine entries. Some have a shorter label than the name they send.
                listReports = new List<Reports>()
                {
                     new Reports(){
                    // For example, the sixth entry below shows "Documentos por Usuario" but sends
                    // "Listado de Documentos por Usuario".
                    reporte_nombreshow = "Listado de Documentos",
                    reporte_nombre = "Listado de Documentos",
                    reporte_extension_Xmls = "xls",
                    reporte_extension_Word = "doc",
                    reporte_extension_Pdf = "pdf",
                    code_extension_Xmls = "vnd.ms-excel",
                    code_extension_Word = "msword",
                    code_extension_Pdf = "pdf"
                    },
                    new Reports(){
                    reporte_nombreshow = "Ventas de Producto",
                    reporte_nombre = "Ventas de Producto",
                    reporte_extension_Xmls = "xls",
                    reporte_extension_Word = "doc",
                    reporte_extension_Pdf = "pdf",
                    code_extension_Xmls = "vnd.ms-excel",
                    code_extension_Word = "msword",
                    code_extension_Pdf = "pdf"
                    },
                     new Reports(){
                    reporte_nombreshow = "Ventas de Producto por Cliente",
                    reporte_nombre = "Ventas de Producto por Cliente",
                    reporte_extension_Xmls = "xls",
                    reporte_extension_Word = "doc",
                    reporte_extension_Pdf = "pdf",
                    code_extension_Xmls = "vnd.ms-excel",
                    code_extension_Word = "msword",
                    code_extension_Pdf = "pdf"
                    },
                     new Reports(){
                    reporte_nombreshow = "Ingresos por Cliente Resumido",
                    reporte_nombre = "Ingresos por Cliente Resumido",
                    reporte_extension_Xmls = "xls",
                    reporte_extension_Word = "doc",
                    reporte_extension_Pdf = "pdf",
                    code_extension_Xmls = "vnd.ms-excel",
                    code_extension_Word = "msword",
                    code_extension_Pdf = "pdf"
                    },
                    new Reports(){
                    reporte_nombreshow = "Listado de Documentos por Cliente",
                    reporte_nombre = "Listado de Documentos por Cliente",
                    reporte_extension_Xmls = "xls",
                    reporte_extension_Word = "doc",
                    reporte_extension_Pdf = "pdf",
                    code_extension_Xmls = "vnd.ms-excel",
                    code_extension_Word = "msword",
                    code_extension_Pdf = "pdf"
                    },
                    new Reports(){
                    reporte_nombreshow = "Documentos por Usuario",
                    reporte_nombre = "Listado de Documentos por Usuario",
                    reporte_extension_Xmls = "xls",
                    reporte_extension_Word = "doc",
                    reporte_extension_Pdf = "pdf",
                    code_extension_Xmls = "vnd.ms-excel",
                    code_extension_Word = "msword",
                    code_extension_Pdf = "pdf"
                    },
                     new Reports(){
                    reporte_nombreshow = "Impuestos por Documento",
                    reporte_nombre = "Listado de Impuestos por Documento",
                    reporte_extension_Xmls = "xls",
                    reporte_extension_Word = "doc",
                    reporte_extension_Pdf = "pdf",
                    code_extension_Xmls = "vnd.ms-excel",
                    code_extension_Word = "msword",
                    code_extension_Pdf = "pdf"
                    },
                      new Reports(){
                    reporte_nombreshow = "Tipos de Pago por Fecha",
                    reporte_nombre = "Tipos de Pago por Fecha",
                    reporte_extension_Xmls = "xls",
                    reporte_extension_Word = "doc",
                    reporte_extension_Pdf = "pdf",
                    code_extension_Xmls = "vnd.ms-excel",
                    code_extension_Word = "msword",
                    code_extension_Pdf = "pdf"
                    },
                    new Reports(){
                    reporte_nombreshow = "Tipos de Pago por Usuario",
                    reporte_nombre = "Tipos de Pago por Usuario por Fecha",
                    reporte_extension_Xmls = "xls",
                    reporte_extension_Word = "doc",
                    reporte_extension_Pdf = "pdf",
                    code_extension_Xmls = "vnd.ms-excel",
                    code_extension_Word = "msword",
                    code_extension_Pdf = "pdf"
                    },
                };
            }
            // Accounts-receivable category.
            if (typeReport == Languages.AccountsReceivable)
            {
                // Four entries, each with the same label and name.
                listReports = new List<Reports>()
                {
                    new Reports(){
                    // Every content code in these lists matches the one GetReports uses for the
                    // same name, so either source gives the same extension-to-code mapping.
                    reporte_nombreshow = "Listado de Clientes con Saldo",
                    reporte_nombre = "Listado de Clientes con Saldo",
                    reporte_extension_Xmls = "xls",
                    reporte_extension_Word = "doc",
                    reporte_extension_Pdf = "pdf",
                    code_extension_Xmls = "vnd.ms-excel",
                    code_extension_Word = "msword",
                    code_extension_Pdf = "pdf"
                    },
                     new Reports(){
                    reporte_nombreshow = "Listado de Vencimientos",
                    reporte_nombre = "Listado de Vencimientos",
                    reporte_extension_Xmls = "xls",
                    reporte_extension_Word = "doc",
                    reporte_extension_Pdf = "pdf",
                    code_extension_Xmls = "vnd.ms-excel",
                    code_extension_Word = "msword",
                    code_extension_Pdf = "pdf"
                    },
                     new Reports(){
                    reporte_nombreshow = "Estado de Cuenta por Cliente",
                    reporte_nombre = "Estado de Cuenta por Cliente",
                    reporte_extension_Xmls = "xls",
                    reporte_extension_Word = "doc",
                    reporte_extension_Pdf = "pdf",
                    code_extension_Xmls = "vnd.ms-excel",
                    code_extension_Word = "msword",
                    code_extension_Pdf = "pdf"
                    },
                     new Reports(){
                    reporte_nombreshow = "Análisis de Antiguedad de Saldos",
                    reporte_nombre = "Análisis de Antiguedad de Saldos",
                    reporte_extension_Xmls = "xls",
                    reporte_extension_Word = "doc",
                    reporte_extension_Pdf = "pdf",
                    code_extension_Xmls = "vnd.ms-excel",
                    code_extension_Word = "msword",
                    code_extension_Pdf = "pdf"
                    },
                };
            }
            // Expenses category; the last of the four independent checks.
            if (typeReport == Languages.Expenses)
            {
                // Six entries. Five use shortened labels; "Listado de Facturas de Compra" keeps
                // its full name.
                listReports = new List<Reports>()
                {
                     new Reports(){
                    // Only the label is shortened. The full name "Listado de Documentos
                    // Recepcionados" is still the value passed to the generator.
                    reporte_nombreshow = "Documentos Recepcionados",
                    reporte_nombre = "Listado de Documentos Recepcionados",
                    reporte_extension_Xmls = "xls",
                    reporte_extension_Word = "doc",
                    reporte_extension_Pdf = "pdf",
                    code_extension_Xmls = "vnd.ms-excel",
                    code_extension_Word = "msword",
                    code_extension_Pdf = "pdf"
                    },
                    new Reports(){
                    reporte_nombreshow = "Impuestos por Recepción",
                    reporte_nombre =  "Listado de Impuestos por Recepción",
                    reporte_extension_Xmls = "xls",
                    reporte_extension_Word = "doc",
                    reporte_extension_Pdf = "pdf",
                    code_extension_Xmls = "vnd.ms-excel",
                    code_extension_Word = "msword",
                    code_extension_Pdf = "pdf"
                    },
                     new Reports(){
                    reporte_nombreshow = "Recepciones por Fecha",
                    reporte_nombre =  "Recepción de Documentos por Fecha",
                    reporte_extension_Xmls = "xls",
                    reporte_extension_Word = "doc",
                    reporte_extension_Pdf = "pdf",
                    code_extension_Xmls = "vnd.ms-excel",
                    code_extension_Word = "msword",
                    code_extension_Pdf = "pdf"
                    },
                     new Reports(){
                    reporte_nombreshow = "Recepciones por Usuario",
                    reporte_nombre =  "Recepción de Documentos por Usuario",
                    reporte_extension_Xmls = "xls",
                    reporte_extension_Word = "doc",
                    reporte_extension_Pdf = "pdf",
                    code_extension_Xmls = "vnd.ms-excel",
                    code_extension_Word = "msword",
                    code_extension_Pdf = "pdf"
                    },
                     new Reports(){
                    reporte_nombreshow = "Recepciones por Proveedor",
                    reporte_nombre =  "Recepción de Documentos por Proveedor",
                    reporte_extension_Xmls = "xls",
                    reporte_extension_Word = "doc",
                    reporte_extension_Pdf = "pdf",
                    code_extension_Xmls = "vnd.ms-excel",
                    code_extension_Word = "msword",
                    code_extension_Pdf = "pdf"
                    },
                      new Reports(){
                    reporte_nombreshow = "Listado de Facturas de Compra",
                    reporte_nombre = "Listado de Facturas de Compra",
                    reporte_extension_Xmls = "xls",
                    reporte_extension_Word = "doc",
                    reporte_extension_Pdf = "pdf",
                    code_extension_Xmls = "vnd.ms-excel",
                    code_extension_Word = "msword",
                    code_extension_Pdf = "pdf"
                    },
                };
            }

            // Turns the no-match case into an empty list, so the numbering step and the
            // ObservableCollection constructor, which throws on null, always get a list.
            listReports = listReports ?? new List<Reports>();
            // The counter is captured by the lambda below and goes up once per entry.
            int count = 0;
            // All is used as a loop. The lambda always returns true, so All never stops early and
            // every entry gets a number. For the general category the two entries get Button_id 0
            // and 1.
            listReports.All(x => { x.Button_id = count++; return true; });
            // The new collection copies the list's items. Later changes to listReports itself,
            // such as adding entries, do not show in Reports until this method runs again.
            Reports = new ObservableCollection<Reports>(listReports);
        }
        /// <summary>
        /// Gotoes the generate report.
        /// </summary>
        /// <param name="report">The report.</param>
        public async void GotoGenerateReport(Reports report)
        {
            // The popup page receives the same Reports object, so changes the page makes to it are
            // visible through this view model's lists.
            var newpage = new GenerateReportsPage(report);
            // Pushes onto the navigation of whatever page is the application's main page at call
            // time. Being async void, the caller cannot await this, and the call returns at this
            // await.
            await Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(Application.Current.MainPage.Navigation, newpage);
        }
        /// <summary>
        /// Gets the reports pagging.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>ObservableCollection&lt;Reports&gt;.</returns>
        public ObservableCollection<Reports> GetReportsPagging(int index)
        {
            // Paging always works over the full 21-entry catalog, whatever category the
            // constructor was given.
            List<Reports> list = GetReports();
            List<Reports> templist = new List<Reports>();
            // r is the first index taken. After the branch below, index becomes the exclusive end.
            var r = 0;
            // Zero means the first page, items 0 to 4. No clamp is needed because the catalog
            // always has more than five entries.
            if (index == 0)
            {
                index = 5;
            }
            else
            {
                // Any other value is treated as the starting offset, not as a page number.
                r = index;
                // Pages are five wide. With index 5, r is 5 and the end is 10, so items 5 to 9 are
                // taken.
                index = index + 5;
                // Keeps the last page inside the list. With index 20 the end would be 25, so it is
                // cut to 21 and only item 20 is taken.
                if (index > list.Count)
                {
                    index = list.Count;
                }
            }
            // If the offset is at or past the end, for example 25, the end is clamped to 21, which
            // is below r, so the loop does not run and the page is empty.
            for (int i = r; i < index; i++)
            {
                // Adds the catalog's own objects, so the numbering below changes the objects from
                // this call's GetReports list.
                templist.Add(list[i]);
            }
            int counter = 0;
            // Numbering restarts at zero on every page, so Button_id is a position within the
            // page, not within the catalog.
            templist.All(x => { x.Button_id = counter++; return true; });
            // Replaces whatever GetTypeReports had published, so the view shows the page from now
            // on.
            Reports = new ObservableCollection<Reports>(templist);
            // Always 21 here, regardless of which page was asked for.
            Records = list.Count;
            // Returns the same instance the property now holds, so callers and bindings share one
            // collection.
            return Reports;
        }

        /// <summary>
        /// Gets the report list custumer.
        /// </summary>
        /// <param name="dataReport">The data report.</param>
        /// <param name="type">The type.</param>
        public async void GetReportListCustumer(Reports dataReport, string type)
        {
            // The whole body is inside try because the method is async void. Failures here, such
            // as a bad company id or a thrown service call, become an alert instead of escaping to
            // the caller.
            try
            {
                // The loading indicator is disposed when the using block ends. The alerts below
                // are awaited inside it, so the indicator stays up until the user dismisses them.
                // On the exception path it is already gone before the catch alert appears.
                using (Acr.UserDialogs.UserDialogs.Instance.Loading(Languages.GeneratingDocument))
                {
                    // A separate Reports object carries only the company id and token for the
                    // request. long.Parse throws when the stored company id is missing or not
                    // numeric, which sends control to the catch block.
                    var reports = new Reports()
                    {
                        Cia_id = long.Parse(Cia_id),
                        Token = Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("tokenFCL")
                    };
                    // Starts empty, so a type other than the three handled ones passes an empty
                    // code to the generator.
                    string code = string.Empty;
                    // Example: type "xls" gives "vnd.ms-excel" for every entry built in this
                    // class.
                    if (type == "xls") { code = dataReport.code_extension_Xmls; }
                    // Type "doc" gives "msword".
                    if (type == "doc") { code = dataReport.code_extension_Word; }
                    // Type "pdf" gives "pdf". The checks are independent, but at most one can
                    // match a given string.
                    if (type == "pdf") { code = dataReport.code_extension_Pdf; }

                    // Sends the entry's reporte_nombre, not its display label, together with the
                    // raw type, the mapped code and the stored connection string. The outcome
                    // comes back as a bool.
                    bool result = await reports.GetReportListadoClientes(dataReport.reporte_nombre, type, code, signalRConn);
                    // A false result is reported without an exception, so both outcomes keep the
                    // user informed while the loading indicator is still up.
                    if (result)
                    {
                        // The message joins the localized prefix, the entry's nameCompleted, the
                        // file type and a localized suffix, with no separators added here.
                        await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.Generated + dataReport.nameCompleted + type + Languages.ReportMessage, Languages.Accept);
                    }
                    else
                    {
                        // The failure text has the same shape but uses the error prefix and ends
                        // with "*".
                        await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorGenerated + dataReport.nameCompleted + type + "*", Languages.Accept);
                    }
                }
            }
            catch (Exception)
            {
                // Same text as the false-result alert, so the user cannot tell a thrown error from
                // a refused request.
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorGenerated + dataReport.nameCompleted + type + "*", Languages.Accept);
            }
        }
        /// <summary>
        /// Gets the report list product.
        /// </summary>
        /// <param name="dataReport">The data report.</param>
        /// <param name="type">The type.</param>
        public async void GetReportListProduct(Reports dataReport, string type)
        {
            // Same structure as GetReportListCustumer; only the generation call differs.
            try
            {
                // As above, the indicator stays up until the awaited alerts inside the block are
                // dismissed.
                using (Acr.UserDialogs.UserDialogs.Instance.Loading(Languages.GeneratingDocument))
                {
                    // The request object again needs a numeric stored company id; otherwise the
                    // parse throws and the catch alert is shown.
                    var reports = new Reports()
                    {
                        Cia_id = long.Parse(Cia_id),
                        Token = Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("tokenFCL")
                    };
                    // An unhandled type leaves the code empty.
                    string code = string.Empty;
                    // "xls" maps to the entry's Excel code.
                    if (type == "xls") { code = dataReport.code_extension_Xmls; }
                    // "doc" maps to the entry's Word code.
                    if (type == "doc") { code = dataReport.code_extension_Word; }
                    // "pdf" maps to the entry's PDF code.
                    if (type == "pdf") { code = dataReport.code_extension_Pdf; }

                    // The only line that differs from the customer method: this calls the
                    // product-listing generator with the same four arguments.
                    bool result = await reports.GetReportListadoProductos(dataReport.reporte_nombre, type, code, signalRConn);
                    // The bool decides between the success and failure alerts.
                    if (result)
                    {
                        // Success text built exactly as in the customer method.
                        await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.Generated + dataReport.nameCompleted + type + Languages.ReportMessage, Languages.Accept);
                    }
                    else
                    {
                        // Failure text ends with "*", matching the catch path.
                        await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorGenerated + dataReport.nameCompleted + type + "*", Languages.Accept);
                    }
                }
            }
            catch (Exception)
            {
                // Reached for any exception in the block, including the company id parse.
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorGenerated + dataReport.nameCompleted + type + "*", Languages.Accept);
            }
        }
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="name">The name.</param>
        void OnPropertyChanged(string name)
        {
            // The null-conditional call makes this a no-op when nothing has subscribed, which is
            // the case during construction.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
