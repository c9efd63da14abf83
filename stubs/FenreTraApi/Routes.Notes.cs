// Part of the server stand-in: credit and debit notes and receipts made from an issued invoice or ticket.
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace FenreTraApi
{
    public static partial class Routes
    {
        static void MapNotes() => Notes.Register();

        static class Notes
        {
            static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

            internal static void Register()
            {
                // GET tipo (NC, ND, RC), tipoDocumento (FC, TQ), numero (id, consecutive or key) -> Reply<Factura> with its Saldo.
                // A receipt needs a credit invoice that still owes something.
                Map("Document/FindDocument", c =>
                {
                    var d = Source(c, c.Q("tipoDocumento"), c.Q("numero"));
                    if (d == null) return Reply.Fail("No existe el documento " + c.Q("numero"));
                    var r = (JObject)d.DeepClone();
                    r["Saldo"] = Saldo(c, d);
                    if (c.Q("tipo") == "RC" && !Credit(d)) return Reply.Fail("La factura " + d["FacturaId"] + " no es a crédito");
                    if (c.Q("tipo") == "RC" && (decimal)r["Saldo"] <= 0) return Reply.Fail("La factura " + d["FacturaId"] + " no tiene saldo pendiente");
                    return Reply.Of(r);
                });

                // POST {encabezado (ModeloDocumentosEncabezado), formaPago} -> Reply<Document>: the note issued, signed and sent (4 Hacienda).
                // facturaTipo "99" (another document) refers to nothing in the system.
                Map("Document/PostDocument", c =>
                {
                    var h = c.Body?["encabezado"] as JObject;
                    string tipo = (string)h?["tipo"], refTipo = (string)h?["facturaTipo"];
                    if (tipo is not ("NC" or "ND") || h["doc_documentoDetalle"] is not JArray lines || lines.Count == 0) return Reply.Fail("La nota no tiene tipo o líneas");
                    var origen = refTipo == "99" ? null : Source(c, refTipo, (string)h["facturaEncabezado_id"]);
                    if (refTipo != "99" && origen == null) return Reply.Fail("No existe el documento de referencia");
                    int used = Docs.Collections.Sum(n => c.Mine(n).Count(d => d["Clave"] != null));
                    if (used >= (int)c.Session.Cuenta["planDocumentos"]) return Reply.Fail("El plan no tiene documentos disponibles");

                    decimal rate = (decimal?)h["tipoCambio"] is decimal r && r > 0 ? r : 1;
                    decimal Amount(string name) => (decimal?)h[name] ?? 0;
                    decimal total = Math.Round((Amount("subTotal") - Amount("descuento") + Amount("impuesto") - Amount("ivaDevuelto") + Amount("monto_otrosCargos")) / rate, 2);
                    var doc = new JObject
                    {
                        ["Tipo"] = tipo, ["Serie_id"] = "A", ["facturaTipo"] = refTipo, ["cliente_id"] = h["cliente_id"], ["ClienteNombre"] = h["clienteNombre"],
                        ["ClienteIdentificacion"] = h["clienteIdentificacion"], ["ClienteIdentificacionTipo"] = h["clienteIdentificacionTipo"], ["ClienteTelefono"] = h["clienteTelefono"],
                        ["ClienteEmail"] = h["clienteEmail"], ["ClienteDireccion"] = h["clienteDireccion"], ["Moneda_id"] = h["moneda_id"], ["TipoCambio"] = rate,
                        ["Observacion"] = h["observacion"], ["SubTotal"] = Amount("subTotal"), ["Descuento"] = Amount("descuento"), ["Impuesto"] = Amount("impuesto"),
                        ["IvaDevuelto"] = Amount("ivaDevuelto"), ["monto_otrosCargos"] = Amount("monto_otrosCargos"), ["Total"] = total,
                        ["TotalShow"] = h["moneda_id"] + " " + total.ToString("N2", Inv), ["anulado"] = false,
                        ["doc_facturaFormaPago"] = c.Body["formaPago"] is JObject pago ? new JArray(pago) : new JArray(),
                        ["doc_facturaDetalle"] = new JArray(lines.Select(l => new JObject
                        {
                            ["producto_id"] = l["producto_id"], ["nombre"] = l["nombre"], ["descripcion"] = l["descripcion"], ["unidad_id"] = l["unidad_id"],
                            ["cabys"] = l["gen_producto"]?["segundo_codigo"], ["cantidad"] = l["cantidad"], ["precio"] = l["precio"], ["descuento"] = (decimal?)l["descuento"] ?? 0,
                            ["porcentajeExoneracion"] = l["porcentajeExoneracion"], ["doc_facturaImpuesto"] = l["doc_documentoImpuesto"]
                        }))
                    };
                    if (origen != null) doc["facturaId"] = origen["FacturaId"];
                    lock (Store.Sync)
                    {
                        Docs.Issue(c, doc, tipo == "NC" ? "03" : "02");
                        Docs.SetState(doc, 4);
                        Store.Add("Document", doc, "documentoId");
                    }
                    return Reply.Of(doc);
                });

                // POST {facturaId, monto, formaPago_id, observacion} -> Reply<Document>: a payment against the balance of a credit invoice.
                Map("Document/PostReceipt", c =>
                {
                    var b = c.Body as JObject;
                    var f = c.Mine("Factura").FirstOrDefault(x => Store.Same(x["FacturaId"], b?["facturaId"]));
                    if (f == null || !Credit(f)) return Reply.Fail("No existe la factura a crédito " + b?["facturaId"]);
                    decimal monto = (decimal?)b["monto"] ?? 0;
                    string moneda = (string)f["Moneda_id"] ?? "CRC";
                    lock (Store.Sync)
                    {
                        decimal saldo = Saldo(c, f);
                        if (monto <= 0 || monto > saldo) return Reply.Fail("El monto debe ser mayor que cero y no mayor que el saldo de la factura (" + saldo.ToString("N2", Inv) + ")");
                        var cia = c.Company;
                        var r = new JObject
                        {
                            ["Tipo"] = "RC", ["Cia_id"] = c.Cia, ["Serie_id"] = "A", ["Sucursal_id"] = cia["sucursal"] ?? "001", ["Terminal_id"] = cia["terminal"] ?? "00001",
                            ["facturaId"] = f["FacturaId"], ["cliente_id"] = f["Cliente_id"], ["ClienteNombre"] = f["ClienteNombre"], ["ClienteIdentificacion"] = f["ClienteIdentificacion"],
                            ["ClienteIdentificacionTipo"] = f["ClienteIdentificacionTipo"], ["ClienteEmail"] = f["ClienteEmail"], ["Moneda_id"] = moneda, ["Observacion"] = b["observacion"],
                            ["formaPago_id"] = b["formaPago_id"], ["Total"] = f["Total"], ["TotalShow"] = f["TotalShow"], ["TotalRecibo"] = monto,
                            ["TotalReciboShow"] = moneda + " " + monto.ToString("N2", Inv), ["Estado"] = 5, ["NombreEstado"] = "Aplicado", ["anulado"] = false, ["FechaRegistro"] = DateTime.Now
                        };
                        return Reply.Of(Store.Add("Document", r, "documentoId"));
                    }
                });
            }

            /// <summary>The caller's invoice (FC) or ticket (TQ) whose id, consecutive number or key is numero.</summary>
            static JObject Source(Call c, string tipoDocumento, string numero) =>
                string.IsNullOrWhiteSpace(numero) ? null : c.Mine(tipoDocumento == "TQ" ? "Tiquete" : "Factura").FirstOrDefault(d =>
                    new[] { "FacturaId", "Consecutivo", "Clave" }.Any(f => Store.Same(d[f], numero.Trim())));

            /// <summary>Sold on credit: Crédito (0) or VAT on credit up to 90 days (2, 10).</summary>
            static bool Credit(JObject f) => (string)f["DocumentoTipo"] is "0" or "2" or "10";

            /// <summary>What the invoice still owes: its total less the receipts not voided.</summary>
            static decimal Saldo(Call c, JObject f) => (decimal)f["Total"] - c.Mine("Document")
                .Where(r => Store.Same(r["Tipo"], "RC") && Store.Same(r["facturaId"], f["FacturaId"]) && (bool?)r["anulado"] != true).Sum(r => (decimal)r["TotalRecibo"]);
        }
    }
}
