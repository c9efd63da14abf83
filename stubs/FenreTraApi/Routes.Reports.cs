// Part of the server stand-in: the report routes (reportes/api): each makes its report file from the company's data and lists it to download.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using Newtonsoft.Json.Linq;

namespace FenreTraApi
{
    public static partial class Routes
    {
        static void MapReports() => ReportRoutes.Register();

        /// <summary>The report routes and their helpers (a nested class, so their names stay apart from other route files).</summary>
        static class ReportRoutes
        {
            static readonly ConcurrentDictionary<long, byte[]> reportFiles = new();
            static readonly CultureInfo inv = CultureInfo.InvariantCulture;

            // A field under any of its spellings (records keep the case their writers gave them).
            static JToken V(JObject r, params string[] names) =>
                names.Select(n => r.GetValue(n, StringComparison.OrdinalIgnoreCase)).FirstOrDefault(t => t != null && t.Type != JTokenType.Null);
            static string S(JObject r, params string[] names) => V(r, names)?.ToString() ?? "";
            static decimal N(JObject r, params string[] names) => decimal.TryParse(S(r, names), NumberStyles.Any, inv, out var d) ? d : 0;
            static DateTime When(JObject r) => Store.DateOf(V(r, "FechaRegistro", "fecha")) ?? DateTime.MinValue;
            static string Day(DateTime d) => d.ToString("yyyy-MM-dd");
            static string Amount(decimal d) => d.ToString("N2", inv);
            static bool InDays(DateTime d, DateTime? from, DateTime? to) => (from == null || d.Date >= from.Value.Date) && (to == null || d.Date <= to.Value.Date);

            /// <summary>"", "0" and "ALL" leave a filter open.</summary>
            static bool Fits(string value, string filter) => filter is null or "" or "0" or "ALL" || string.Equals(value, filter, StringComparison.OrdinalIgnoreCase);

            /// <summary>The company's issued documents (not rejected nor voided) with their type FC, TQ, NC or ND.</summary>
            static List<(JObject r, string tipo)> Issued(Call c) =>
                c.Mine("Factura").Select(r => (r, tipo: "FC"))
                    .Concat(c.Mine("Tiquete").Select(r => (r, tipo: "TQ")))
                    .Concat(c.Mine("Document").Select(r => (r, tipo: S(r, "Tipo").ToUpperInvariant())))
                    .Where(d => d.tipo is "FC" or "TQ" or "NC" or "ND" && N(d.r, "Estado") != 6 && S(d.r, "anulado") != "True").ToList();

            /// <summary>Documents in the call's date range and currency, document type, activity, user and customer range.</summary>
            static List<(JObject r, string tipo)> Filtered(Call c, bool byDate = true)
            {
                long.TryParse(c.Q("clienteIdDesde"), out long c1);
                long.TryParse(c.Q("clienteIdHasta"), out long c2);
                return Issued(c).Where(d => (!byDate || InDays(When(d.r), c.Date("dateIn"), c.Date("dateFn"))) &&
                    Fits(S(d.r, "Moneda_id"), c.Q("moneda_id")) && Fits(d.tipo, c.Q("documento_id")) && Fits(S(d.r, "codigoActividad"), c.Q("codigoActividad")) &&
                    Fits(S(d.r, "usuario_id"), c.Q("usuario_id")) && (c1 == 0 || N(d.r, "Cliente_id") >= c1) && (c2 == 0 || N(d.r, "Cliente_id") <= c2))
                    .OrderBy(d => When(d.r)).ToList();
            }

            /// <summary>Sign of a document in sums: credit notes take away.</summary>
            static decimal Signed(string tipo, decimal amount) => tipo == "NC" ? -amount : amount;

            // The lines of a document: the objects of any of its lists that have a cantidad.
            static IEnumerable<JObject> Lines(JObject r) => r.Properties().Where(p => p.Value is JArray).SelectMany(p => p.Value.OfType<JObject>()).Where(o => o["cantidad"] != null);

            static decimal LineAmount(JObject l) => N(l, "cantidad") * N(l, "precio") - N(l, "descuento");

            static string Customer(JObject r) => S(r, "ClienteNombre") is var n && n != "" ? n : "Cliente contado";

            /// <summary>A credit sale: with days of credit or of type 2 (credit) or 10.</summary>
            static bool OnCredit(JObject r) => N(r, "DiasCredito") > 0 || S(r, "DocumentoTipo") is "2" or "10";

            /// <summary>
            /// An invoice as of cut: its due date, what was paid (all of it for a cash sale; else its receipts and credit notes) and its
            /// balance (debit notes add to it).
            /// </summary>
            static (DateTime due, decimal paid, decimal balance) Credit(Call c, JObject r, DateTime cut)
            {
                string id = S(r, "FacturaId");
                var notes = c.Mine("Document").Where(d => S(d, "facturaId") == id && S(d, "anulado") != "True" && N(d, "Estado") != 6 && InDays(When(d), null, cut)).ToList();
                decimal paid = !OnCredit(r) ? N(r, "Total") : notes.Where(d => S(d, "Tipo") is "RC" or "NC").Sum(d => N(d, "TotalRecibo", "Total"));
                decimal debit = notes.Where(d => S(d, "Tipo") == "ND").Sum(d => N(d, "Total"));
                return (When(r).AddDays((double)N(r, "DiasCredito")), paid, N(r, "Total") + debit - paid);
            }

            /// <summary>The invoices of the customers in range as of the cut date (only credit sales when isCredit).</summary>
            static List<(JObject r, (DateTime due, decimal paid, decimal balance) k)> Receivable(Call c)
            {
                DateTime cut = c.Date("date") ?? DateTime.Now;
                return Filtered(c, false).Where(d => d.tipo == "FC" && InDays(When(d.r), null, cut) && (!c.Bool("isCredit") || OnCredit(d.r)))
                    .Select(d => (d.r, Credit(c, d.r, cut))).ToList();
            }

            // Receptions (documents received from suppliers) of the call's range and filters.
            static List<JObject> Received(Call c) => c.Mine("Recepcion").Where(r => InDays(When(r), c.Date("dateIn"), c.Date("dateFn")) && Fits(S(r, "moneda_id"), c.Q("moneda_id")) && Fits(S(r, "documento_id"), c.Q("documento_id")) &&
                Fits(S(r, "codigoActividad"), c.Q("codigoActividad")) && Fits(S(r, "usuario_id"), c.Q("usuario_id")) &&
                Fits(S(r, "proveedorIdentificacion"), c.Q("identificacionProveedor"))).OrderBy(When).ToList();

            static string[] Row(params object[] cells) => cells.Select(x => x is decimal d ? Amount(d) : x is DateTime t ? Day(t) : Convert.ToString(x, inv)).ToArray();

            static List<string[]> Total(List<string[]> rows, params object[] cells) { rows.Add(Row(cells)); return rows; }

            /// <summary>
            /// Adds the route Reports/method: makes the report (its columns and rows) in the file type tipo (xls, doc: tab-separated
            /// text; pdf), keeps it for GetReportFile, lists it in the user's notifications and tells the hub connection signalRConn.
            /// </summary>
            static void Report(string method, string[] head, Func<Call, List<string[]>> rows)
            {
                Map("Reports/" + method, c =>
                {
                    string tipo = c.Q("tipo"), name = c.Q("reporteNombre");
                    if (tipo is not ("xls" or "doc" or "pdf")) return Reply.Fail("Tipo de archivo no válido", false);
                    if (string.IsNullOrWhiteSpace(name)) return Reply.Fail("Falta el nombre del reporte", false);
                    var note = Store.Add("ReportNotification", new JObject { ["Cia_id"] = c.Cia, ["usuario_id"] = c.Session.Usuario["usuario_id"], ["reporte_nombre"] = name,
                        ["tipoExtension"] = tipo, ["fecha_solicitud"] = DateTime.Now, ["nameCompleted"] = $"{name} {DateTime.Now:yyyyMMdd-HHmmss}.{tipo}" }, "notificacion_id");
                    try
                    {
                        string title = $"{name} - {c.Company["nombre"]}";
                        var all = rows(c);
                        byte[] file = tipo == "pdf" ? Pdf.Lines(title, new[] { head }.Concat(all).Select(r => string.Join("  |  ", r)))
                            : Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes(title + "\r\n" + string.Join("\r\n", new[] { head }.Concat(all).Select(r => string.Join("\t", r))))).ToArray();
                        reportFiles[(long)note["notificacion_id"]] = file;
                        SetNote(note, 1, $"{all.Count} filas", tipo switch { "xls" => "excel.png", "doc" => "word.png", _ => "pdf.png" });
                    }
                    catch (Exception e)
                    {
                        SetNote(note, 2, "No se pudo generar el reporte: " + e.Message, "");
                    }
                    SignalR.Push(c.Q("signalRConn"), "reporteGenerado", note);
                    return Reply.Of((int)note["poseeReporte"] == 1);
                });
            }

            static byte[] Missing(Call c)
            {
                c.Http.Response.StatusCode = 404;
                return Array.Empty<byte>();
            }

            static void SetNote(JObject note, int posee, string mensaje, string image)
            {
                lock (Store.Sync)
                {
                    note["poseeReporte"] = posee;
                    note["mensaje"] = mensaje;
                    note["estado"] = posee == 1;
                    note["estado2"] = posee != 1;
                    note["estados"] = posee == 1 ? "Listo" : "Error";
                    note["imageName"] = image;
                }
            }

            internal static void Register()
            {
                // GET -> Reply<List<Reports>>: the reports the caller asked for, newest first.
                Map("Reports/GetNotifications", c => Reply.Of(c.Mine("ReportNotification").Where(n => Store.Same(n["usuario_id"], (string)c.Session.Usuario["usuario_id"]))
                    .OrderByDescending(n => (long)n["notificacion_id"]).ToList()));
                // GET ?notificacion_id -> the report's file (404 when it is not the caller's or is gone).
                Map("Reports/GetReportFile", c => c.Mine("ReportNotification").Any(n => Store.Same(n["notificacion_id"], c.Q("notificacion_id"))) &&
                    reportFiles.TryGetValue(c.Long("notificacion_id"), out var file) ? file : Missing(c));

                Report("GetReportListadoClientes", new[] { "Código", "Identificación", "Nombre", "Correo", "Teléfono" }, c =>
                    c.Mine("Cliente").OrderBy(r => S(r, "nombre")).Select(r => Row(S(r, "codigo", "Cliente_id"), S(r, "identificacion"), S(r, "nombre"), S(r, "email"), S(r, "telefonos"))).ToList());

                Report("GetReportListadoProductos", new[] { "Código", "Descripción", "Precio", "Impuesto %" }, c =>
                    c.Mine("Producto").OrderBy(r => S(r, "descripcion", "nombre")).Select(r => Row(S(r, "codigo"), S(r, "descripcion", "nombre"), N(r, "precio"), S(r, "montoImpuesto"))).ToList());

                var docHead = new[] { "Fecha", "Tipo", "Consecutivo", "Cliente", "Moneda", "Subtotal", "Descuento", "Impuesto", "Total", "Estado" };
                List<string[]> Docs_(Call c)
                {
                    var docs = Filtered(c);
                    decimal Sum(string f) => docs.Sum(d => Signed(d.tipo, N(d.r, f)));
                    return Total(docs.Select(d => Row(When(d.r), d.tipo, S(d.r, "Consecutivo"), Customer(d.r), S(d.r, "Moneda_id"), N(d.r, "SubTotal"), N(d.r, "Descuento"),
                        N(d.r, "Impuesto"), N(d.r, "Total"), S(d.r, "NombreEstado"))).ToList(), "Total", "", "", "", "", Sum("SubTotal"), Sum("Descuento"), Sum("Impuesto"), Sum("Total"), "");
                }
                Report("GetReportListadoDocumentos", docHead, Docs_);
                Report("GetReportListadoDocumentosImpuestos", docHead, Docs_);
                Report("GetReportListadoDocumentosUsuario", docHead, Docs_);
                Report("GetReportDocumentosCliente", docHead, Docs_);

                var productHead = new[] { "Producto", "Cantidad", "Monto" };
                List<string[]> ByProduct(Call c) => Filtered(c).Where(d => d.tipo != "ND").SelectMany(d => Lines(d.r).Select(l => (d.tipo, l)))
                    .GroupBy(x => S(x.l, "nombre", "descripcion")).OrderBy(g => g.Key)
                    .Select(g => Row(g.Key, g.Sum(x => Signed(x.tipo, N(x.l, "cantidad"))), g.Sum(x => Signed(x.tipo, LineAmount(x.l))))).ToList();
                Report("GetReportVentasProducto", productHead, ByProduct);
                Report("GetReportVentasProductoCliente", new[] { "Fecha", "Consecutivo", "Producto", "Cantidad", "Monto" }, c => c.Q("detallado") != "1"
                    ? ByProduct(c).Select(r => new[] { "", "" }.Concat(r).ToArray()).ToList()
                    : Filtered(c).Where(d => d.tipo != "ND").SelectMany(d => Lines(d.r).Select(l => Row(When(d.r), S(d.r, "Consecutivo"), S(l, "nombre", "descripcion"),
                        Signed(d.tipo, N(l, "cantidad")), Signed(d.tipo, LineAmount(l))))).ToList());

                Report("GetReportIngresoClientesResumido", new[] { "Cliente", "Documentos", "Total" }, c =>
                    Filtered(c).GroupBy(d => Customer(d.r)).OrderBy(g => g.Key).Select(g => Row(g.Key, g.Count(), g.Sum(d => Signed(d.tipo, N(d.r, "Total"))))).ToList());

                var payHead = new[] { "Forma de pago", "Documentos", "Monto" };
                List<string[]> ByPayment(Call c) => Filtered(c).Where(d => d.tipo != "NC").SelectMany(d =>
                    {
                        var pays = d.r.Properties().Where(p => p.Value is JArray).SelectMany(p => p.Value.OfType<JObject>()).Where(o => o["formaPago_id"] != null).ToList();
                        return pays.Count == 0 ? new[] { (doc: d.r, id: "", monto: N(d.r, "Total")) }
                            : pays.Select(p => (doc: d.r, id: S(p, "formaPago_id"), monto: p["monto"] != null ? N(p, "monto") : N(d.r, "Total"))).ToArray();
                    })
                    .GroupBy(x => (string)Store.Find("FormaDePago", "formaPago_id", x.id)?["nombre"] ?? "Sin indicar").OrderBy(g => g.Key)
                    .Select(g => Row(g.Key, g.Select(x => x.doc).Distinct().Count(), g.Sum(x => x.monto))).ToList();
                Report("GetReportTiposPagoFecha", payHead, ByPayment);
                Report("GetReportTiposPagoUsuarioFecha", payHead, ByPayment);

                Report("GetReportListadoClientesSaldo", new[] { "Cliente", "Facturas", "Saldo" }, c =>
                    Receivable(c).GroupBy(x => Customer(x.r)).OrderBy(g => g.Key).Select(g => Row(g.Key, g.Count(), g.Sum(x => x.k.balance))).Where(r => r[2] != Amount(0)).ToList());
                Report("GetReportEstadoCuenta", new[] { "Fecha", "Consecutivo", "Vence", "Total", "Abonos", "Saldo" }, c =>
                    Total(Receivable(c).Where(x => c.Q("detallado") == "1" || x.k.balance != 0).Select(x => Row(When(x.r), S(x.r, "Consecutivo"), x.k.due, N(x.r, "Total"), x.k.paid, x.k.balance)).ToList(),
                        "Saldo", "", "", "", "", Receivable(c).Sum(x => x.k.balance)));
                Report("GetReportAnalisisAntiguedadSaldos", new[] { "Cliente", "Al día", "1-30", "31-60", "61-90", "Más de 90", "Saldo" }, c =>
                {
                    DateTime cut = c.Date("date") ?? DateTime.Now;
                    int Bucket(DateTime due) => (cut.Date - due.Date).Days is var late && late <= 0 ? 0 : late <= 30 ? 1 : late <= 60 ? 2 : late <= 90 ? 3 : 4;
                    var open = Receivable(c).Where(x => x.k.balance != 0).ToList();
                    return open.GroupBy(x => c.Q("detallado") == "1" ? Customer(x.r) + " " + S(x.r, "Consecutivo") : Customer(x.r)).OrderBy(g => g.Key)
                        .Select(g => Row(new object[] { g.Key }.Concat(Enumerable.Range(0, 5).Select(b => (object)g.Where(x => Bucket(x.k.due) == b).Sum(x => x.k.balance)))
                            .Append(g.Sum(x => x.k.balance)).ToArray())).ToList();
                });
                Report("GetReportListadoVencimientos", new[] { "Vence", "Días vencida", "Cliente", "Consecutivo", "Saldo" }, c =>
                {
                    DateTime cut = c.Date("date") ?? DateTime.Now;
                    return Receivable(c).Where(x => x.k.balance != 0).OrderBy(x => x.k.due)
                        .Select(x => Row(x.k.due, Math.Max(0, (cut.Date - x.k.due.Date).Days), Customer(x.r), S(x.r, "Consecutivo"), x.k.balance)).ToList();
                });

                // Receptions: all are listed with the answer given to the supplier; the rejected ones stay out of the totals.
                var recHead = new[] { "Fecha", "Tipo", "Consecutivo", "Proveedor", "Moneda", "Impuesto", "Total", "Respuesta" };
                List<string[]> Rec(Call c, IEnumerable<JObject> list) => Total(list.Select(r => Row(When(r), S(r, "documento_id"), S(r, "consecutivo"), S(r, "proveedorNombre"),
                    S(r, "moneda_id"), N(r, "impuesto"), N(r, "total"), S(r, "respuesta"))).ToList(), "Total", "", "", "", "",
                    Accepted(list).Sum(r => Signed(S(r, "documento_id"), N(r, "impuesto"))), Accepted(list).Sum(r => Signed(S(r, "documento_id"), N(r, "total"))), "");
                IEnumerable<JObject> Accepted(IEnumerable<JObject> list) => list.Where(r => S(r, "respuesta") != "Rechazado");
                Report("GetReportListadoDocumentosCompra", recHead, c => Rec(c, Received(c).Where(r => S(r, "documento_id") == "FC")));
                Report("GetReportListadoRecepcionDocumentos", recHead, c => Rec(c, Received(c)));
                Report("GetReportListadoRecepcionesImpuestos", recHead, c => Rec(c, Received(c)));
                Report("GetReportListadoRecepcionDocumentosUsuario", recHead, c => Rec(c, Received(c)));
                Report("GetReportListadoRecepcionDocumentosProveedor", recHead, c => Rec(c, Received(c)));
                Report("GetReportListadoRecepcionDocumentosRespuestas", new[] { "Respuesta", "Documentos", "Total" }, c =>
                    Received(c).GroupBy(r => S(r, "respuesta")).OrderBy(g => g.Key).Select(g => Row(g.Key, g.Count(), g.Sum(r => Signed(S(r, "documento_id"), N(r, "total"))))).ToList());
            }
        }
    }
}
