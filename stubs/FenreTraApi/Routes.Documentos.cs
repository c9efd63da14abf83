// Part of the server stand-in: the routes of the electronic documents (invoices, tickets, quotes, notes, receipts): issue, lists, pending runs, PDFs and printer text.
using System.Globalization;
using System.Text;
using Newtonsoft.Json.Linq;

namespace FenreTraApi
{
    public static partial class Routes
    {
        static void MapDocumentos() => Documentos.Register();

        /// <summary>The document routes and their helpers (a nested class, so their names stay apart from other route files).</summary>
        static class Documentos
        {
            static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

            internal static void Register()
            {
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                NumberSeeds();

                // GET fechaInicio, fechaFin, estado (0 all), busqueda, ivaCredito (unpaid sales on VAT credit), clienteId and sucursal ("0" any) -> Reply<List<Factura>>.
                Map("Factura/GetInvoices", c =>
                {
                    var paid = c.Mine("Factura").SelectMany(f => f["InformacionReferencia"] as JArray ?? new JArray()).Select(r => (string)r["numero"]).ToHashSet();
                    string cliente = c.Q("clienteId"), sucursal = c.Q("sucursal");
                    var list = Filter(c, c.Mine("Factura"), "fechaInicio", "fechaFin", c.Q("busqueda"), c.Int("estado")).Where(f =>
                        (!c.Bool("ivaCredito") || (string)f["DocumentoTipo"] is "2" or "10" && !paid.Contains((string)f["Clave"])) &&
                        (cliente is null or "" or "0" || Store.Same(f["Cliente_id"], cliente)) &&
                        (sucursal is null or "" or "0" || Store.Same(f["Sucursal_id"], sucursal))).ToList();
                    return Reply.Of(list, list.Count);
                });

                // GET dateStart, dateEnd, estado, search -> Reply<List<Tiquete>>.
                Map("Tiquete/GetListTickets", c =>
                {
                    var list = Filter(c, c.Mine("Tiquete"), "dateStart", "dateEnd", c.Q("search"), c.Int("estado"));
                    return Reply.Of(list, list.Count);
                });

                // GET inicio, fin, tipo (NC, ND, RC), estado, numeroDocumento (0 any) -> Reply<List<Document>>.
                Map("Document/GetDocuments", c =>
                {
                    long numero = c.Long("numeroDocumento");
                    var list = Filter(c, c.Mine("Document").Where(d => Store.Same(d["Tipo"], c.Q("tipo"))), "inicio", "fin", null, c.Int("estado"))
                        .Where(d => numero == 0 || (long)d["documentoId"] == numero).ToList();
                    return Reply.Of(list, list.Count);
                });

                // GET inicio, fin, busqueda ("0" none) -> Reply<List<Proforma>>.
                Map("Proforma/GetProformasInvoices", c =>
                {
                    var list = Filter(c, c.Mine("Proforma"), "inicio", "fin", c.Q("busqueda"), 0);
                    return Reply.Of(list, list.Count);
                });

                // POST body {Cia_id, FacturaId | documentoId} -> Reply<bool>: Hacienda's answer to a pending document (true: accepted).
                Map("Factura/runPending", c => RunPending(c, "Factura", "FacturaId"));
                Map("Tiquete/RunPending", c => RunPending(c, "Tiquete", "FacturaId"));
                Map("Document/RunPending", c => RunPending(c, "Document", "documentoId"));

                // POST ?tipo (FC, TQ) and idDocumento, or ?documentoId of a note -> Reply<string>: records a rejected document as reversed; its state stays.
                Map("Factura/ReverseDocument", c => Reverse(Find(c, c.Q("tipo") == "TQ" ? "Tiquete" : "Factura", "FacturaId", c.Long("idDocumento"))));
                Map("Document/ReverseDocument", c => Reverse(Find(c, "Document", "documentoId", c.Long("documentoId"))));

                // POST the invoice page's positional list -> Reply<FacturaPostResult>: the invoice (header tipo FC) or ticket (TQ) issued, signed and sent (4 Hacienda).
                Map("Factura/PostInvoce", c =>
                {
                    var a = c.Body as JArray;
                    var doc = a?.Count >= 9 ? Invoice(c, a) : null;
                    if (doc == null) return Reply.Fail("La factura no tiene encabezado, líneas o medios de pago");
                    if (!Store.Same(a[0], c.Cia)) return Reply.Fail("La compañía no corresponde a la sesión");
                    string guid = (string)JToken.Parse((string)a[8]), coll = (string)a[1]["tipo"] == "TQ" ? "Tiquete" : "Factura";
                    var same = c.Mine(coll).FirstOrDefault(f => (string)f["Guid"] == guid);
                    if (same != null) return Reply.Of(Result(same));
                    int used = Docs.Collections.Sum(n => c.Mine(n).Count(d => d["Clave"] != null));
                    if (used >= (int)c.Session.Cuenta["planDocumentos"]) return Reply.Fail("El plan no tiene documentos disponibles");

                    var contingencia = a[5] as JObject;
                    bool enContingencia = Store.DateOf(contingencia?["fecha"])?.Year > 1900;
                    doc["Guid"] = guid;
                    if (coll == "Tiquete") doc.Remove("DocumentoTipo");
                    doc["Bodega_id"] = JToken.Parse((string)a[7]);
                    doc["Contingencia"] = enContingencia ? contingencia : null;
                    doc["doc_facturaOtrosCargos"] = a[6];
                    doc["monto_otrosCargos"] = a[6].Sum(x => (decimal)x["montoCargo"]);
                    Totals(doc);
                    lock (Store.Sync)
                    {
                        long id = Store.All("Factura").Concat(Store.All("Tiquete")).Select(f => (long)f["FacturaId"]).DefaultIfEmpty(0).Max() + 1;
                        doc["FacturaId"] = id;
                        doc["facturaEncabezado_id"] = id;
                        Docs.Issue(c, doc, coll == "Tiquete" ? "04" : "01", enContingencia ? 2 : 1);
                        Docs.SetState(doc, 4);
                        Store.Add(coll, doc);
                    }
                    return Reply.Of(Result(doc));
                });

                // POST [cia, header, ciaNombre, payments, ciaIdentificacion, format, false] -> the PDF (as JSON base64) of an invoice not issued.
                Map("Factura/PostPreviewInvoice", c =>
                {
                    var doc = c.Body is JArray a ? Invoice(c, a) : null;
                    if (doc == null) return null;
                    doc["Cia_id"] = c.Cia;
                    Totals(doc);
                    return Convert.ToBase64String(Pdf.Lines("Vista previa de factura", Lines(doc, (string)((JArray)c.Body)[5])));
                });

                // GET idDocumento (an invoice or ticket), serie, sucursal, terminal, formato -> PDF.
                Map("Factura/GetReportPDFFormat", c => PdfOf(c, Find(c, "Factura", "FacturaId", c.Long("idDocumento")) ?? Find(c, "Tiquete", "FacturaId", c.Long("idDocumento")), c.Q("formato")));
                Map("Document/GetReportPDFFormat", c => PdfOf(c, Find(c, "Document", "documentoId", c.Long("documentoId")), c.Q("formato")));
                Map("Proforma/GetReportPDFormat", c => PdfOf(c, Find(c, "Proforma", "proformaEncabezado_id", c.Long("proformaEncabezado_id")), c.Q("formato")));

                // GET cia, sucursal, terminal, serie, id, tipo (FC, TQ | NC, ND, RC, PF) -> printer text in Windows-1252.
                Map("Factura/GetReportPDFFormatPrint", c => PrintOf(c, c.Q("tipo") == "TQ" ? "Tiquete" : "Factura", "FacturaId", c.Long("encabezadoFactura_id")));
                Map("Document/GetReportPDFDocumentFormatPrint", c => c.Q("tipo") == "PF"
                    ? PrintOf(c, "Proforma", "proformaEncabezado_id", c.Long("encabezado_id"))
                    : PrintOf(c, "Document", "documentoId", c.Long("encabezado_id")));

                // GET proformaEncabezado_id -> Reply<Proforma> with its customer, lines and other charges.
                Map("Proforma/GetProformaEditInvoices", c =>
                {
                    var p = Find(c, "Proforma", "proformaEncabezado_id", c.Long("proformaEncabezado_id"));
                    return p == null ? Reply.Fail("No existe la proforma") : Reply.Of(p);
                });

                // POST ?proformaEncabezado_id -> Reply<string>: deletes a quote not invoiced yet.
                Map("Proforma/deleteProformaInvoices", c =>
                {
                    var p = Find(c, "Proforma", "proformaEncabezado_id", c.Long("proformaEncabezado_id"));
                    if (p == null) return Reply.Fail("No existe la proforma");
                    if ((bool?)p["facturado"] == true) return Reply.Fail("La proforma ya fue facturada y no se puede eliminar");
                    Store.Remove("Proforma", "proformaEncabezado_id", (long)p["proformaEncabezado_id"]);
                    return Reply.Of("", 0, "Proforma eliminada");
                });

                // POST ?proformaEncabezado_id -> Reply<bool>: marks the quote as invoiced.
                Map("Proforma/GetUpdateStatusProforma", c =>
                {
                    var p = Find(c, "Proforma", "proformaEncabezado_id", c.Long("proformaEncabezado_id"));
                    if (p == null) return Reply.Fail("No existe la proforma");
                    lock (Store.Sync)
                    {
                        p["facturado"] = true;
                        p["Estado"] = "Facturada";
                    }
                    return Reply.Of(true);
                });

                // POST ?documentoId, serie, sucursal, terminal -> Reply<string>: voids a receipt.
                Map("Document/AnularRecibo", c =>
                {
                    var r = Find(c, "Document", "documentoId", c.Long("documentoId"));
                    if (r == null || !Store.Same(r["Tipo"], "RC") || !Store.Same(r["Sucursal_id"], c.Q("sucursal")) || !Store.Same(r["Terminal_id"], c.Q("terminal")))
                        return Reply.Fail("No existe el recibo");
                    if ((bool?)r["anulado"] == true) return Reply.Fail("El recibo ya está anulado");
                    lock (Store.Sync)
                    {
                        r["anulado"] = true;
                        r["NombreEstado"] = "Anulado";
                    }
                    return Reply.Of("Recibo " + r["documentoId"] + " anulado");
                });
            }

            /// <summary>The seeded documents get their number and key (dated at start), state and shown total.</summary>
            static void NumberSeeds()
            {
                var tipos = new Dictionary<string, string> { ["Factura"] = "01", ["Tiquete"] = "04", ["NC"] = "03", ["ND"] = "02" };
                foreach (string collection in new[] { "Factura", "Tiquete", "Document", "Proforma" })
                {
                    foreach (var d in Store.All(collection))
                    {
                        string tipo = tipos.GetValueOrDefault((string)d["Tipo"] ?? collection);
                        if (tipo != null && d["Clave"] == null)
                        {
                            int estado = (int?)d["Estado"] ?? 1;
                            Docs.Issue(new Call { Session = new Session { CiaId = (long)d["Cia_id"] } }, d, tipo);
                            Docs.SetState(d, estado);
                        }
                        d["FechaRegistro"] ??= DateTime.Now;
                        if (collection != "Document") Resolve(d);
                        string moneda = (string)F(d, "moneda_id") ?? "CRC";
                        d["TotalShow"] = Money(moneda, (decimal)F(d, "Total"));
                        if (d["TotalRecibo"] != null) d["TotalReciboShow"] = Money(moneda, (decimal)d["TotalRecibo"]);
                    }
                }
            }

            /// <summary>
            /// Documents between the call's dates (whole days), in a state (0 any), matching text: a number is the document's id or
            /// the customer's identification, other text part of the customer's name or identification. Newest first.
            /// </summary>
            static List<JObject> Filter(Call c, IEnumerable<JObject> items, string from, string to, string text, int estado)
            {
                DateTime? a = c.Date(from), b = c.Date(to);
                text = text is null or "0" ? "" : text.Trim();
                return items.Where(d => Store.DateOf(F(d, "FechaRegistro")) is DateTime f && (a == null || f >= a.Value.Date) && (b == null || f < b.Value.Date.AddDays(1))
                        && (estado == 0 || Store.Same(d["Estado"], estado))
                        && (text == "" || (long.TryParse(text, out long n)
                                ? new[] { "FacturaId", "documentoId", "proformaEncabezado_id" }.Any(f => Store.Same(d[f], n)) || Store.Same(F(d, "ClienteIdentificacion"), text)
                                : new[] { "ClienteNombre", "ClienteIdentificacion" }.Any(f => ((string)F(d, f))?.Contains(text, StringComparison.OrdinalIgnoreCase) == true))))
                    .OrderByDescending(d => Store.DateOf(F(d, "FechaRegistro"))).ToList();
            }

            static JToken F(JObject d, string name) => d.GetValue(name, StringComparison.OrdinalIgnoreCase);

            /// <summary>The document's exchange rate to colones; 1 when it has none.</summary>
            static decimal Rate(JObject d) => (decimal?)F(d, "TipoCambio") is decimal r && r > 0 ? r : 1;

            static JObject Find(Call c, string collection, string idField, long id) => c.Mine(collection).FirstOrDefault(d => Store.Same(d[idField], id));

            static string Money(string moneda, decimal amount) => moneda + " " + amount.ToString("N2", Inv);

            /// <summary>The customer record of a document, or one made from its header when the catalogue has none.</summary>
            static JToken ClienteDe(long id, JObject h) => Store.Find("Cliente", "Cliente_id", id)?.DeepClone() ?? new JObject
            {
                ["Cliente_id"] = id, ["nombre"] = F(h, "clienteNombre"), ["identificacion"] = F(h, "clienteIdentificacion"),
                ["identificacionTipo"] = F(h, "clienteIdentificacionTipo"), ["email"] = F(h, "clienteEmail"), ["telefonos"] = F(h, "clienteTelefono"),
                ["direccion"] = F(h, "clienteDireccion"), ["exoneracion_tipo_documento"] = F(h, "exoneracion_tipo_documento"),
                ["exoneracion_numero_documento"] = F(h, "exoneracion_numero_documento"), ["exoneracion_nombre_institucion"] = F(h, "exoneracion_nombre_institucion"),
                ["exoneracion_fecha_emision"] = F(h, "exoneracion_fecha_emision"), ["exoneracion_porcentaje_compra"] = ((decimal?)F(h, "exoneracion_porcentaje_compra") ?? 0).ToString("0.0#", Inv)
            };

            /// <summary>
            /// An invoice record (Factura's fields) from the posted list [cia, header, ciaNombre, payments, ...]: the header's amounts as
            /// sent, its lines with their product, CABYS code and taxes; null without lines or payments.
            /// </summary>
            static JObject Invoice(Call c, JArray a)
            {
                if (a.Count < 4 || a[1] is not JObject h || h["doc_FacturaDetalle"] is not JArray lines || lines.Count == 0 || a[3] is not JArray pagos || pagos.Count == 0) return null;
                return Resolve(new JObject
                {
                    ["Cliente_id"] = h["cliente_id"], ["ClienteNombre"] = h["clienteNombre"], ["ClienteIdentificacion"] = h["clienteIdentificacion"],
                    ["ClienteIdentificacionTipo"] = h["clienteIdentificacionTipo"], ["ClienteTelefono"] = h["clienteTelefono"], ["ClienteEmail"] = h["clienteEmail"],
                    ["ClienteDireccion"] = h["clienteDireccion"], ["Moneda_id"] = h["moneda_id"], ["TipoCambio"] = h["tipoCambio"], ["Observacion"] = h["observacion"],
                    ["DocumentoTipo"] = h["documentoTipo"], ["DiasCredito"] = h["diasCredito"], ["CodigoActividad"] = h["codigoActividad"], ["Usuario_id"] = h["usuario_id"],
                    ["SubTotal"] = h["subTotal"], ["Descuento"] = h["descuento"], ["Exento"] = h["exento"], ["Impuesto"] = h["impuesto"], ["IvaDevuelto"] = h["ivaDevuelto"] ?? 0,
                    ["monto_otrosCargos"] = 0, ["Serie_id"] = "A", ["InformacionReferencia"] = h["informacionReferenciaAdicionales"],
                    ["doc_facturaFormaPago"] = pagos,
                    ["doc_facturaDetalle"] = new JArray(lines.Select(l => new JObject
                    {
                        ["producto_id"] = l["producto_id"], ["nombre"] = l["nombre"], ["descripcion"] = l["descripcion"], ["unidad_id"] = l["unidad_id"],
                        ["tipo"] = Store.Find("Producto", "producto_id", (string)l["producto_id"])?["tipo"], ["cabys"] = (l["gen_producto"] as JObject)?["segundo_codigo"],
                        ["cantidad"] = l["cantidad"], ["precio"] = l["precio"], ["regaliaPrecio"] = l["regaliaPrecio"], ["descuento"] = l["descuento"],
                        ["exoneracion_tipo_documento"] = l["exoneracion_tipo_documento"], ["exoneracion_numero_documento"] = l["exoneracion_numero_documento"],
                        ["exoneracion_nombre_institucion"] = l["exoneracion_nombre_institucion"], ["exoneracion_fecha_emision"] = Store.DateOf(l["exoneracion_fecha_emision"]),
                        ["porcentajeExoneracion"] = (double?)l["porcentajeExoneracion"] ?? 0,
                        ["doc_facturaImpuesto"] = new JArray((l["doc_FacturaImpuesto"] as JArray ?? new JArray()).Select(t => new JObject
                        {
                            ["impuesto_id"] = t["impuesto_id"], ["codigo"] = t["codigo"], ["monto"] = t["monto"], ["monto_exonerado"] = t["monto_exonerado"]
                        }))
                    }))
                });
            }

            /// <summary>Fills in a document's customer, its lines' products and their taxes from the catalogues (snapshots of issue time).</summary>
            internal static JObject Resolve(JObject d)
            {
                d["gen_cliente"] ??= ClienteDe((long?)F(d, "cliente_id") ?? 0, d);
                foreach (var l in ((d["doc_facturaDetalle"] ?? d["doc_proformaDetalle"]) as JArray ?? new JArray()).Cast<JObject>())
                {
                    l["gen_producto"] ??= Store.Find("Producto", "producto_id", (string)l["producto_id"])?.DeepClone()
                        ?? new JObject { ["producto_id"] = (string)l["producto_id"], ["nombre"] = l["nombre"], ["segundo_codigo"] = l["cabys"] };
                    foreach (var t in ((l["doc_facturaImpuesto"] ?? l["doc_proformaImpuesto"]) as JArray ?? new JArray()).Cast<JObject>())
                    {
                        t["gen_impuesto"] ??= Store.Find("Impuestos", "impuesto_id", (string)t["impuesto_id"])?.DeepClone();
                    }
                }
                return d;
            }

            /// <summary>Total in the document's currency: subtotal - discount + tax - VAT returned + other charges (all local), over the rate.</summary>
            static void Totals(JObject d)
            {
                decimal rate = Rate(d);
                decimal total = Math.Round(((decimal)d["SubTotal"] - (decimal)d["Descuento"] + (decimal)d["Impuesto"] - (decimal)d["IvaDevuelto"] + (decimal)d["monto_otrosCargos"]) / rate, 2);
                d["Total"] = total;
                d["TotalShow"] = Money((string)d["Moneda_id"], total);
            }

            static JObject Result(JObject d) => new JObject
            {
                ["estado"] = d["Estado"], ["idDocSeleccionado"] = d["FacturaId"], ["serie_id"] = d["Serie_id"], ["sucursal_id"] = d["Sucursal_id"], ["terminal_id"] = d["Terminal_id"]
            };

            static object RunPending(Call c, string collection, string idField)
            {
                var d = Find(c, collection, idField, (long?)c.Body?[idField] ?? 0);
                if (d == null) return Reply.Fail("No existe el documento");
                bool ok;
                lock (Store.Sync) ok = Docs.Decide(d, Checks(c, d, collection == "Tiquete"));
                return Reply.Of(ok, 0, (string)d["MensajeHacienda"] ?? (string)d["NombreEstado"]);
            }

            static object Reverse(JObject d)
            {
                if (d == null) return Reply.Fail("No existe el documento");
                if ((int)d["Estado"] != 6) return Reply.Fail("Solo se reversa un documento rechazado");
                if ((bool?)d["Reversado"] == true) return Reply.Fail("El documento ya está reversado");
                lock (Store.Sync) d["Reversado"] = true;
                return Reply.Of("Documento " + (d["FacturaId"] ?? d["documentoId"]) + " reversado");
            }

            /// <summary>What Hacienda checks in a document besides its key: receiver, lines, payments, and the document a note or a VAT payment refers to.</summary>
            static (bool, string)[] Checks(Call c, JObject d, bool receptorOpcional)
            {
                var checks = new List<(bool, string)>();
                string id = (string)d["ClienteIdentificacion"], tipo = ((string)d["ClienteIdentificacionTipo"] ?? "").PadLeft(2, '0');
                checks.Add((receptorOpcional && string.IsNullOrEmpty(id) || Docs.IdOk(tipo, id), "La identificación del receptor no corresponde a su tipo"));
                if (d["doc_facturaDetalle"] is JArray lines)
                {
                    checks.Add((lines.Count > 0, "El documento no tiene líneas"));
                    checks.Add((lines.All(l => ((string)l["cabys"])?.Length == 13), "Una línea no tiene código CABYS de 13 dígitos"));
                    var pagos = d["doc_facturaFormaPago"] as JArray ?? new JArray();
                    checks.Add((Math.Abs(pagos.Sum(p => (decimal?)p["monto"] ?? 0) - (decimal)d["Total"]) <= 1, "Los medios de pago no suman el total del documento"));
                }
                if ((string)d["DocumentoTipo"] == "3")
                {
                    var refs = (d["InformacionReferencia"] as JArray ?? new JArray()).Select(r => (string)r["numero"]);
                    checks.Add((c.Mine("Factura").Any(f => refs.Contains((string)f["Clave"]) && (string)f["DocumentoTipo"] is "2" or "10"), "No se indica la factura de IVA a crédito que se paga"));
                }
                if ((string)d["Tipo"] is "NC" or "ND" && (string)d["facturaTipo"] != "99")
                {
                    var origen = Find(c, "Factura", "FacturaId", (long?)d["facturaId"] ?? 0) ?? Find(c, "Tiquete", "FacturaId", (long?)d["facturaId"] ?? 0);
                    checks.Add((origen != null && (int)origen["Estado"] == 5, "El documento de referencia no existe o no fue aceptado"));
                    checks.Add(((string)d["Tipo"] == "ND" || origen == null || (decimal)d["Total"] <= (decimal)origen["Total"], "La nota de crédito excede el documento de referencia"));
                }
                return checks.ToArray();
            }

            static object PdfOf(Call c, JObject d, string formato)
            {
                if (d == null) return NotFound(c);
                // A resend (e-mails given, enviarCorreo not false) is recorded; no mail leaves this machine.
                if (!string.IsNullOrEmpty(c.Q("emails")) && c.Q("enviarCorreo") != "False")
                    Store.Add("Correo", new JObject { ["Cia_id"] = c.Cia, ["para"] = c.Q("emails"), ["documento"] = Title(d), ["fecha"] = DateTime.Now });
                return Pdf.Lines(Title(d), Lines(d, formato));
            }

            static object PrintOf(Call c, string collection, string idField, long id)
            {
                var d = c.Long("cia") == c.Cia ? Find(c, collection, idField, id) : null;
                if (d == null || d["Sucursal_id"] != null && !Store.Same(d["Sucursal_id"], c.Q("sucursal"))) return NotFound(c);
                var text = new List<string> { Title(d) };
                text.AddRange(Lines(d, "Pos"));
                return Encoding.GetEncoding(1252).GetBytes(string.Join("\r\n", text));
            }

            static byte[] NotFound(Call c)
            {
                c.Http.Response.StatusCode = 404;
                return Array.Empty<byte>();
            }

            static string Title(JObject d) => (string)d["Tipo"] switch
            {
                "NC" => "NOTA DE CRÉDITO ELECTRÓNICA",
                "ND" => "NOTA DE DÉBITO ELECTRÓNICA",
                "RC" => "RECIBO DE DINERO",
                _ => d["proformaEncabezado_id"] != null ? "PROFORMA" : d["DocumentoTipo"] == null ? "TIQUETE ELECTRÓNICO" : "FACTURA ELECTRÓNICA"
            };

            /// <summary>
            /// The text of a stored document: company, number and key, customer, lines, totals and state, 40 columns wide; amounts
            /// stored in colones are shown in the document's currency at its own exchange rate. A format
            /// name holding "Pos" (the receipt printer) leaves out the customer's contact data.
            /// </summary>
            static List<string> Lines(JObject d, string formato)
            {
                var cia = Store.Find("Company", "Cia_id", (long)d["Cia_id"]);
                string moneda = (string)F(d, "moneda_id") ?? "CRC";
                decimal rate = Rate(d);
                string Row(string left, decimal amount) { string right = Money(moneda, amount); return left.PadRight(Math.Max(left.Length + 1, 40 - right.Length)) + right; }
                var t = new List<string> { (string)cia?["nombre"], "Céd. " + cia?["identificacion"] + "  Tel. " + cia?["telefono"], (string)cia?["direccion"], "" };
                string numero = (string)d["Consecutivo"] ?? (string)(d["documentoId"] ?? d["proformaEncabezado_id"]);
                t.Add("No. " + numero);
                if (d["Clave"] is JToken clave) t.AddRange(new[] { "Clave:", ((string)clave)[..25], ((string)clave)[25..] });
                t.Add("Fecha: " + Store.DateOf(F(d, "FechaRegistro"))?.ToString("yyyy-MM-dd HH:mm", Inv));
                t.Add("Cliente: " + F(d, "ClienteNombre"));
                t.Add("Identificación: " + F(d, "ClienteIdentificacion"));
                if (formato?.Contains("Pos") != true) t.AddRange(new[] { "Correo: " + F(d, "ClienteEmail"), "Teléfono: " + F(d, "ClienteTelefono") });
                if (d["facturaId"] != null) t.Add("Referencia: documento " + d["facturaId"]);
                if (!string.IsNullOrEmpty((string)F(d, "Observacion"))) t.Add("Observación: " + F(d, "Observacion"));
                t.Add(new string('-', 40));
                foreach (var l in (d["doc_facturaDetalle"] ?? d["doc_proformaDetalle"]) as JArray ?? new JArray())
                {
                    decimal cantidad = (decimal)l["cantidad"], precio = (decimal)l["precio"] / rate;
                    t.Add(cantidad.ToString("0.##", Inv) + " x " + l["nombre"]);
                    t.Add(Row("   " + precio.ToString("N2", Inv), cantidad * precio - (decimal)l["descuento"] / rate));
                }
                t.Add(new string('-', 40));
                if (d["TotalRecibo"] != null)
                {
                    t.Add(Row("Total de la factura", (decimal)F(d, "Total")));
                    t.Add(Row("MONTO RECIBIDO", (decimal)d["TotalRecibo"]));
                }
                else
                {
                    foreach (var (name, label) in new[] { ("SubTotal", "Subtotal"), ("Descuento", "Descuento"), ("Impuesto", "Impuesto"), ("monto_otrosCargos", "Otros cargos") })
                    {
                        if (F(d, name) is JToken v && v.Type != JTokenType.Null) t.Add(Row(label, (decimal)v / rate));
                    }
                    t.Add(Row("TOTAL", (decimal)F(d, "Total")));
                }
                t.Add("Estado: " + (d["NombreEstado"] ?? d["Estado"]));
                return t;
            }
        }
    }
}
