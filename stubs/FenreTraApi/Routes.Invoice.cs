// Part of the server stand-in: the XML of an issued invoice, ticket or note and Hacienda's answer to it.
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace FenreTraApi
{
    public static partial class Routes
    {
        static void MapInvoice()
        {
            // GET tipo (FC, TQ, NC, ND), idDocumento, respuesta -> the document's XML, or Hacienda's answer once it gave one.
            Map("Factura/GetXML", c =>
            {
                string tipo = c.Q("tipo");
                var (collection, idField) = tipo switch { "FC" => ("Factura", "FacturaId"), "TQ" => ("Tiquete", "FacturaId"), _ => ("Document", "documentoId") };
                var d = c.Mine(collection).FirstOrDefault(r => Store.Same(r[idField], c.Long("idDocumento")) && (collection != "Document" || Store.Same(r["Tipo"], tipo)));
                bool answer = c.Bool("respuesta");
                if (d?["Clave"] == null || answer && (int)d["Estado"] < 5)
                {
                    c.Http.Response.StatusCode = 404;
                    return Array.Empty<byte>();
                }
                var xml = answer ? Answer(c, d) : Xml(c, tipo, d);
                return Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + xml);
            });
        }

        static JToken Field(JObject d, string name) => d.GetValue(name, StringComparison.OrdinalIgnoreCase);

        /// <summary>The electronic document as stored: key, number, issuer, receiver, lines and summary.</summary>
        static XElement Xml(Call c, string tipo, JObject d)
        {
            string root = tipo switch { "FC" => "FacturaElectronica", "TQ" => "TiqueteElectronico", "NC" => "NotaCreditoElectronica", _ => "NotaDebitoElectronica" };
            var cia = c.Company;
            int n = 0;
            return new XElement(root,
                new XElement("Clave", d["Clave"]),
                new XElement("CodigoActividad", Field(d, "CodigoActividad")),
                new XElement("NumeroConsecutivo", d["Consecutivo"]),
                new XElement("FechaEmision", Store.DateOf(Field(d, "FechaRegistro"))?.ToString("s")),
                new XElement("Emisor", new XElement("Nombre", cia["nombre"]), new XElement("Identificacion", cia["identificacion"])),
                new XElement("Receptor", new XElement("Nombre", Field(d, "ClienteNombre")), new XElement("Identificacion", Field(d, "ClienteIdentificacion"))),
                new XElement("CondicionVenta", Field(d, "DocumentoTipo")),
                new XElement("DetalleServicio", (d["doc_facturaDetalle"] as JArray ?? new JArray()).Select(l => new XElement("LineaDetalle",
                    new XElement("NumeroLinea", ++n),
                    new XElement("Codigo", l["cabys"]),
                    new XElement("Cantidad", l["cantidad"]),
                    new XElement("Detalle", l["nombre"]),
                    new XElement("PrecioUnitario", l["precio"]),
                    new XElement("MontoDescuento", l["descuento"]),
                    (l["doc_facturaImpuesto"] as JArray ?? new JArray()).Select(t => new XElement("Impuesto",
                        new XElement("Codigo", t["codigo"]), new XElement("Monto", t["monto"]), new XElement("MontoExoneracion", t["monto_exonerado"]))),
                    l["exoneracion_numero_documento"]?.Type == JTokenType.String ? new XElement("Exoneracion",
                        new XElement("TipoDocumento", l["exoneracion_tipo_documento"]), new XElement("NumeroDocumento", l["exoneracion_numero_documento"]),
                        new XElement("NombreInstitucion", l["exoneracion_nombre_institucion"]), new XElement("PorcentajeExoneracion", l["porcentajeExoneracion"])) : null))),
                (d["doc_facturaOtrosCargos"] as JArray ?? new JArray()).Select(o => new XElement("OtrosCargos",
                    new XElement("TipoDocumento", o["tipoDocumento"]), new XElement("Detalle", o["detalle"]), new XElement("MontoCargo", o["montoCargo"]))),
                new XElement("ResumenFactura",
                    new XElement("CodigoTipoMoneda", new XElement("CodigoMoneda", Field(d, "Moneda_id") ?? "CRC"), new XElement("TipoCambio", Field(d, "TipoCambio") ?? 1)),
                    new XElement("TotalVenta", Field(d, "SubTotal")),
                    new XElement("TotalDescuentos", Field(d, "Descuento")),
                    new XElement("TotalImpuesto", Field(d, "Impuesto")),
                    new XElement("TotalOtrosCargos", Field(d, "monto_otrosCargos")),
                    new XElement("TotalComprobante", Field(d, "Total"))),
                d["Contingencia"] is JObject k ? new XElement("InformacionReferencia",
                    new XElement("TipoDoc", k["tipoContingencia"]), new XElement("Numero", k["numero"]), new XElement("FechaEmision", k["fecha"]),
                    new XElement("Codigo", k["codigo"]), new XElement("Razon", k["razon"])) : null);
        }

        /// <summary>Hacienda's answer: 1 accepted or 3 rejected, with its message.</summary>
        static XElement Answer(Call c, JObject d) => new XElement("MensajeHacienda",
            new XElement("Clave", d["Clave"]),
            new XElement("NombreEmisor", c.Company["nombre"]),
            new XElement("NumeroCedulaEmisor", c.Company["identificacion"]),
            new XElement("NombreReceptor", Field(d, "ClienteNombre")),
            new XElement("Mensaje", (int)d["Estado"] == 5 ? 1 : 3),
            new XElement("DetalleMensaje", d["MensajeHacienda"] ?? d["NombreEstado"]),
            new XElement("MontoTotalImpuesto", Field(d, "Impuesto")),
            new XElement("TotalFactura", Field(d, "Total")));
    }
}
