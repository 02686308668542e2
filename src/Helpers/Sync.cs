/*
 * Coordinates data exchange with the sync server. It checks credentials, pulls each data set
 * through its repository, posts local deliveries and device version info, and schedules repeated
 * background runs. App.Syncing is the shared guard that keeps SyncAsync runs from overlapping.
 * App.PushIdChanged links credential checks to version posting: ValidateCredentials sets it when
 * it first stores a push route ID, and the next SyncAsync on load or SyncVersion posts version
 * info and clears it.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using ZalvoLio.Repository;
using ZalvoLio.Service;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalvoLio.Helpers
{
    public class Sync
    {
        /// <summary>
        /// Returns true only when credentials were accepted and every step completed. It returns
        /// false when a sync is already running without overrideSyncing, when there is no internet,
        /// or when credentials fail. Exceptions from the pull or post steps propagate to the caller
        /// after the finally block resets App.Syncing.
        /// </summary>
        public static async Task<bool> SyncAsync(bool all, bool onLoad, bool overrideSyncing = false)
        {
            bool retValue = false;

            // The non-short-circuit | binds tighter than &&, so this reads as (not syncing or
            // override) and online.
            if ((!App.Syncing) | overrideSyncing && Connectivity.NetworkAccess == NetworkAccess.Internet)
            {

                if (await ValidateCredentials())
                {
                    App.Syncing = true;

                    try
                    {
                        // Each repository gets its own DataService instance. The GetItemsAsync
                        // calls below are awaited one at a time, with the all flag passed through.
                        IDeliveryRepository _deliveryRepository = new DeliveryRepository(new DataService());
                        ILocationRepository _locationRepository = new LocationRepository(new DataService());
                        IProductRepository _productRepository = new ProductRepository(new DataService());
                        IRouteRepository _routeRepository = new RouteRepository(new DataService());
                        IVacationRepository _vacationRepository = new VacationRepository(new DataService());
                        IVersionRepository _versionRepository = new VersionRepository(new DataService());
                        ISyncTimeRepository _syncTimeRepository = new SyncTimeRepository(new DataService());
                        IRouteLocationProductRepository _routeLocationProductRepository = new RouteLocationProductRepository(new DataService());
                        IEditionRepository _editionRepository = new EditionRepository(new DataService());

                        await _locationRepository.GetItemsAsync(all);
                        await _routeLocationProductRepository.GetItemsAsync(all);

                        await _deliveryRepository.GetItemsAsync(all);

                        await _productRepository.GetItemsAsync(all);
                        await _routeRepository.GetItemsAsync(all);
                        await _editionRepository.GetItemsAsync(all);

                        await _vacationRepository.GetItemsAsync(all);

                        // When onLoad is set or a new push route ID was stored, version info is
                        // posted and the single-copy mode is reread from the local database.
                        if (onLoad || App.PushIdChanged)
                        {
                            if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationWhenInUse) == PermissionStatus.Granted)
                            {
                                App.LocationInUse = true;
                            }

                            await _versionRepository.PostItemAsync(GetVersionInfo());
                            App.PushIdChanged = false;

                            App.IsSingleCopy = await App.Database.IsSingleCopy();
                        }

                        // Local deliveries are posted only after every pull has finished.
                        await _deliveryRepository.PostItemsAsync();

                        await _syncTimeRepository.GetAsync();

                        // A cleanup failure is logged and does not fail the sync.
                        try
                        {
                            await App.DeleteDeliveryNotUsedAsync();
                        }
                        catch (Exception e)
                        {
                            Crashes.TrackError(e);
                        }
                    }
                    finally
                    {
                        // Cleared even when a step throws, or no later sync would run.
                        App.Syncing = false;
                    }

                    retValue = true;
                }
                else
                {
                    retValue = false;
                }
            }

            return retValue;
        }

        /// <summary>
        /// Returns true when the account lookup returns a record with a non-null Active value; the
        /// value of Active itself is not checked. User name and password are URL-escaped because
        /// they travel as path segments. On the first success with no stored PushRouteId, route
        /// managers are keyed by DistrictID and others by RouteID. PushIdChanged is then set so the
        /// next version post reports the new ID.
        /// </summary>
        public static async Task<bool> ValidateCredentials()
        {
            string syncUrl = Settings.GetPreference("SyncUrl");
            string userName = Settings.GetPreference("UserId");
            string password = Settings.GetPreference("Password");
            IAccountRepository repo = new AccountRepository(new DataService());
            var retValue = false;
            var url = $"{syncUrl}/hdapi/accounts/get/{App.CompanyId}/{Uri.EscapeDataString(userName)}/{Uri.EscapeDataString(password)}";

            var result = await repo.GetItemAsync(url);
            if (result != null && result.Active != null)
            {
                retValue = true;
                if (Settings.GetPreference("PushRouteId") == "!!!xxx!!!")
                {
                    if (result.RouteManager.ToLower() == "true")
                    {
                        Settings.SetPreference("PushRouteId", result.DistrictID);
                        App.PushRouteId = result.DistrictID;
                    }
                    else
                    {
                        Settings.SetPreference("PushRouteId", result.RouteID);
                        App.PushRouteId = result.RouteID;
                    }
                    App.PushIdChanged = true;
                }
                
            }

            return retValue;
        }

        public static async Task SyncVersion()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                IVersionRepository _versionRepository = new VersionRepository(new DataService());

                // Posts only when the push route ID changed; otherwise the call does nothing.
                if (App.PushIdChanged)
                {
                    if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationWhenInUse) == PermissionStatus.Granted)
                    {
                        App.LocationInUse = true;
                    }

                    await _versionRepository.PostItemAsync(GetVersionInfo());
                    App.PushIdChanged = false;
                }
            }
        }

        /// <summary>
        /// Builds a snapshot of App's device fields. Both timestamps use UTC: Systime as a long
        /// date string and UpdateDate as yyyy-MM-dd HH:mm:ss.
        /// </summary>
        public static ZalvoLio.Models.Version GetVersionInfo()
        {
            return new ZalvoLio.Models.Version
            {
                DeviceID =  App.DeviceId,
                DeviceModel = App.DeviceModel,
                DevicePlatform = App.DevicePlatform,
                DeviceUUID = App.DeviceUUID,
                DeviceVersion = App.DeviceVersion,
                PushID = App.PushId,
                RouteID = App.PushRouteId,
                SyncFlag = "1",
                Systime = DateTime.UtcNow.ToLongDateString(),
                VersionID = App.VersionId,
                UpdateDate = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"),
                VersionName = App.VersionName,
                LocationInUse = App.LocationInUse
            };
        }

        /// <summary>
        /// The timer callback returns false, so each timer fires once. The next timer is started on
        /// the main thread only after the sync attempt ends, so timer-driven syncs never overlap
        /// and each interval is measured from the end of the previous run. Errors are logged and do
        /// not stop the rescheduling.
        /// </summary>
        public static void ScheduleSyncTimer(int minutes)
        {
            Device.StartTimer(TimeSpan.FromMinutes(minutes), () =>
            {
                Task.Factory.StartNew(async () =>
                {
                    try
                    {
                        await SyncAsync(false, false, false);
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                    Device.BeginInvokeOnMainThread(() => ScheduleSyncTimer(minutes));
                });

                return false;
            });
        }
    }
}
