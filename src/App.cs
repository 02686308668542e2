/*
 * Registers the pages and repositories with the Prism container, copies stored preferences into
 * static fields that the view models read and write, and picks the first page. OnInitialized runs
 * LoadSettings before anything else, so the fields are filled before the sync timer starts or a
 * page opens. The database is opened on first use of Database and kept as one static instance,
 * which DeleteDatabase and DeleteDeliveryNotUsedAsync go through. The location and connectivity
 * helpers wrap the geolocator plugin and Xamarin.Essentials, so callers get a plain bool or find
 * the position in Latitude and Longitude.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Plugin.Geolocator;
using Prism;
using Prism.Ioc;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZalvoLio.Data;
using ZalvoLio.Helpers;
using ZalvoLio.Models;
using ZalvoLio.Repository;
using ZalvoLio.Service;
using ZalvoLio.Views;

namespace ZalvoLio
{
    /// <summary>
    /// The app a platform head starts. It holds the state the pages share, loaded from the stored
    /// preferences, and opens Activate on a phone that never activated, else Sync.
    /// </summary>
    public class App : PrismApplication
    {
        /// <summary>
        /// Backing field for Database; it is null until Database is first read.
        /// </summary>
        private static RouteDatabase database;

        /// <summary>
        /// Opens RouteSQLite.db3 on first access and hands back the same instance on every later
        /// read.
        /// </summary>
        public static RouteDatabase Database
        {
            get
            {
                if (database == null)
                {
                    // SpecialFolderOption.Create makes the folder if it is absent, so the path
                    // handed to RouteDatabase lies in an existing directory.
                    string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
                    database = new RouteDatabase(Path.Combine(folder, "RouteSQLite.db3"));
                }
                return database;
            }
        }

        /// <summary>
        /// Minutes between scheduled syncs, passed to Sync.ScheduleSyncTimer at start-up.
        /// </summary>
        public static int SyncTimerMinutes = 15;

        /// <summary>
        /// Day of week (0 for Sunday through 6 for Saturday) and the yyyyMMdd date of the edition
        /// being worked. DeliveryPageViewModel sets both on each navigation, and the map view model
        /// fills them with today's values while EditionInDate is still null.
        /// </summary>
        public static int EditionID;
        public static string EditionInDate;
        public static bool UseSequence;
        public static bool IsSingleCopy;
        /// <summary>
        /// Due stops that are neither TMC nor single copy. The delivery list sets this, and rows
        /// are removed from it as stops are verified.
        /// </summary>
        public static List<DeliveryLocation> LocationsBackground;
        /// <summary>
        /// Comma-separated route numbers; an empty value means the map shows RouteNumber alone.
        /// </summary>
        public static string MergeRouteNumber = string.Empty;
        /// <summary>
        /// Position read by GetLatitudeLongitude; it stays 0 until a read succeeds and keeps the
        /// last good value after a failed read.
        /// </summary>
        public static decimal Latitude;
        public static decimal Longitude;
        public static bool Syncing;
        public static bool PushIdChanged;
        public static bool LocationInUse;

        /// <summary>
        /// Filled from preferences by LoadSettings and kept as strings, so flags such as
        /// SpecialInstructionsOnly are parsed with bool.TryParse where they are used.
        /// </summary>
        public static string RouteNumber;
        public static string CompanyId;
        public static string SyncUrl;
        public static string IsCarrierRoute;
        public static string GroupId;
        public static string UserId;
        public static string Password;
        public static string Active;
        public static string RouteName;
        public static string PushRouteId;
        public static string PushId;
        public static string SpecialInstructionsOnly;

        public static string DeviceId;
        public static string DeviceUUID;
        public static string DeviceModel;
        public static string DevicePlatform;
        public static string DeviceVersion;
        public static string VersionId;
        public static string VersionName;

        /// <summary>
        /// Each RegisterForNavigation makes a page reachable by its class name in NavigateAsync
        /// strings such as "SyncPage" or "DeliveryPage?id=delivered"; a page left out here cannot
        /// be navigated to.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<NavigationPage>();
            containerRegistry.RegisterForNavigation<CustomMasterDetailPage>();
            containerRegistry.RegisterForNavigation<DirectionsPage>();
            containerRegistry.RegisterForNavigation<MapAllPage>();
            containerRegistry.RegisterForNavigation<MapNavigateRouteReroutingPage>();
            containerRegistry.RegisterForNavigation<MapNavigateRouteDemoPage>();
            containerRegistry.RegisterForNavigation<DatabasePage>();
            containerRegistry.RegisterForNavigation<AboutPage>();
            containerRegistry.RegisterForNavigation<ActivatePage>();
            containerRegistry.RegisterForNavigation<LoginPage>();
            containerRegistry.RegisterForNavigation<SyncPage>();
            containerRegistry.RegisterForNavigation<OptimizePage>();
            containerRegistry.RegisterForNavigation<DeliveryPage>();
            containerRegistry.RegisterForNavigation<DeliverySingleCopyPage>();
            containerRegistry.RegisterForNavigation<MapPage>();
            containerRegistry.RegisterForNavigation<MapPolyLinePage>();
            containerRegistry.RegisterForNavigation<MapDownloadPage>();
            containerRegistry.RegisterForNavigation<MergeRoutePage>();
            containerRegistry.RegisterForNavigation<MainPage>();

            // Plain Register gives each resolving view model its own new instance of the
            // implementation.
            containerRegistry.Register<IDataService, DataService>();
            containerRegistry.Register<ISyncEndPointRepository, SyncEndPointRepository>();
            containerRegistry.Register<IAccountRepository, AccountRepository>();
            containerRegistry.Register<ILocationRepository, LocationRepository>();
            containerRegistry.Register<IDeliveryRepository, DeliveryRepository>();
            containerRegistry.Register<IProductRepository, ProductRepository>();
            containerRegistry.Register<IRouteRepository, RouteRepository>();
            containerRegistry.Register<IVacationRepository, VacationRepository>();
        }

        protected override async void OnInitialized()
        {
            // Must run first, because the SyncUrl test below and the sync timer use the fields it
            // fills.
            LoadSettings();

            // A stored SyncUrl of "!!!xxx!!!" returns right after opening ActivatePage, so neither
            // the sync timer nor the Android service is started.
            if (SyncUrl == "!!!xxx!!!")
            {
                await NavigationService.NavigateAsync("ActivatePage");
                return;
            }

            Sync.ScheduleSyncTimer(SyncTimerMinutes);
            // The background service is started on Android only; the null-conditional call skips
            // it when no IAndroidService is registered.
            if (Device.RuntimePlatform == Device.Android)
            {
                DependencyService.Get<IAndroidService>()?.StartService();
            }
            await NavigationService.NavigateAsync("SyncPage");
        }

        /// <summary>
        /// Copies each preference into its static field. A DeviceId reading "!!!xxx!!!" is replaced
        /// by a new GUID and saved, so later starts reuse the same id.
        /// </summary>
        private static void LoadSettings()
        {
            RouteNumber = Settings.GetPreference("RouteNumber");
            CompanyId = Settings.GetPreference("CompanyId");
            SyncUrl = Settings.GetPreference("SyncUrl");
            IsCarrierRoute = Settings.GetPreference("IsCarrierRoute");
            GroupId = Settings.GetPreference("GroupId");
            UserId = Settings.GetPreference("UserId");
            Password = Settings.GetPreference("Password");
            Active = Settings.GetPreference("Active");
            RouteName = Settings.GetPreference("RouteName");
            PushRouteId = Settings.GetPreference("PushRouteId");
            PushId = Settings.GetPreference("PushId");
            SpecialInstructionsOnly = Settings.GetPreference("SpecialInstructionsOnly");

            DeviceId = Settings.GetPreference("DeviceId");
            if (DeviceId == "!!!xxx!!!")
            {
                // The "N" format gives 32 hex digits with no hyphens.
                DeviceId = Guid.NewGuid().ToString("N");
                Settings.SetPreference("DeviceId", DeviceId);
            }
            DeviceUUID = DeviceId;
            DevicePlatform = Device.RuntimePlatform;
            DeviceModel = DeviceInfo.Model;
            DeviceVersion = DeviceInfo.VersionString;
            VersionName = AppInfo.VersionString;
            // Joins the device id and the build string with no separator; for example, id "ab12"
            // and build "7" give "ab127".
            VersionId = DeviceId + AppInfo.BuildString;
        }

        public static bool IsLocationAvailable()
        {
            // Both checks are needed because the phone can have a location provider that the user
            // has turned off.
            return CrossGeolocator.Current.IsGeolocationAvailable && CrossGeolocator.Current.IsGeolocationEnabled;
        }

        /// <summary>
        /// Stores the phone's position in Latitude and Longitude, when it has one.
        /// </summary>
        public static void GetLatitudeLongitude()
        {
            if (!IsLocationAvailable())
            {
                return;
            }
            try
            {
                // .Result blocks the calling thread for up to the three-second timeout. If the
                // read fails or returns nothing, the exception is reported and Latitude and
                // Longitude keep their last values.
                var position = CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(3)).Result;
                Latitude = Convert.ToDecimal(position.Latitude);
                Longitude = Convert.ToDecimal(position.Longitude);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public static bool IsInternetAvailable()
        {
            // Only full internet access counts; local-only or constrained access gives false.
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }

        /// <summary>
        /// Empties the database: every table is dropped and made again.
        /// </summary>
        public static void DeleteDatabase()
        {
            // Dropping comes before creating, which leaves every table in place but empty.
            Database.DeleteTables();
            Database.CreateTables();
        }

        /// <summary>
        /// Passes straight through to the database, so callers need not reach Database themselves.
        /// </summary>
        public static Task<int> DeleteDeliveryNotUsedAsync()
        {
            return Database.DeleteDeliveryNotUsedAsync();
        }
    }
}
