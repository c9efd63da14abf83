/*
 * Serves two pages that share secure storage as their only channel. On the search page, Find
 * checks the input, clears a fixed set of keys and asks the server for the invoice or ticket. It
 * then writes the document, customer, currency and rate, and then either the balance (receipt) or
 * the lines and totals (note), before it pushes the next page. An instance built when
 * "getDocument" is stored and the type is not "RC" acts as the note form. Its constructor calls
 * Start, which first calls ExecuteRefreshCommand to load the stored values and then loads the
 * payment and warehouse pickers. SaveDocument builds the header and lines from that state and
 * posts them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Acr.UserDialogs;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// Two roles: the search page CreateCreditNote, which finds the invoice or ticket a note or
    /// receipt (type "NC", "ND" or "RC") is made for and opens its form; and the note form
    /// CreateCreditNotePage, filled from the document found ("getDocument") through the same
    /// storage keys the line editor (DetalleProductoVM) and the other-charges popup update.
    /// </summary>
    public class CrearNotaCreditoVM : INotifyPropertyChanged
    {
        /// <summary>
        /// The type is one of "NC", "ND" or "RC". It is sent both to the server lookup and as the
        /// header's tipo when saving.
        /// </summary>
        protected readonly string type;
        /// <summary>
        /// This is the document read from "getDocument" in the constructor. It stays null for
        /// receipts or when nothing is stored, and then the header's branch, terminal and series
        /// ids are null and its invoice id is 0.
        /// </summary>
        Factura reference;
        /// <summary>
        /// The list starts empty, so SaveDocument rejects a save until a refresh loads stored
        /// lines.
        /// </summary>
        public List<Producto> listproducts = new List<Producto>();
        public decimal typeChangeCalculate = 1;
        /// <summary>
        /// These totals are in colones, read from storage; the Show properties hold them divided by
        /// the rate.
        /// </summary>
        public decimal discountTotal;
        public decimal subTotal;
        public decimal taxeTotal;
        public decimal ivaDevuelto;
        public decimal otherCharges;
        public decimal totalDocument;

        #region Search
        /// <summary>
        /// These are set once in the constructor and never announced to the view.
        /// </summary>
        public string Title { get; set; }
        public bool IsCreditNote { get; set; }
        public bool IsDebitNote { get; set; }
        public bool IsReceipt { get; set; }
        public ObservableCollection<TipoDocumento> TypeDocument { get; set; }

        string numberDocument;
        public string NumberDocument
        {
            get => numberDocument;
            set
            {
                numberDocument = value;
                OnPropertyChanged("NumberDocument");
            }
        }

        TipoDocumento selectedTypeDocument;
        public TipoDocumento SelectedTypeDocument
        {
            get => selectedTypeDocument;
            set
            {
                selectedTypeDocument = value;
                OnPropertyChanged("SelectedTypeDocument");
            }
        }

        string comment;
        public string Comment
        {
            get => comment;
            set
            {
                comment = value;
                OnPropertyChanged("Comment");
            }
        }

        public Command FindDocument { get; set; }
        #endregion

        #region Form
        public Command refreshCommand { get; set; }
        public Command saveDocumentCommand { get; set; }

        bool isRefreshing;
        public bool IsRefreshing
        {
            get => isRefreshing;
            set
            {
                isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }

        string NameCustomer;
        public string nameCustomer
        {
            get => NameCustomer;
            set
            {
                NameCustomer = value;
                OnPropertyChanged("nameCustomer");
            }
        }

        string name;
        public string Name
        {
            get => name;
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        string email;
        public string Email
        {
            get => email;
            set
            {
                email = value;
                OnPropertyChanged("Email");
            }
        }

        string id;
        public string Id
        {
            get => id;
            set
            {
                id = value;
                OnPropertyChanged("Id");
            }
        }

        string Observation;
        public string observation
        {
            get => Observation;
            set
            {
                Observation = value;
                OnPropertyChanged("observation");
            }
        }

        /// <summary>
        /// TypesId builds a new collection, so each instance owns its own list of id types.
        /// </summary>
        public ObservableCollection<TipoId> ListTypeId { get; set; } = TypesId();

        TipoId selectTypeId;
        public TipoId SelectTypeId
        {
            get => selectTypeId;
            set
            {
                selectTypeId = value;
                OnPropertyChanged("SelectTypeId");
            }
        }

        ObservableCollection<FormaDePago> methodPayment;
        public ObservableCollection<FormaDePago> MethodPayment
        {
            get => methodPayment;
            set
            {
                methodPayment = value;
                OnPropertyChanged("MethodPayment");
            }
        }

        FormaDePago selectedMethodPayment;
        /// <summary>
        /// Stored as "tipoPago": the line editor returns VAT on card payments.
        /// </summary>
        public FormaDePago SelectedMethodPayment
        {
            get => selectedMethodPayment;
            set
            {
                selectedMethodPayment = value;
                OnPropertyChanged("SelectedMethodPayment");
                // The value is stored with no null check; a null selection is serialized as the
                // text "null".
                CrossSecureStorage.Current.SetValue("tipoPago", JsonConvert.SerializeObject(value));
            }
        }

        List<Bodega> listStorage;
        public List<Bodega> ListStorage
        {
            get => listStorage;
            set
            {
                listStorage = value;
                OnPropertyChanged("ListStorage");
            }
        }

        Bodega bodegaSelect;
        public Bodega BodegaSelect
        {
            get => bodegaSelect;
            set
            {
                bodegaSelect = value;
                OnPropertyChanged("BodegaSelect");
            }
        }

        /// <summary>
        /// This auto-property raises nothing itself, so Start announces it by hand.
        /// </summary>
        public bool AfectaInventarios { get; set; }

        ObservableCollection<Producto> listInvoicesProducts;
        public ObservableCollection<Producto> ListInvoicesProducts
        {
            get => listInvoicesProducts;
            set
            {
                listInvoicesProducts = value;
                OnPropertyChanged("ListInvoicesProducts");
            }
        }

        /// <summary>
        /// 135 is the height for one line. ExecuteRefreshCommand adds 45 for each further line.
        /// </summary>
        int sizeRowProduct = 135;
        public int SizeRowProduct
        {
            get => sizeRowProduct;
            set
            {
                sizeRowProduct = value;
                OnPropertyChanged("SizeRowProduct");
            }
        }

        // Amounts are kept in colones and shown in the document's currency.
        decimal SubTotalShow, DiscountTotalShow, TaxeTotalShow, IvaDevueltoShow, OtherChargesShow, TotalDocumentShow;
        public decimal subTotalShow
        {
            get => SubTotalShow;
            set
            {
                SubTotalShow = value;
                OnPropertyChanged("subTotalShow");
            }
        }
        public decimal discountTotalShow
        {
            get => DiscountTotalShow;
            set
            {
                DiscountTotalShow = value;
                OnPropertyChanged("discountTotalShow");
            }
        }
        public decimal taxeTotalShow
        {
            get => TaxeTotalShow;
            set
            {
                TaxeTotalShow = value;
                OnPropertyChanged("taxeTotalShow");
            }
        }
        public decimal ivaDevueltoShow
        {
            get => IvaDevueltoShow;
            set
            {
                IvaDevueltoShow = value;
                OnPropertyChanged("ivaDevueltoShow");
            }
        }
        public decimal otherChargesShow
        {
            get => OtherChargesShow;
            set
            {
                OtherChargesShow = value;
                OnPropertyChanged("otherChargesShow");
            }
        }
        public decimal totalDocumentShow
        {
            get => TotalDocumentShow;
            set
            {
                TotalDocumentShow = value;
                OnPropertyChanged("totalDocumentShow");
            }
        }
        #endregion

        /// <summary>
        /// name is the title (Languages.CreditNote, DebitNote or Receipt). A number and document
        /// kind stored by the document detail ("numberDocument", "TipoDocumento") fill the search.
        /// </summary>
        public CrearNotaCreditoVM(string name, string type)
        {
            Title = name;
            this.type = type;
            // Exactly one flag is true for "NC", "ND" or "RC"; any other code leaves all three
            // false.
            IsCreditNote = type == "NC";
            IsDebitNote = type == "ND";
            IsReceipt = type == "RC";
            // The lists come out as: "NC" offers FC, TQ and 99, "ND" offers FC and TQ, and "RC"
            // offers only FC.
            TypeDocument = new ObservableCollection<TipoDocumento> { new TipoDocumento { id = "FC", descripcion = Languages.Invoice } };
            if (!IsReceipt)
            {
                TypeDocument.Add(new TipoDocumento { id = "TQ", descripcion = Languages.Ticket });
            }
            if (IsCreditNote)
            {
                // A special credit note refers to a document that is not in the system.
                TypeDocument.Add(new TipoDocumento { id = "99", descripcion = Resources.Resource.OtherDocumentType });
            }
            NumberDocument = CrossSecureStorage.Current.GetValue("numberDocument");
            // If the stored kind is not offered for this type, for example "99" stored but the
            // type is "ND", the first entry, "FC", is selected.
            SelectedTypeDocument = TypeDocument.FirstOrDefault(t => t.id == CrossSecureStorage.Current.GetValue("TipoDocumento")) ?? TypeDocument[0];
            FindDocument = new Command(Find);
            refreshCommand = new Command(ExecuteRefreshCommand);
            saveDocumentCommand = new Command(SaveDocument);
            // The instance becomes the note form only when it is not a receipt and a looked-up
            // document is stored.
            if (!IsReceipt && !string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("getDocument")))
            {
                reference = JsonConvert.DeserializeObject<Factura>(CrossSecureStorage.Current.GetValue("getDocument"));
                // The payment id comes from the document's first payment entry. When there is
                // none, Start falls back to the first payment method.
                Start(reference.doc_facturaFormaPago?.FirstOrDefault()?.formaPago_id);
            }
        }

        /// <summary>
        /// These are the four identification kinds with zero-padded two-digit ids;
        /// ExecuteRefreshCommand pads stored values to match them.
        /// </summary>
        internal static ObservableCollection<TipoId> TypesId() => new ObservableCollection<TipoId>
        {
            new TipoId { id = "01", name = "Cédula Física" },
            new TipoId { id = "02", name = "Cédula Jurídica" },
            new TipoId { id = "03", name = "DIMEX" },
            new TipoId { id = "04", name = "NITE" }
        };

        static string Key(string key) => CrossSecureStorage.Current.GetValue(key);

        /// <summary>
        /// A missing or empty key reads as 0. Otherwise Convert.ToDecimal parses with the current
        /// culture, and text that is not a number throws, which the callers' catch blocks handle.
        /// </summary>
        static decimal Stored(string key) => string.IsNullOrEmpty(Key(key)) ? 0 : Convert.ToDecimal(Key(key));

        /// <summary>
        /// Looks the document up and leaves what its form reads in storage: the document, the
        /// customer, the currency and, for a note, its lines and totals; for a receipt, the balance.
        /// </summary>
        async void Find()
        {
            // Only kind "99" may go on with an empty number.
            if (string.IsNullOrWhiteSpace(NumberDocument) && SelectedTypeDocument.id != "99")
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorInvoiceNumber, Languages.Accept);
                return;
            }
            // The search is saved so a new search page starts with the same number and kind; a
            // null number is stored as "".
            CrossSecureStorage.Current.SetValue("numberDocument", NumberDocument ?? "");
            CrossSecureStorage.Current.SetValue("TipoDocumento", SelectedTypeDocument.id);
            CrossSecureStorage.Current.SetValue("NombreDocument", Title);
            // Every key a previous lookup could have filled is cleared first, so a failed or
            // special search leaves no earlier document, lines or totals for the form to read.
            foreach (string key in new[] { "getDocument", "datosCliente", "clienteNombre", "listaProductosDocumento", "datosOtrosCargos", "totalOtrosCargos",
                "selectedCoin", "tipoCambio", "subTotal", "descuentoTotal", "impuestoTotal", "impuestoTotalEspecial", "ivaDevuelto", "totalDocumento" })
            {
                CrossSecureStorage.Current.DeleteKey(key);
            }
            // Kind "99" opens the special page without contacting the server, with the keys above
            // left empty.
            if (SelectedTypeDocument.id == "99")
            {
                await Application.Current.MainPage.Navigation.PushAsync(new CreateCreditNoteSpecialPage());
                return;
            }
            try
            {
                Reply<Factura> res;
                using (UserDialogs.Instance.Loading(Languages.Searching))
                {
                    // long.Parse throws when "ciaFCL" is missing or not a number, and the catch
                    // below turns that into the generic error.
                    Document documentSL = new Document { Cia_id = long.Parse(Key("ciaFCL")), Token = Key("tokenFCL") };
                    // NumberDocument cannot be null or blank here, because only kind "99" skips
                    // the check and it has already returned.
                    res = await documentSL.FindDocument(type, SelectedTypeDocument.id, NumberDocument.Trim());
                }
                // An unknown number (or, for a receipt, an invoice not on credit or paid) shows the server's reason.
                Comment = res.Ok ? "" : res.Msg;
                if (!res.Ok)
                {
                    return;
                }
                Factura doc = res.Obj;
                // The customer is rebuilt from the document header, with the purchase exoneration
                // percentage fixed to "0".
                Cliente customer = new Cliente
                {
                    Cia_id = doc.Cia_id, Cliente_id = doc.Cliente_id, nombre = doc.ClienteNombre, identificacion = doc.ClienteIdentificacion,
                    identificacionTipo = doc.ClienteIdentificacionTipo, email = doc.ClienteEmail, telefonos = doc.ClienteTelefono,
                    direccion = doc.ClienteDireccion, exoneracion_porcentaje_compra = "0"
                };
                // A rate of zero or below is treated as 1.
                decimal rate = doc.TipoCambio > 0 ? doc.TipoCambio : 1;
                CrossSecureStorage.Current.SetValue("getDocument", JsonConvert.SerializeObject(doc));
                CrossSecureStorage.Current.SetValue("datosCliente", JsonConvert.SerializeObject(customer));
                CrossSecureStorage.Current.SetValue("clienteNombre", doc.ClienteNombre);
                // A document without a currency is stored as "CRC".
                CrossSecureStorage.Current.SetValue("selectedCoin", doc.Moneda_id ?? "CRC");
                // The rate is written with the current culture, and Stored reads it back with the
                // same culture.
                CrossSecureStorage.Current.SetValue("tipoCambio", rate.ToString());
                if (IsReceipt)
                {
                    // A receipt stops here: only the balance is added, and the line and total keys
                    // stay cleared.
                    CrossSecureStorage.Current.SetValue("balance", doc.Saldo.ToString());
                    await Application.Current.MainPage.Navigation.PushAsync(new CreateReceiptPage());
                    return;
                }
                // The note starts as the whole document; its lines are then edited or deleted.
                List<Producto> lines = (doc.doc_facturaDetalle ?? new List<FacturaDetalle>()).Select(l =>
                {
                    // Only the first tax of each line is carried over.
                    doc_documentoImpuesto tax = l.doc_facturaImpuesto?.FirstOrDefault();
                    // The line total is quantity times price before discount. For example,
                    // quantity 3 at 1000 with a discount of 300 and a tax of 351 gives total 3000,
                    // descuentoPorcentaje 10.00 and lineaTotal 3051. At a rate of 500, precioShow
                    // is 2 and totalShow is 6.
                    decimal total = l.cantidad * l.precio;
                    return new Producto
                    {
                        producto_id = l.producto_id.ToString(), codigo = l.gen_producto?.codigo, nombre = l.nombre, descripcion = l.descripcion,
                        unidad_id = l.unidad_id, tipo = l.tipo, segundo_codigo = l.cabys ?? l.gen_producto?.segundo_codigo, cantidad = (long)l.cantidad,
                        precio = l.precio, precioOriginal = l.precio, precioShow = l.precio / rate, regaliaPrecio = l.regaliaPrecio, regalia = l.precio == 0,
                        descuento = l.descuento, descuentoPorcentaje = total == 0 ? 0 : decimal.Round(l.descuento * 100 / total, 2),
                        total = total, totalShow = total / rate, lineaSubTotal = total, lineadescuento = l.descuento,
                        impuesto_id = tax?.impuesto_id.ToString(), codigoImpuesto = tax?.gen_impuesto?.Codigo, impuestoTipo_id = tax?.gen_impuesto?.impuestoTipo_id,
                        montoImpuesto = tax?.gen_impuesto?.monto, lineaimpuesto = tax?.monto ?? 0, monto_exonerado = tax?.monto_exonerado ?? 0,
                        lineaTotal = total - l.descuento + (tax?.monto ?? 0), porcentajeExoneracion = l.porcentajeExoneracion.ToString()
                    };
                }).ToList();
                // The totals are sums over the lines. The document total is subtotal minus
                // discount plus taxes; with the single line above that is 3000 - 300 + 351 = 3051.
                // Special tax and returned VAT start at 0.
                decimal sub = lines.Sum(l => l.lineaSubTotal), discount = lines.Sum(l => l.lineadescuento), taxes = lines.Sum(l => l.lineaimpuesto);
                CrossSecureStorage.Current.SetValue("listaProductosDocumento", JsonConvert.SerializeObject(lines));
                CrossSecureStorage.Current.SetValue("subTotal", sub.ToString());
                CrossSecureStorage.Current.SetValue("descuentoTotal", discount.ToString());
                CrossSecureStorage.Current.SetValue("impuestoTotal", taxes.ToString());
                CrossSecureStorage.Current.SetValue("impuestoTotalEspecial", "0");
                CrossSecureStorage.Current.SetValue("ivaDevuelto", "0");
                CrossSecureStorage.Current.SetValue("totalDocumento", (sub - discount + taxes).ToString());
                await Application.Current.MainPage.Navigation.PushAsync(new CreateCreditNotePage());
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
            }
        }

        /// <summary>
        /// Loads the form's pickers (payment method, preferring paymentId; warehouse when the
        /// sale affects inventory) and reads the stored document.
        /// </summary>
        protected async void Start(string paymentId)
        {
            // The stored values are loaded first, so the customer and lines are in place before
            // the awaited server calls.
            ExecuteRefreshCommand();
            try
            {
                long cia = long.Parse(Key("ciaFCL"));
                string token = Key("tokenFCL");
                MethodPayment = new ObservableCollection<FormaDePago>(await new FormaDePago { Cia_id = cia, Token = token }.GetFormaDePago());
                // If the document's method is not in the list, the first method is used. An empty
                // list gives null, which the setter stores as "null".
                SelectedMethodPayment = MethodPayment.FirstOrDefault(m => m.formaPago_id == paymentId) ?? MethodPayment.FirstOrDefault();
                // The stored text is compared with "True", the form bool.ToString produces.
                AfectaInventarios = Key("AfectaInventarios") == "True";
                if (AfectaInventarios)
                {
                    ListStorage = (await new ConfiguracionInventarios { Cia_id = cia, Token = token }.GetBodegas()).Obj;
                    // When no configuration is stored, "{}" is parsed and gives warehouse id 0.
                    // That matches nothing, so the first warehouse is chosen.
                    long bodega = JsonConvert.DeserializeObject<ConfiguracionInventarios>(Key("ConfiguracionInventarios") ?? "{}")?.id_Bodega ?? 0;
                    BodegaSelect = ListStorage?.FirstOrDefault(b => b.idBodega == bodega) ?? ListStorage?.FirstOrDefault();
                    OnPropertyChanged("AfectaInventarios");
                }
            }
            catch (Exception)
            {
                // On failure the pickers that already loaded keep their values.
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorLoadingData, Languages.Accept);
            }
        }

        /// <summary>
        /// Reads the customer, lines, other charges and totals the line editor and the popups left in storage.
        /// </summary>
        protected virtual void ExecuteRefreshCommand()
        {
            try
            {
                // A missing rate, or one of zero or below, counts as 1.
                typeChangeCalculate = Stored("tipoCambio") > 0 ? Stored("tipoCambio") : 1;
                // The customer fields are reloaded only when the stored name differs from the one
                // shown. A refresh therefore keeps edits to Name, Email and Id unless another
                // customer was stored.
                if (!string.IsNullOrEmpty(Key("datosCliente")) && nameCustomer != Key("clienteNombre"))
                {
                    Cliente customer = JsonConvert.DeserializeObject<Cliente>(Key("datosCliente"));
                    nameCustomer = Key("clienteNombre");
                    Name = customer.nombre;
                    Email = customer.email;
                    Id = customer.identificacion;
                    // The id type is padded to two digits, so a stored "1" matches "01". An
                    // unknown type leaves SelectTypeId null, and SaveDocument then refuses to
                    // save.
                    SelectTypeId = ListTypeId.FirstOrDefault(t => t.id == customer.identificacionTipo?.PadLeft(2, '0'));
                }
                // A missing list reads as "[]", which gives no lines.
                listproducts = JsonConvert.DeserializeObject<List<Producto>>(Key("listaProductosDocumento") ?? "[]");
                ListInvoicesProducts = new ObservableCollection<Producto>(listproducts);
                // For example, 4 lines give 135 + 3 * 45 = 270, while 0 or 1 line gives 135.
                SizeRowProduct = 135 + Math.Max(listproducts.Count - 1, 0) * 45;
                otherCharges = Stored("totalOtrosCargos");
                discountTotal = Stored("descuentoTotal");
                subTotal = Stored("subTotal");
                taxeTotal = Stored("impuestoTotal");
                ivaDevuelto = Stored("ivaDevuelto");
                // The stored document total excludes other charges, so they are added here and the
                // result is floored at 0. For example, 3051 plus other charges of 100 gives 3151.
                totalDocument = Math.Max(Stored("totalDocumento") + otherCharges, 0);
                // Only "USD" amounts are divided by the rate; any other currency is shown as
                // stored. At a rate of 500, 3151 is shown as 6.302.
                decimal rate = Key("selectedCoin") == "USD" ? typeChangeCalculate : 1;
                subTotalShow = subTotal / rate;
                discountTotalShow = discountTotal / rate;
                taxeTotalShow = taxeTotal / rate;
                ivaDevueltoShow = ivaDevuelto / rate;
                otherChargesShow = otherCharges / rate;
                totalDocumentShow = totalDocument / rate;
            }
            catch (Exception e)
            {
                // A failure only logs its message; values assigned before it stay as they are.
                Console.WriteLine(e.Message);
            }
            // This is cleared on every path, so a bound refresh indicator stops even after an
            // error.
            IsRefreshing = false;
        }

        /// <summary>
        /// Issues the note for the stored customer and lines, then goes back to the list.
        /// </summary>
        async void SaveDocument()
        {
            // A save needs a stored customer, a selected id type and a non-blank identification.
            if (string.IsNullOrEmpty(Key("datosCliente")) || SelectTypeId == null || string.IsNullOrWhiteSpace(Id))
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorSelectCustomer, Languages.Accept);
                return;
            }
            if (listproducts.Count == 0)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorDetailLineDocument, Languages.Accept);
                return;
            }
            try
            {
                Cliente customer = JsonConvert.DeserializeObject<Cliente>(Key("datosCliente"));
                // The header amounts are the colón fields. exento sums the totals of the lines
                // without tax; with lines of 3000 taxed and 500 untaxed it is 500. The reference
                // ids are null when no document was loaded.
                var header = new ModeloDocumentosEncabezado
                {
                    factura_sucursal_id = reference?.Sucursal_id, factura_terminal_id = reference?.Terminal_id, factura_serie_id = reference?.Serie_id,
                    facturaEncabezado_id = reference?.FacturaId ?? 0, facturaTipo = Key("TipoDocumento"), tipo = type, moneda_id = Key("selectedCoin") ?? "CRC",
                    cliente_id = customer.Cliente_id, documentoTipo = "1", tipoCambio = (float)typeChangeCalculate, clienteNombre = Name,
                    clienteIdentificacion = Id, clienteIdentificacionTipo = SelectTypeId.id, clienteTelefono = customer.telefonos,
                    clienteDireccion = customer.direccion, clienteEmail = Email, observacion = observation ?? "", subTotal = (float)subTotal,
                    descuento = (float)discountTotal, exento = (float)listproducts.Where(p => p.lineaimpuesto == 0).Sum(p => p.total),
                    impuesto = (float)taxeTotal, monto_otrosCargos = otherCharges, fechaDocumento = DateTime.Now, ivaDevuelto = ivaDevuelto,
                    usuario_id = long.TryParse(Key("userFCL"), out long user) ? user : 0,
                    doc_documentoDetalle = listproducts.Select(p => new ModeloDocumentosDetalle
                    {
                        producto_id = long.TryParse(p.producto_id, out long product) ? product : 0, unidad_id = p.unidad_id, precio = (float)p.precio,
                        cantidad = p.cantidad, nombre = p.nombre, descripcion = p.descripcion, descuento = (float)p.descuento,
                        exento = p.lineaimpuesto == 0 ? (float)p.total : 0, gen_producto = new ModeloDocumentoDetalleProducto { segundo_codigo = p.segundo_codigo },
                        doc_documentoImpuesto = new List<ModeloDocumentosImpuesto>
                        {
                            new ModeloDocumentosImpuesto
                            {
                                // Ids that do not parse are sent as 0.
                                impuesto_id = long.TryParse(p.impuesto_id, out long tax) ? tax : 0, monto = (float)p.lineaimpuesto,
                                codigo = p.codigoImpuesto, impuestoTipo_id = p.impuestoTipo_id, monto_exonerado = (float)p.monto_exonerado
                            }
                        }
                    }).ToList()
                };
                // The payment amount is totalDocumentShow, which is in the document's currency,
                // unlike the colón amounts in the header.
                var payment = new ModeloFormaDePago
                {
                    formaPago_id = SelectedMethodPayment?.formaPago_id, nombre = SelectedMethodPayment?.nombre, monto = (float)totalDocumentShow, referencia = ""
                };
                Reply<Document> res;
                using (UserDialogs.Instance.Loading(Languages.Create))
                {
                    res = await new Document { Cia_id = long.Parse(Key("ciaFCL")), Token = Key("tokenFCL") }.PostDocument(header, payment);
                }
                if (!res.Ok)
                {
                    // The server's message is shown when it sends one; otherwise the generic
                    // document error is shown.
                    await Application.Current.MainPage.DisplayAlert(Languages.Error, res.Msg ?? Languages.ErrorDocumentMessage, Languages.Accept);
                    return;
                }
                // "ND" gets the debit-note message, and every other type gets the credit-note
                // message.
                await Application.Current.MainPage.DisplayAlert(Languages.Message, type == "ND" ? Languages.MessageResponseNewDebeitNote : Languages.MessageResponseNewCreditNote, Languages.Accept);
                // After a successful save, the app returns to the root page, closing both the
                // search and the form.
                await Application.Current.MainPage.Navigation.PopToRootAsync();
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorDocumentMessage, Languages.Accept);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
