using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace AN.InstrumentManager.UI.DeviceDiscovery.Http
{
    /// <summary>
    /// SSDP HTTP Client
    ///
    /// Requests the XML definition of the discovered SSDP device
    /// </summary>
    public class SsdpHttpClient : IDisposable
    {
        /// <summary>
        /// One client is shared across all requests and is released by Dispose.
        /// </summary>
        private readonly HttpClient _httpClient;      // HTTP Client

        public SsdpHttpClient()
        {
            // Create HttpClient
            _httpClient = new HttpClient
            {
                // Set the timeout on the request to 3s - this is quite generous really
                Timeout = TimeSpan.FromSeconds(3)
            };
        }

        /// <summary>
        /// Makes an async request for the UPnP XML of a discovered device
        /// </summary>
        /// <param name="uri">Uri that contains the device XML</param>
        /// <returns></returns>
        public async Task<string> GetSsdpXmlAsync(Uri uri)
        {
            try
            {
                // A device that does not answer within 3 s makes GetAsync throw, and the catch
                // below turns that into null.
                var response = await _httpClient.GetAsync(uri);

                if (response.IsSuccessStatusCode == true)
                {
                    // A successful response was received, convert it to a string
                    byte[] buffer = await response.Content.ReadAsByteArrayAsync();
                    // The body is always decoded as UTF-8, whatever charset the response declares.
                    return Encoding.UTF8.GetString(buffer);
                }
            }
            catch
            {
                // Any failure, including a timeout or a bad URI, gives null, the same as a
                // non-success status, so callers can't tell them apart.
                return null;
            }

            return null;
        }

        public void Dispose()
        {
            _httpClient?.Dispose();
        }
    }
}
