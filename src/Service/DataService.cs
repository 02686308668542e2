/*
 * Wraps one shared HttpClient for GET, POST and PUT calls. GET answers the body text, while POST
 * and PUT go through SendAsync, which sends the object as UTF-8 JSON and answers the response
 * body. Every call answers null on a non-success status or a thrown error. The bool methods turn
 * that null into false, and getOdataDataFromService parses the text into a JSON token tree.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;

namespace ZalvoLio.Service
{
    /// <summary>
    /// HTTP calls to the company's web service, bodies as JSON. A failed call is reported and answers
    /// null (reads) or false (posts).
    /// </summary>
    public class DataService : IDataService
    {
        /// <summary>
        /// A call running past 60 seconds throws, and the throw is caught, reported and answered
        /// with null.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        public async Task<string> getDataFromService(string queryString)
        {
            try
            {
                HttpResponseMessage response = await client.GetAsync(queryString);
                // Only thrown errors are reported; a non-success status returns null without a
                // report.
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return null;
        }

        public async Task<bool> postDataToService(string URL, object PostData)
        {
            // A successful response with an empty body gives "" rather than null, so it still
            // counts as true.
            return await SendAsync(HttpMethod.Post, URL, PostData) != null;
        }

        public Task<string> postDataToServiceReturnJson(string URL, object PostData)
        {
            return SendAsync(HttpMethod.Post, URL, PostData);
        }

        public async Task<bool> putDataToService(string URL, object PostData)
        {
            return await SendAsync(HttpMethod.Put, URL, PostData) != null;
        }

        public async Task<object> getOdataDataFromService(string queryString)
        {
            string json = await getDataFromService(queryString);
            // DeserializeObject without a type yields a JToken such as a JObject or JArray.
            return json == null ? null : JsonConvert.DeserializeObject(json);
        }

        private static async Task<string> SendAsync(HttpMethod method, string URL, object data)
        {
            try
            {
                var request = new HttpRequestMessage(method, URL)
                {
                    Content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json")
                };
                HttpResponseMessage response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return null;
        }
    }
}
