/*
 * Fetches routes for the current company and route from the sync service and records whether any
 * of them is flagged SpecialInstructionsOnly. It then stores the routes locally in full or
 * incremental mode. Posting is a stub that returns false.
 */
using ZalvoLio.Models;
using ZalvoLio.Service;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalvoLio.Repository
{
    public class RouteRepository : IRouteRepository
    {
        private IDataService _dataService;

        public RouteRepository(IDataService dataService)
        {
            _dataService = dataService;
        }

        public async Task<IEnumerable<Route>> GetItemsAsync(bool all)
        {
            List<Route> Routes = new List<Route>();
            // read becomes true only after a successful parse. A null response or a parse error
            // therefore leaves the stored SpecialInstructionsOnly preference untouched.
            bool read = false;

            string SyncType = (all) ? "all" : "syncDate";
            bool initialLoad = (SyncType == "all");

            // Unlike the location and vacation URLs, this one ends at the carrier flag and carries
            // no device ID.
            var responseData = await _dataService.getDataFromService(
                App.SyncUrl + "/hdapi/route/get/" +
                App.CompanyId + "/" +
                App.RouteNumber + "/" +
                SyncType + "/" +
                App.IsCarrierRoute);

            if (responseData != null)
            {
                responseData = responseData.Remove(responseData.Length - 1);
                responseData = responseData.Remove(0, 1);
                responseData = responseData.Replace("\\\"", "\"");
                responseData = responseData.Replace("/", "");

                try { Routes = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Route>>(responseData); read = true; }
                catch (Exception ex) { Microsoft.AppCenter.Crashes.Crashes.TrackError(ex); }
            }

            //Pull back SpecialInstructionsOnly boolean
            bool specInstFlag = false;
            // The flag is true if at least one route sets it. A parsed but empty list stores
            // "False".
            foreach (var route in Routes)
            {
                if (route.SpecialInstructionsOnly)
                {
                    specInstFlag = true;
                }
            }
            //Persist in preferences for lock down and overlay of special instr locations, when the routes were read
            if (read)
            {
                Helpers.Settings.SetPreference("SpecialInstructionsOnly", specInstFlag.ToString());
            }

            if (initialLoad)
            {
                // Full loads save inside one transaction, while incremental loads await each save
                // in turn.
                await App.Database.database.RunInTransactionAsync(tran =>
                {
                    foreach (Route _route in Routes)
                        App.Database.SaveRoute(tran, _route, initialLoad);
                });
            }
            else
            {
                foreach (Route _route in Routes)
                    await App.Database.SaveRouteAsync(_route, initialLoad);
            }

            return Routes;
        }

        public Task<bool> PostItemsAsync()
        {
            return Task.FromResult(false);
        }
    }
}
