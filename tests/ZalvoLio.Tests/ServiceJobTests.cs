/*
 * Drives the app through activation, login, sync, optimize and the timed sync against an
 * in-process Service, and checks results both in App.Database on the phone and in service.Store on
 * the service. Each test creates its Service in a using block, so it is disposed when the test
 * ends. Phones.Activate brings a phone through activation, and Phones.NewDataFolder with
 * Phones.StartIn lets a second phone start over the same data. Phone steps are text commands
 * passed to Execute, and assertions read the screen text that Until returns once its predicate
 * holds. The last test skips the service and feeds repositories fixed replies through the nested
 * Canned class.
 */
using System.Linq;
using System.Text.Json.Nodes;
using HdApi;
using Xamarin.Essentials;
using Xunit;
using ZalvoLio.Models;
using ZalvoLio.Repository;
using ZalvoLio.Service;

namespace ZalvoLio.Tests
{
    /// <summary>Activate, login, sync, optimize and the periodic sync, against the service stand-in.</summary>
    public class ServiceJobTests
    {
        [Fact]
        public void ActivateSyncsTheRouteIntoTheDatabaseAndSchedulesTheSync()
        {
            using var service = new Service();
            // Activation alone must fill the local database from the service's seeded route, and
            // leave exactly one row in the service's versions table.
            var phone = Phones.Activate(service);

            Assert.Equal(8, App.Database.GetLocationsAsync().Result.Count);
            Assert.Equal(2, App.Database.GetProductsAsync().Result.Count);
            Assert.Single(App.Database.GetRoutesAsync().Result);
            Assert.Equal(2, App.Database.GetEditionsAsync().Result.Count);
            Assert.Equal(9, App.Database.GetRouteLocationProductAsync().Result.Count);
            Assert.Single(App.Database.GetVacationsAsync().Result);
            Assert.Contains(App.Database.GetDeliveryAsync().Result, d => d.LocationID == "L3");
            Assert.Single(service.Store.Table("versions"));
            Assert.Equal("101", Preferences.Get("CompanyId", null));
            // A pending platform timer is the sign that the periodic sync was scheduled.
            Assert.True(phone.Platform.PendingTimers > 0);
        }

        /// <summary>
        /// The cases are an unknown group, a wrong password, and valid credentials while offline,
        /// and each must raise its own alert.
        /// </summary>
        [Theory]
        [InlineData("nogroup", "test", true, "Invalid Group Id")]
        [InlineData("demo", "wrong", true, "Invalid Login")]
        [InlineData("demo", "test", false, "Internet is not available.")]
        public void ActivateRefusesWithItsAlertAndStaysOnActivate(string group, string password, bool online, string alert)
        {
            using var service = new Service();
            var phone = Phones.Start(service.Preferences());
            phone.Execute("ok");
            phone.Execute("type GroupId " + group);
            phone.Execute("type Password " + password);
            if (!online)
                phone.Execute("offline");
            phone.Execute("tap Login");

            var screen = phone.Until(s => s.Contains("ALERT Error"));
            Assert.Contains(alert, screen);
            Assert.Contains("== Activate ==", screen);
            // The sentinel default shows that SyncUrl was never stored, so a refused activation
            // leaves the phone unactivated.
            Assert.Equal("!!!xxx!!!", Preferences.Get("SyncUrl", "!!!xxx!!!"));
        }

        [Fact]
        public void FailedSyncLeadsToLoginWhichRefillsTheDatabaseAndKeepsTheCompany()
        {
            using var service = new Service();
            var data = Phones.NewDataFolder();
            Phones.Activate(service, data: data);
            // Changing the stored password makes the sync at start-up fail, and that failure is
            // what brings up Login on the second phone.
            Preferences.Set("Password", "changed");

            var phone = Phones.StartIn(data);
            phone.Until(s => s.Contains("== Login =="));
            phone.Execute("type Password wrong");
            phone.Execute("tap Login");
            Assert.Contains("Invalid Login or no internet access", phone.Until(s => s.Contains("ALERT")));
            // Syncing must be cleared after the refusal, or the retry below could not start a
            // sync.
            Assert.False(App.Syncing);

            phone.Execute("ok");
            phone.Execute("type Password test");
            phone.Execute("tap Login");
            phone.Until(s => s.Contains("== Today =="));
            // CompanyId survives the second login, and the database is refilled with the same
            // eight locations.
            Assert.Equal("101", Preferences.Get("CompanyId", null));
            Assert.Equal(8, App.Database.GetLocationsAsync().Result.Count);
        }

        [Fact]
        public void LoginTakesTheAccountsOwnRouteModeAndAnyCharacterInAPassword()
        {
            using var service = new Service();
            // The account north has its own route and a password with '#', so the first screen
            // must show 11 North Rd without 21 South Rd.
            var phone = Phones.Activate(service, "acme", "north", password: "north#1");
            Assert.DoesNotContain("21 South Rd", phone.Until(s => s.Contains("11 North Rd")));

            // Each tuple is a user, a password, and whether 21 South Rd should appear: carrier
            // sees both addresses, while north sees only its own.
            foreach (var (user, password, carrier) in new[] { ("carrier", "test", true), ("north", "north#1", false) })
            {
                phone.Execute("menu");
                phone.Execute("tap Login");
                phone.Execute("type UserId " + user);
                phone.Execute("type Password " + password);
                phone.Execute("tap Login");
                var screen = phone.Until(s => s.Contains("== Today ==") && s.Contains("11 North Rd"));
                Assert.Equal(carrier, screen.Contains("21 South Rd"));
            }
        }

        [Fact]
        public void LoginWithTheServiceDownSaysSoAndLeavesTheSyncFree()
        {
            using var service = new Service();
            var phone = Phones.Activate(service);
            // Stopping the service here means the login below gets no answer at all.
            service.Dispose();
            phone.Execute("menu");
            phone.Execute("tap Login");
            // The first tap opens Login from the menu, and the second submits the stored fields
            // unchanged.
            phone.Execute("tap Login");
            Assert.Contains("Invalid Login or no internet access", phone.Until(s => s.Contains("ALERT")));
            Assert.False(App.Syncing);
        }

        [Fact]
        public void SyncPostsPendingDeliveriesAndPullsRowsChangedOnTheService()
        {
            using var service = new Service();
            var data = Phones.NewDataFolder();
            Phones.Activate(service, data: data);
            // SyncFlag "1" marks a delivery waiting to be pushed; after the sync the service row
            // holds "0", and GetDeliveryForPush no longer returns it.
            var delivery = new Delivery { DeliveryID = "pending", LocationID = "L1", ProductID = "P1", Active = "1", SyncFlag = "1" };
            App.Database.database.InsertAsync(delivery).Wait();
            // DeepClone gives a detached copy of L2, because a JsonNode that already belongs to
            // the table's array cannot be added to a new JsonArray.
            var changed = (JsonObject)service.Store.Table("locations").First(l => Store.Text(l, "LocationID") == "L2").DeepClone();
            changed["Street1"] = "222 Elm St";
            service.Store.Post("locations", "LocationID", new JsonArray(changed));

            var phone = Phones.StartIn(data);
            phone.Until(s => s.Contains("== Today =="));

            Assert.Contains(service.Store.Table("deliveries"), d => Store.Text(d, "DeliveryID") == "pending" && Store.Text(d, "SyncFlag") == "0");
            Assert.DoesNotContain(App.Database.GetDeliveryForPush().Result, d => d.DeliveryID == "pending");
            Assert.Contains(App.Database.GetLocationsAsync().Result, l => l.LocationID == "L2" && l.Street1 == "222 Elm St");
        }

        [Fact]
        public void OfflineSyncGoesOnToTheDeliveries()
        {
            using var service = new Service();
            var data = Phones.NewDataFolder();
            Phones.Activate(service, data: data);
            service.Dispose();

            // With the service gone and the phone offline, the start-up sync still has to end on
            // the Today screen.
            var phone = Phones.StartIn(data, "--offline");
            Assert.Contains("== Today ==", phone.Until(s => s.Contains("== Today ==")));
        }

        [Fact]
        public void OptimizeStoresTheOptimisersOrderFromThePhonesPosition()
        {
            using var service = new Service();
            var phone = Phones.Activate(service);
            // The phone's position is set before Optimize so that the optimiser starts its order
            // from this point.
            phone.Execute("gps 39.8070 -89.6570");

            phone.Execute("menu");
            phone.Execute("tap Optimize");
            phone.Until(s => s.Contains("== Today =="));

            // The optimiser's order is read back from S1, and locations with S1 of 0 are left out,
            // so the first stop must be L8.
            var sequence = App.Database.GetLocationsAsync().Result.Where(l => l.S1 > 0).OrderBy(l => l.S1).Select(l => l.LocationID).ToList();
            Assert.Equal("L8", sequence.First());
        }

        [Fact]
        public void PeriodicSyncRunsOnItsTimer()
        {
            using var service = new Service();
            var phone = Phones.Activate(service);
            var device = App.DeviceId;
            var before = service.Store.LastSync(device);

            // The phone clock moves on by the interval in seconds; for example, 15 minutes becomes
            // "wait 900". The test then waits for the service to record a later sync for this
            // device.
            phone.Execute("wait " + App.SyncTimerMinutes * 60);
            phone.Until(s => service.Store.LastSync(device) > before);
        }

        [Fact]
        public void RepositoriesUnwrapTheQuotedListAndDropSlashes()
        {
            // The reply is a JSON string that wraps an escaped list. The repository unquotes it,
            // takes the first item and removes slashes, so "a/b" becomes "ab".
            var account = new AccountRepository(new Canned("\"[{\\\"Username\\\":\\\"a/b\\\",\\\"Active\\\":\\\"1\\\"}]\"")).GetItemAsync("x").Result;
            Assert.Equal("ab", account.Username);
            // An empty list or text that is not JSON still yields an account, just with no fields
            // set.
            Assert.Null(new AccountRepository(new Canned("\"[]\"")).GetItemAsync("x").Result.Active);
            Assert.Null(new AccountRepository(new Canned("\"not json\"")).GetItemAsync("x").Result.Active);
            // The endpoint reply is a single quoted object, and its URL keeps its slashes.
            var endPoint = new SyncEndPointRepository(new Canned("\"{\\\"EndPoint\\\":\\\"http://host\\\",\\\"Active\\\":\\\"1\\\"}\"")).GetItemAsync("x").Result;
            Assert.Equal("http://host", endPoint.EndPoint);

            // A failed call reads as nothing, and keeps the route's special-instructions setting.
            Phones.Start();
            // The setting is made before the failed calls, to show they do not clear it.
            Preferences.Set("SpecialInstructionsOnly", "True");
            Assert.Null(new AccountRepository(new Canned(null)).GetItemAsync("x").Result.Active);
            Assert.Empty(new EditionRepository(new Canned(null)).GetItemsAsync(false).Result);
            Assert.Empty(new DeviceConfigurationRepository(new Canned(null)).GetItemsAsync().Result);
            Assert.Empty(new RouteRepository(new Canned("\"not json\"")).GetItemsAsync(false).Result);
            Assert.Equal("True", Preferences.Get("SpecialInstructionsOnly", null));
        }

        /// <summary>
        /// Gives every read the same fixed answer and every post or put a result of false, whatever
        /// URL or data is passed.
        /// </summary>
        class Canned : IDataService
        {
            readonly string answer;

            public Canned(string answer) { this.answer = answer; }

            public System.Threading.Tasks.Task<string> getDataFromService(string queryString) => System.Threading.Tasks.Task.FromResult(answer);
            public System.Threading.Tasks.Task<bool> postDataToService(string URL, object PostData) => System.Threading.Tasks.Task.FromResult(false);
            public System.Threading.Tasks.Task<string> postDataToServiceReturnJson(string URL, object PostData) => System.Threading.Tasks.Task.FromResult(answer);
            public System.Threading.Tasks.Task<bool> putDataToService(string URL, object PostData) => System.Threading.Tasks.Task.FromResult(false);
            public System.Threading.Tasks.Task<object> getOdataDataFromService(string queryString) => System.Threading.Tasks.Task.FromResult<object>(answer);
        }
    }
}
