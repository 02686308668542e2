/*
 * These tests open the menu's other screens on an activated phone against a fresh local service.
 * They assert the screen text, files in the app's data folder, the local database, and the modal
 * stack of the app running in the same process. Open returns the screen right after its tap with
 * no wait, so tests that need a loaded page follow it with Until.
 */
using System.IO;
using System.Linq;
using HdApi;
using Phone;
using Xamarin.Essentials;
using Xunit;
using ZalvoLio.ArcGIS.Managers;
using ZalvoLio.ArcGIS.Views;

namespace ZalvoLio.Tests
{
    /// <summary>The menu's other screens: maps, merge routes, map download, database, about, exit.</summary>
    public class ScreenTests
    {
        static string Open(PhoneHost phone, string menuItem)
        {
            phone.Execute("menu");
            return phone.Execute("tap " + menuItem);
        }

        [Fact]
        public void MapAllPinsTheStopsLeft()
        {
            using var service = new Service();
            var map = Open(Phones.Activate(service), "Map All");
            // Each pin label lists the stop's product names before its address. 303 Pine St, which
            // is not among today's stops, gets no pin.
            Assert.Contains("pin Daily News, 202 Elm St,Springfield IL (39.801, -89.65)", map);
            Assert.Contains("pin Daily News, Sunday Star, 505 Depot Rd", map);
            Assert.DoesNotContain("303 Pine St", map);
        }

        [Fact]
        public void MergeRoutesNeedsAChoiceAndIsRefusedToTheDemoGroup()
        {
            using var service = new Service();
            var phone = Phones.Activate(service);
            Open(phone, "Select or Merge Routes");
            // Tapping the button with no route chosen raises an alert, which "ok" dismisses.
            // Choosing route 1 then leads to the Demo Group alert, because this phone signed in to
            // the demo group.
            Assert.Contains("You must select 1 or more Routes to Merge.", phone.Execute("tap Select or Merge Routes"));
            phone.Execute("ok");
            phone.Execute("tap 1 Route 1");
            Assert.Contains("ALERT Demo Group", phone.Execute("tap Select or Merge Routes"));
        }

        [Fact]
        public void ACarriersStopsOrTheChosenOrMergedRoutesOwnOpenOnTheRouteMap()
        {
            using var service = new Service();
            var phone = Phones.Activate(service, "acme", "carrier");
            // For the carrier, Route Navigation first shows the download wait text. The map with
            // pins from both routes follows once Until sees its heading.
            Assert.Contains("Downloading data", Open(phone, "Route Navigation"));
            var all = phone.Until(s => s.Contains("== Route Navigation =="));
            Assert.Contains("pin A1 #2, 12 North Rd", all);
            Assert.Contains("pin A2 #1, 21 South Rd", all);

            Open(phone, "Select or Merge Routes");
            // With only Acme South chosen, the map keeps the A2 pins alone, and the route map file
            // is then on the phone.
            phone.Execute("tap 2 Acme South");
            phone.Execute("tap Select or Merge Routes");
            var one = phone.Until(s => s.Contains("== Route Navigation =="));
            Assert.Contains("pin A2 #1, 21 South Rd", one);
            Assert.DoesNotContain("A1 #", one);
            Assert.True(File.Exists(DataManager.GetDataFolder("routemap")));

            Open(phone, "Select or Merge Routes");
            phone.Execute("tap 1 Acme North");
            phone.Execute("tap 2 Acme South");
            phone.Execute("tap Select or Merge Routes");
            var merged = phone.Until(s => s.Contains("== Route Navigation =="));
            // With both routes chosen, the merged route draws one polyline through the three
            // points in this order.
            Assert.Contains("polyline: (39.406, -88.79) -> (39.408, -88.792) -> (39.39, -88.8)", merged);
        }

        [Fact]
        public void MapDownloadCanBeCancelledAndIsSkippedOnceTheItemIsOnThePhone()
        {
            using var service = new Service();
            var phone = Phones.Activate(service);
            Open(phone, "Download Map");
            Assert.Contains("Downloading data", phone.Execute("tap Download Map"));
            // Cancel ends the download with an alert and leaves no route map file behind.
            phone.Execute("tap Cancel");
            Assert.Contains("ALERT : Download cancelled", phone.Until(s => s.Contains("ALERT")));
            Assert.False(File.Exists(DataManager.GetDataFolder("routemap")));

            phone.Execute("ok");
            phone.Execute("tap Download Map");
            // The wait needs both the file and the Download Map button back on screen. The next
            // tap then skips the download, because the item is already on the phone.
            phone.Until(s => File.Exists(DataManager.GetDataFolder("routemap")) && s.Contains("[Download Map]"));
            Assert.DoesNotContain("Downloading data", phone.Execute("tap Download Map"));
        }

        [Fact]
        public void AFailedMapDownloadTakesItsWaitPageAway()
        {
            using var service = new Service();
            var phone = Phones.Activate(service);
            // The portal is pointed at a path the service does not serve, so every map download
            // made after this fails with the 404 checked below.
            Preferences.Set("OfflineMapPortal", service.Address + "/missing");
            Open(phone, "Download Map");
            phone.Execute("tap Download Map");

            // The null pass covers the download already started. Each menu screen in the list then
            // starts its own download, and every failure must be dismissed with no WaitPage left
            // on the modal stack.
            foreach (var menuItem in new[] { null, "Route Navigation", "Route Navigation Demo" })
            {
                if (menuItem != null)
                    Open(phone, menuItem);
                Assert.Contains("404", phone.Until(s => s.Contains("ALERT")));
                phone.Execute("ok");
                Assert.DoesNotContain(Xamarin.Forms.Application.Current.MainPage.Navigation.ModalStack, page => page is WaitPage);
            }
        }

        [Fact]
        public void RouteNavigationDemoDrawsTheDemoRouteOfItsOfflineItem()
        {
            using var service = new Service();
            var phone = Phones.Activate(service);
            Open(phone, "Route Navigation Demo");
            var map = phone.Until(s => s.Contains("== Route Navigation Demo =="));
            Assert.Contains("pin Depot, Demo route (39.7817, -89.6501)", map);
            Assert.Contains("polyline: (39.7817, -89.6501) -> (39.799, -89.644) -> (39.801, -89.65)", map);
        }

        [Fact]
        public void DatabasePageShowsATablesRowsSyncsUpAndDeletes()
        {
            using var service = new Service();
            var data = Phones.NewDataFolder();
            var phone = Phones.Activate(service, data: data);
            // The first row is verified so there is a changed delivery, for L1 as the grid then
            // shows, for Sync Up to send.
            phone.Execute("tap 1 Verify");
            Open(phone, "Database");
            // The table is picked by the number that opens the screen line ending in " Delivery".
            var screen = phone.Execute("pick " + phone.Show().Split('\n').First(l => l.EndsWith(" Delivery")).Trim().Split(' ')[0]);
            Assert.Contains("grid: DeliveryID | CorporateID | ProductID | LocationID", screen);
            Assert.Contains("| L1 |", screen);

            phone.Execute("tap Sync Up");
            phone.Until(s => service.Store.Table("deliveries").Any(d => Store.Text(d, "LocationID") == "L1"));

            phone.Execute("tap Delete");
            // Delete empties the local database. A new phone on the same data folder therefore
            // starts at the Activate screen.
            Assert.Empty(App.Database.GetLocationsAsync().Result);
            Assert.Contains("== Activate ==", Phones.StartIn(data).Show());
        }

        [Fact]
        public void AboutShowsTheAppAndItsVersionAndExitClosesTheApp()
        {
            using var service = new Service();
            var phone = Phones.Activate(service);
            var about = Open(phone, "About");
            Assert.Contains("== About ==", about);
            // The app name and its version appear on consecutive lines.
            Assert.Contains("ZalvoLio\n1.0", about);

            Open(phone, "Exit");
            Assert.True(phone.Closed);
        }
    }
}
