// Part of the server stand-in: the in-memory data of the run (collections of records), the Reply envelope, paging and search.
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace FenreTraApi
{
    /// <summary>
    /// The answer envelope the app reads as Reply&lt;T&gt;.
    /// </summary>
    public class Reply
    {
        public bool Ok { get; set; }
        public string Msg { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)] // absent, not null: the app reads Reply<bool>/Reply<int>
        public object Obj { get; set; }
        public decimal Total { get; set; }

        public static Reply Of(object obj, decimal total = 0, string msg = "") => new Reply { Ok = true, Obj = obj, Total = total, Msg = msg };
        public static Reply Fail(string msg, object obj = null) => new Reply { Ok = false, Msg = msg, Obj = obj };
    }

    /// <summary>
    /// Records (JObject) by collection name, seeded from seed.json, kept for the run.
    /// </summary>
    public static class Store
    {
        static readonly Dictionary<string, List<JObject>> collections = new(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, long> counters = new();
        public static readonly object Sync = new();

        public static void Load(string path)
        {
            lock (Sync)
            {
                collections.Clear();
                counters.Clear();
                foreach (var p in JObject.Parse(File.ReadAllText(path)).Properties())
                {
                    if (p.Value is JArray a) collections[p.Name] = a.OfType<JObject>().ToList();
                }
            }
        }

        /// <summary>A snapshot of a collection (empty when it has no records yet).</summary>
        public static List<JObject> All(string name)
        {
            lock (Sync) return collections.TryGetValue(name, out var list) ? list.ToList() : new List<JObject>();
        }

        /// <summary>Adds a record; when idField is given and empty in the record, gives it the next number.</summary>
        public static JObject Add(string name, JObject record, string idField = null)
        {
            lock (Sync)
            {
                if (!collections.TryGetValue(name, out var list)) collections[name] = list = new List<JObject>();
                if (idField != null && (record[idField] == null || record[idField].ToString() is "" or "0"))
                {
                    record[idField] = list.Select(r => long.TryParse((string)r[idField], out var n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
                }
                list.Add(record);
                return record;
            }
        }

        public static JObject Find(string name, string field, object value) =>
            All(name).FirstOrDefault(r => Same(r[field], value));

        public static bool Remove(string name, string field, object value)
        {
            lock (Sync) return collections.TryGetValue(name, out var list) && list.RemoveAll(r => Same(r[field], value)) > 0;
        }

        /// <summary>The next number of a named sequence (1, 2, ...).</summary>
        public static long Next(string counter)
        {
            lock (Sync) return counters[counter] = counters.GetValueOrDefault(counter) + 1;
        }

        public static bool Same(JToken token, object value) =>
            token != null && string.Equals(Text(token), Convert.ToString(value, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);

        static string Text(JToken t) => t is JValue v ? Convert.ToString(v.Value, CultureInfo.InvariantCulture) : t.ToString();

        public static DateTime? DateOf(JToken t) => t?.Type == JTokenType.Date ? (DateTime)t :
            DateTime.TryParse((string)t, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;

        /// <summary>
        /// Filters by the call's busqueda (any text field contains it) and, when dateField is given, by its
        /// date range (fechaInicio/fechaFin, dateStart/dateEnd or dateIn/dateFn, whole days); then takes
        /// cantidad records from the start index indice (cantidad 0: all). Total is the filtered count.
        /// </summary>
        public static Reply Page(Call c, IEnumerable<JObject> items, string dateField = null)
        {
            string text = c.Q("busqueda") ?? c.Q("search") ?? "";
            var list = items.Where(r => text == "" || r.Properties().Any(p => p.Value.Type == JTokenType.String &&
                ((string)p.Value)?.Contains(text, StringComparison.OrdinalIgnoreCase) == true));
            DateTime? from = c.Date("fechaInicio") ?? c.Date("dateStart") ?? c.Date("dateIn");
            DateTime? to = c.Date("fechaFin") ?? c.Date("dateEnd") ?? c.Date("dateFn");
            if (dateField != null)
            {
                list = list.Where(r => DateOf(r[dateField]) is DateTime d &&
                    (from == null || d.Date >= from.Value.Date) && (to == null || d.Date <= to.Value.Date));
            }
            var all = list.ToList();
            int size = c.Int("cantidad");
            var page = all.Skip(Math.Max(0, c.Int("indice"))).Take(size > 0 ? size : int.MaxValue);
            return Reply.Of(new JArray(page), all.Count);
        }
    }
}
