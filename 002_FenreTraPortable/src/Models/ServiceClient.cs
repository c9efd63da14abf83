/*
 * Builds every request in one place: Request joins the base URL and route, turns a query object's
 * public properties into escaped key=value pairs, attaches the bearer token and a JSON body, and
 * Get, Post and GetBytes send it through one shared HttpClient. Non-success statuses throw;
 * successful bodies are deserialized with Json.NET or returned as bytes.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// The HTTP calls the models make to the server: route "Model/Method" under Configuracion.urlApi
    /// (or another base), query from an object's properties, JSON body, bearer token.
    /// </summary>
    internal static class ServiceClient
    {
        /// <summary>
        /// One client for the app's lifetime; the token goes on each request, never on this shared
        /// instance, so calls with different tokens do not interfere.
        /// </summary>
        static readonly HttpClient http = new HttpClient();

        public static async Task<T> Get<T>(string route, string token, object query = null, string baseUrl = null)
        {
            return JsonConvert.DeserializeObject<T>(await Send(HttpMethod.Get, route, token, query, null, baseUrl));
        }

        public static async Task<T> Post<T>(string route, string token, object body, object query = null, string baseUrl = null)
        {
            return JsonConvert.DeserializeObject<T>(await Send(HttpMethod.Post, route, token, query, body, baseUrl));
        }

        public static async Task<byte[]> GetBytes(string route, string token, object query = null, string baseUrl = null)
        {
            using (var response = await http.SendAsync(Request(HttpMethod.Get, route, token, query, null, baseUrl)))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsByteArrayAsync();
            }
        }

        static async Task<string> Send(HttpMethod method, string route, string token, object query, object body, string baseUrl)
        {
            using (var response = await http.SendAsync(Request(method, route, token, query, body, baseUrl)))
            {
                // Throws HttpRequestException on a non-success status before the body is read, so
                // Get and Post never deserialize an error page.
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
        }

        static HttpRequestMessage Request(HttpMethod method, string route, string token, object query, object body, string baseUrl)
        {
            string url = (baseUrl ?? Configuracion.urlApi) + route;
            if (query != null)
            {
                // Example: new { cia_id = 5, busqueda = "a b" } gives the pairs cia_id=5 and
                // busqueda=a%20b.
                url += "?" + string.Join("&", query.GetType().GetProperties().Select(p =>
                    p.Name + "=" + Uri.EscapeDataString(Format(p.GetValue(query)))));
            }
            var request = new HttpRequestMessage(method, url);
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            return request;
        }

        static string Format(object value)
        {
            // DateTime values use a fixed pattern with no offset or fractions; other values use
            // the invariant culture, so 505.2m becomes "505.2" on any device, and null becomes an
            // empty string.
            if (value is DateTime date) return date.ToString("yyyy-MM-ddTHH:mm:ss");
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) ?? "";
        }
    }
}
