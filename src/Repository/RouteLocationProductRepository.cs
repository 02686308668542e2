/*
 * Fetches route-location-product links for the current company, route, carrier flag and device
 * from the sync service and stores them locally, in full or incremental mode as the caller
 * chooses. PostItemsAsync is a stub that always returns false.
 */
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using ZalvoLio.Models;
using ZalvoLio.Service;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalvoLio.Repository
{
    public class RouteLocationProductRepository : IRouteLocationProductRepository
    {
        private IDataService _dataService;

        public RouteLocationProductRepository(IDataService dataService)
        {
            _dataService = dataService;
        }

        public async Task<IEnumerable<RouteLocationProduct>> GetItemsAsync(bool all)
        {
            List<RouteLocationProduct> RouteLocationProducts = new List<RouteLocationProduct>();

            // all=true requests "all" and bulk-saves in one transaction. false requests "syncDate"
            // and saves rows one by one with initialLoad false.
            string SyncType = (all) ? "all" : "syncDate";
            bool initialLoad = (SyncType == "all");

            var responseData = await _dataService.getDataFromService(
                App.SyncUrl + "/hdapi/routelocationproduct/get/" +
                App.CompanyId + "/" +
                App.RouteNumber + "/" +
                SyncType + "/" +
                App.IsCarrierRoute + "/" +
                App.DeviceId);

            if (responseData != null)
            {
                // The response is a quoted JSON string, so the code strips one character from each
                // end, unescapes the quotes and removes the slashes before deserializing. A parse
                // error is reported to App Center and leaves the list empty.
                responseData = responseData.Remove(responseData.Length - 1);
                responseData = responseData.Remove(0, 1);
                responseData = responseData.Replace("\\\"", "\"");
                responseData = responseData.Replace("/", "");

                try { RouteLocationProducts = JsonConvert.DeserializeObject<List<RouteLocationProduct>>(responseData); }
                catch (Exception ex) { Crashes.TrackError(ex); }
            }

            if (initialLoad)
            {
                // Inside the transaction each save runs synchronously on the supplied connection,
                // so a throw rolls back every row of the load.
                await App.Database.database.RunInTransactionAsync(tran =>
                {
                    foreach (RouteLocationProduct routeLocationProduct in RouteLocationProducts)
                        App.Database.SaveRouteLocationProduct(tran, routeLocationProduct, initialLoad);
                });
            }
            else
            {
                foreach (RouteLocationProduct routeLocationProduct in RouteLocationProducts)
                    await App.Database.SaveRouteLocationProductAsync(routeLocationProduct, initialLoad);
            }

            return RouteLocationProducts;
        }

        public Task<bool> PostItemsAsync()
        {
            return Task.FromResult(false);
        }
    }
}
