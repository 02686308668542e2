/*
 * Shared location helpers. One calculates distance in miles and treats zero coordinates as
 * missing. The other runs a permission flow that prefers always-on location, falls back to
 * when-in-use, records the outcome in App.LocationInUse and reports it to the server.
 */
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZalvoLio.Repository;
using ZalvoLio.Service;
using System;
using System.Threading.Tasks;

namespace ZalvoLio.Helpers
{
    public static class Utility
    {
        /// <summary>
        /// Uses the Xamarin.Essentials great-circle distance in miles. If any coordinate is exactly
        /// 0, the result is forced to 0, which PositionChange reads as no usable distance.
        /// </summary>
        public static double CalculateDistance(double latitudeStart, double longitudeStart, double latitudeEnd, double longitudeEnd)
        {
            double distance = 0;

            distance = Location.CalculateDistance(latitudeStart, longitudeStart, latitudeEnd, longitudeEnd, DistanceUnits.Miles);

            if (latitudeStart == 0 || longitudeStart == 0 || latitudeEnd == 0 || longitudeEnd == 0)
            {
                distance = 0;
            }

            return distance;
        }

        /// <summary>
        /// Returns true when either always or when-in-use location is granted. On Android a
        /// disclosure alert is shown before the always request. An Unknown status after the request
        /// leaves the result false and App.LocationInUse untouched. An exception is logged, and the
        /// result stays as set so far.
        /// </summary>
        public static async Task<bool> RequestLocationPermission()
        {
            bool returnvalue = false;

            try
            {
                var currStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationAlways);
                if (currStatus != PermissionStatus.Granted)
                {
                    if (Device.RuntimePlatform.Equals("Android"))
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Background",
                            "This app collects location data to enable delivery verification even when the app is closed or not in use.",
                            "Ok");
                    }

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.LocationAlways });
                    currStatus = results[Permission.LocationAlways];
                }

                if (currStatus == PermissionStatus.Granted)
                {
                    App.LocationInUse = true;
                    returnvalue = true;

                }
                else if (currStatus != PermissionStatus.Unknown)
                {
                    // A denied always request can still leave when-in-use granted, which is
                    // accepted.
                    if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationWhenInUse) == PermissionStatus.Granted)
                    {
                        App.LocationInUse = true;
                        returnvalue = true;
                    }
                    else
                    {
                        App.LocationInUse = false;
                        returnvalue = false;

                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Warning",
                            "App will not work properly without location services turned on. Please go to Settings and turn on Location Services.",
                            "Ok");
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }

            // Version info is posted whenever the device is online, whatever the permission
            // outcome, so the server receives the current LocationInUse.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                IVersionRepository _versionRepository = new VersionRepository(new DataService());
                await _versionRepository.PostItemAsync(Sync.GetVersionInfo());
            }

            return returnvalue;
        }
    }
}
