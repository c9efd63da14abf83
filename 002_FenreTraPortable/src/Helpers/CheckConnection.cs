/*
 * Probes an address with one GET and counts any reply below status 500 as the server answering;
 * any thrown error, including the ten-second timeout, counts as not answering.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace FenreTra.Portable.Helpers
{
    /// <summary>
    /// Tells whether the server at the given address answers at all.
    /// </summary>
    public class CheckConnection
    {
        public async Task<bool> CheckConnectionAsync(string url)
        {
            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                {
                    var response = await client.GetAsync(url);
                    // A 404 or 401 still counts as reachable; only 5xx statuses count as down.
                    return (int)response.StatusCode < 500;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
