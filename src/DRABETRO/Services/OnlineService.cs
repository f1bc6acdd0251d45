/*
 * Downloads the full session list from the backend's /sessions endpoint and reports the outcome as
 * a SessionWrapper instead of throwing. A success response body is deserialised as a JSON array of
 * Session. Any other status, or an HttpRequestException, gives Status Error with Sessions left
 * null.
 */
using Newtonsoft.Json;
using DRABETRO.Model;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DRABETRO.Services
{
    public class OnlineService : IOnlineService
    {
        /// <summary>
        /// Read once when the service is constructed, so a later change to the backend setting is
        /// not seen by this instance.
        /// </summary>
        readonly string BASE_URL = Helpers.Settings.BackendUrl;

        public async Task<SessionWrapper> GetAllSessions()
        {
            string path = "/sessions";

            Uri requestUri = new Uri(BASE_URL + path);

            // Creating the HttpClient
            HttpClient client = new HttpClient();
            try
            {
                HttpResponseMessage result = await client.GetAsync(requestUri);

                if (result.IsSuccessStatusCode)
                {
                    var response = JsonConvert.DeserializeObject<IList<Session>>(await result.Content.ReadAsStringAsync());
                    return new SessionWrapper()
                    {
                        Status = StatusCode.Success,
                        Sessions = response
                    };
                }
                else
                {
                    return new SessionWrapper()
                    {
                        Status = StatusCode.Error
                    };
                }
            }
            catch (HttpRequestException ex)
            {
                return new SessionWrapper()
                {
                    Status = StatusCode.Error
                };
            }
        }
    }
}
