/*
 * Fetches a single SyncEndPoint from whatever URL the caller passes. It returns an empty
 * SyncEndPoint when the call yields null or the JSON cannot be parsed.
 */
using ZalvoLio.Models.SyncModels;
using ZalvoLio.Service;
using System;
using System.Threading.Tasks;

namespace ZalvoLio.Repository
{
    public class SyncEndPointRepository : ISyncEndPointRepository
    {
        private IDataService _dataService;

        public SyncEndPointRepository(IDataService dataService)
        {
            _dataService = dataService;
        }

        public async Task<SyncEndPoint> GetItemAsync(string Url)
        {
            SyncEndPoint endPoint = new SyncEndPoint();

            var responseData = await _dataService.getDataFromService(Url);

            if (responseData != null)
            {
                // Trims the wrapping characters and unescapes the quotes but, unlike the list
                // fetches, keeps forward slashes in the payload.
                responseData = responseData.Remove(responseData.Length - 1);
                responseData = responseData.Remove(0, 1);
                responseData = responseData.Replace("\\\"", "\"");

                try { endPoint = Newtonsoft.Json.JsonConvert.DeserializeObject<SyncEndPoint>(responseData); }
                catch (Exception ex) { Microsoft.AppCenter.Crashes.Crashes.TrackError(ex); }
            }

            return endPoint;
        }
    }
}
