/*
 * Moves delivery locations between the sync web service and the local database, using App's static
 * URL, IDs and database. GetItemsAsync pulls and stores locations, and PostItemsAsync pushes the
 * rows the database reports as pending. OptimizeRoutes sends the route's locations, optionally led
 * by the device position, to a routing service and saves the returned list. Both posts send a
 * Login whose credentials come from preferences.
 */
using ZalvoLio.Helpers;
using ZalvoLio.Models;
using ZalvoLio.Models.SyncModels;
using ZalvoLio.Service;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalvoLio.Repository
{
    public class LocationRepository : ILocationRepository
    {
        private IDataService _dataService;

        public LocationRepository(IDataService dataService)
        {
            _dataService = dataService;
        }

        public async Task<IEnumerable<Location>> GetItemsAsync(bool all)
        {
            List<Location> Locations = new List<Location>();

            // all selects an "all" fetch, and anything else a "syncDate" fetch. The same choice
            // decides below whether rows are saved in one transaction or one at a time.
            string SyncType = (all) ? "all" : "syncDate";
            bool initialLoad = (SyncType == "all");

            var responseData = await _dataService.getDataFromService(
                App.SyncUrl + "/hdapi/location/get/" +
                App.CompanyId + "/" +
                App.RouteNumber + "/" +
                SyncType + "/" +
                App.IsCarrierRoute + "/" +
                App.DeviceId);

            if (responseData != null)
            {
                // The payload arrives as a JSON string wrapped in one extra character at each end,
                // with escaped quotes. The code trims both ends, unescapes the quotes, then drops
                // every forward slash, including any inside field values. A failed parse is logged
                // to App Center and leaves the list empty.
                responseData = responseData.Remove(responseData.Length - 1);
                responseData = responseData.Remove(0, 1);
                responseData = responseData.Replace("\\\"", "\"");
                responseData = responseData.Replace("/", "");

                try { Locations = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Location>>(responseData); }
                catch (Exception ex) { Microsoft.AppCenter.Crashes.Crashes.TrackError(ex); }
            }

            if (initialLoad)
            {
                // A full load saves all rows inside one transaction, so an exception in any save
                // rolls the whole batch back. Incremental rows are saved one at a time.
                await App.Database.database.RunInTransactionAsync(tran =>
                 {
                     foreach (Location _location in Locations)
                         App.Database.SaveLocation(tran, _location, initialLoad);
                 });
            }
            else
            {
                foreach (Location _location in Locations)
                    await App.Database.SaveLocationAsync(_location, initialLoad);
            }

            return Locations;
        }



        public async Task<bool> OptimizeRoutes()
        {

            LocationSync SyncData = new LocationSync();
            Login _login = new Login();
            var myLocations = new List<Location>();
            var success = false;

            var locationAvailable = App.IsLocationAvailable();

            if (App.IsLocationAvailable())
            {
                try
                {
                    var locator = Plugin.Geolocator.CrossGeolocator.Current;
                    locator.DesiredAccuracy = 50;

                    // Waits at most three seconds for a fix at a desired accuracy of 50 metres.
                    // Any exception, including a timeout, clears locationAvailable, so the route
                    // is sent without the device position.
                    var position = await locator.GetPositionAsync(
                        TimeSpan.FromSeconds(3),
                        null,
                        true);

                    App.Latitude = Convert.ToDecimal(position.Latitude);
                    App.Longitude = Convert.ToDecimal(position.Longitude);



                }
                catch (Exception)
                {
                    locationAvailable = false;
                }
            }
            if (locationAvailable)
            {
                myLocations = await App.Database.GetDeliveryLocationsByRouteIDAsync(App.RouteNumber, false);
                // The pseudo-location takes the state of the first stored location, or "TX" when
                // the route has none.
                var state = "TX";

                if (myLocations.Count > 0)
                {
                    state = myLocations[0].State;
                }

                Location _location = new Location();
                _location.LocationName = "My Location";
                _location.Latitude = App.Latitude.ToString(); // current location
                _location.Longitude = App.Longitude.ToString(); // current location
                _location.State = state;
                // This sentinel ID marks the device-position entry so it can be skipped when the
                // result is saved back. Inserting it at index 0 puts it first in the request.
                _location.LocationID = "xxx!!!xxx";


                myLocations.Insert(0, _location);






            }
            else
            {
                myLocations = await App.Database.GetDeliveryLocationsByRouteIDAsync(App.RouteNumber, false);
            }


            if (myLocations.Count > 0)
            {
                SyncData.Login = _login;
                SyncData.Locations = myLocations;

               string routeOptimizer = Helpers.Settings.GetPreference("RouteOptimizerService");
               // The stored RouteOptimizerService preference is used as the base URL unless it
               // equals the marker value, in which case a built-in default endpoint is used.
               var responseData = await _dataService.postDataToServiceReturnJson((routeOptimizer != "!!!xxx!!!" ? routeOptimizer : "https://arcgis.routing.example") + "/arcgisapi/route",
                    SyncData);

               if (responseData != null)
                {
                    responseData = responseData.Remove(responseData.Length - 1);
                    responseData = responseData.Remove(0, 1);
                    responseData = responseData.Replace("\\\"", "\"");
                    responseData = responseData.Replace("/", "");

                    // Unlike GetItemsAsync, a parse failure here is not caught and reaches the
                    // caller. Every returned row except the sentinel is set to SyncFlag "0" and
                    // Active "1" before saving. success becomes true only when a response arrived.
                    List<Location> Locations = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Location>>(responseData);
                    foreach (var _item in Locations)
                    {
                        if (_item.LocationID != "xxx!!!xxx")
                        {
                            _item.SyncFlag = "0";
                            _item.Active = "1";
                            await App.Database.SaveLocationAsync(_item, false);
                        }
                    }

                    success = true;
                }
            }

            return success;
        }




        public async Task<bool> PostItemsAsync()
        {
            LocationSync SyncData = new LocationSync();
            Login _login = new Login();
            var myLocations = new List<Location>();
            var success = false;

            // Rows are set to SyncFlag "0" and saved only after the post reports success. If the
            // post fails, they are left as they were.
            myLocations = await App.Database.GetLocationForPush();

            if (myLocations.Count > 0)
            {
                SyncData.Login = _login;
                SyncData.Locations = myLocations;

                success = await _dataService.postDataToService(
                    App.SyncUrl + "/hdapi/location/post",
                    SyncData);

                if (success)
                {
                    foreach (var location in myLocations)
                    {
                        location.SyncFlag = "0";
                        await App.Database.SaveLocationAsync(location, false);
                    }
                }
            }

            return success;
        }
    }
}
