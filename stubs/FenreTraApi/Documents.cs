// Part of the server stand-in: document numbering and key (Costa Rica's format), states, the tax authority's answer, PDFs.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace FenreTraApi
{
    public static class Docs
    {
        /// <summary>The collections that hold issued documents (counted against the plan).</summary>
        public static readonly List<string> Collections = new() { "Factura", "Tiquete", "Document" };

        /// <summary>The app's list of states (AdvancedVM): 1, 2 and 4 are pending, 5 and 6 final.</summary>
        public static readonly Dictionary<int, string> States = new() { [1] = "Firmando", [2] = "Enviando", [4] = "Hacienda", [5] = "Aceptado", [6] = "Rechazado" };

        /// <summary>Consecutive number: sucursal (3) + terminal (5) + document type (2) + number (10).</summary>
        public static string Consecutive(string sucursal, string terminal, string tipo, long number) =>
            sucursal.PadLeft(3, '0') + terminal.PadLeft(5, '0') + tipo.PadLeft(2, '0') + number.ToString().PadLeft(10, '0');

        /// <summary>Key: 506 + ddMMyy + identification (12) + consecutive (20) + situation (1) + security code (8).</summary>
        public static string Key(DateTime date, string identificacion, string consecutive, int situacion, string security) =>
            "506" + date.ToString("ddMMyy") + new string(identificacion.Where(char.IsDigit).ToArray()).PadLeft(12, '0') + consecutive + situacion + security;

        /// <summary>
        /// Gives a document of type tipo (01 factura, 02 nota de débito, 03 nota de crédito, 04 tiquete...) the next
        /// consecutive number and its key in the caller's company, its date, and state 1 (Firmando).
        /// situacion: 1 normal, 2 contingencia, 3 sin internet.
        /// </summary>
        public static JObject Issue(Call c, JObject doc, string tipo, int situacion = 1)
        {
            var cia = c.Company;
            string sucursal = (string)cia["sucursal"] ?? "001", terminal = (string)cia["terminal"] ?? "00001";
            string consecutive = Consecutive(sucursal, terminal, tipo, Store.Next($"{c.Cia}/{sucursal}/{terminal}/{tipo}"));
            DateTime now = DateTime.Now;
            doc["Cia_id"] = c.Cia;
            doc["Sucursal_id"] = sucursal;
            doc["Terminal_id"] = terminal;
            doc["Consecutivo"] = consecutive;
            doc["Clave"] = Key(now, (string)cia["identificacion"], consecutive, situacion, RandomNumberGenerator.GetInt32(100000000).ToString("D8"));
            doc["FechaRegistro"] = now;
            SetState(doc, 1);
            return doc;
        }

        public static void SetState(JObject doc, int estado, string mensaje = null)
        {
            doc["Estado"] = estado;
            doc["NombreEstado"] = States[estado];
            if (mensaje != null) doc["MensajeHacienda"] = mensaje;
        }

        public static bool Pending(JObject doc) => (int?)doc["Estado"] is 1 or 2 or 4;

        /// <summary>
        /// The tax authority's answer to a pending document, given when the app runs it: the first failed
        /// check rejects it (state 6) with that reason; a complete key and number and all checks passed
        /// accept it (state 5). A finished document keeps its state. Returns whether it is accepted.
        /// </summary>
        public static bool Decide(JObject doc, params (bool ok, string reason)[] checks)
        {
            if (Pending(doc))
            {
                var all = new List<(bool ok, string reason)>
                {
                    (((string)doc["Clave"])?.Length == 50 && ((string)doc["Clave"]).All(char.IsDigit), "La clave no tiene 50 dígitos"),
                    (((string)doc["Consecutivo"])?.Length == 20, "El consecutivo no tiene 20 dígitos")
                };
                all.AddRange(checks);
                var failed = all.FirstOrDefault(x => !x.ok);
                if (failed.reason == null) SetState(doc, 5, "Aceptado");
                else SetState(doc, 6, "Rechazado: " + failed.reason);
            }
            return (int?)doc["Estado"] == 5;
        }

        /// <summary>Whether an identification number fits its type: 01 física 9 digits, 02 jurídica 10, 03 DIMEX 11-12, 04 NITE 10.</summary>
        public static bool IdOk(string tipo, string numero) =>
            numero != null && numero.All(char.IsDigit) && (tipo switch
            {
                "01" => numero.Length == 9,
                "02" or "04" => numero.Length == 10,
                "03" => numero.Length is 11 or 12,
                _ => numero.Length > 0
            });
    }

    public static class Pdf
    {
        /// <summary>A PDF (A4, Helvetica) with a bold title and the given lines, as many pages as they need.</summary>
        public static byte[] Lines(string title, IEnumerable<string> lines)
        {
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            var bold = builder.AddStandard14Font(Standard14Font.HelveticaBold);
            var page = builder.AddPage(PageSize.A4);
            double y = page.PageSize.Height - 50;
            page.AddText(Clean(title), 14, new PdfPoint(40, y), bold);
            y -= 24;
            foreach (string line in lines)
            {
                if (y < 40)
                {
                    page = builder.AddPage(PageSize.A4);
                    y = page.PageSize.Height - 50;
                }
                page.AddText(Clean(line), 10, new PdfPoint(40, y), font);
                y -= 14;
            }
            return builder.Build();
        }

        // PdfPig writes the standard fonts in StandardEncoding: accents are dropped (á -> a) and other non-ASCII becomes "?".
        static string Clean(string text) => new string((text ?? "").Normalize(NormalizationForm.FormD)
            .Where(ch => CharUnicodeInfo.GetUnicodeCategory(ch) != UnicodeCategory.NonSpacingMark).Select(ch => ch >= ' ' && ch <= '~' ? ch : '?').ToArray());
    }
}
