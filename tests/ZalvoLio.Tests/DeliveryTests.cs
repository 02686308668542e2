/*
 * These tests drive an in-process phone host through text commands such as tap, type, gps, menu,
 * back and wait against a fresh local web service, which each test disposes through using. They
 * then check the rendered screen text and the app's local delivery rows. Phones.Activate logs in
 * and waits for the Today list. Row takes the text before the first '.' on the first screen line
 * containing the given text, so "3. 404 Main St" gives "3". Tap and the gps and type commands
 * address rows by that number.
 */
using System.Linq;
using HdApi;
using Phone;
using Xunit;

namespace ZalvoLio.Tests
{
    /// <summary>The day's deliveries, as the carrier works them on the phone.</summary>
    public class DeliveryTests
    {
        /// <summary>The number of the list row that shows the text.</summary>
        static string Row(string screen, string text) =>
            screen.Split('\n').First(l => l.Contains(text)).Split('.')[0].Trim();

        /// <summary>
        /// Row is read from the current screen and throws if no line holds the text. After the tap,
        /// half a second of phone time passes so the action's result is drawn, and the screen after
        /// that wait is returned.
        /// </summary>
        static string Tap(PhoneHost phone, string rowText, string button)
        {
            phone.Execute($"tap {Row(phone.Show(), rowText)} {button}");
            return phone.Execute("wait 0.5");
        }

        /// <summary>
        /// Result blocks on the async query. SingleOrDefault gives null when the location, product
        /// and edition date match no row, and throws if more than one row matches.
        /// </summary>
        static Models.Delivery DeliveryAt(string locationId, string productId = "P1") =>
            App.Database.GetDeliveryAsync().Result.SingleOrDefault(d => d.LocationID == locationId && d.ProductID == productId && d.DeliveryDate == App.EditionInDate);

        [Fact]
        public void TodayListsTheDueStopsAndTomorrowFollowsItsDayPattern()
        {
            using var service = new Service();
            var phone = Phones.Activate(service);
            var today = phone.Until(s => s.Contains("stops left"));
            Assert.Contains("6 of 7 stops left", today);
            Assert.Contains("VIP 101 Oak St", today);
            Assert.Contains("* DND 202 Elm St", today);
            Assert.Contains("505 Depot Rd | Springfield | IL | 62703 | 0 | DN, SS", today);
            Assert.Contains("808 Cedar St", today);
            // 303 Pine St and 707 Birch St are absent today but listed tomorrow, and 808 Cedar St
            // is the reverse, so both lists are checked against the same stops.
            Assert.DoesNotContain("303 Pine St", today);
            Assert.DoesNotContain("707 Birch St", today);

            phone.Execute("menu");
            phone.Execute("tap Tomorrow's Deliveries");
            // The Tomorrow heading and the stop count are required together, so the assertions run
            // against the loaded list and not just the page heading.
            var tomorrow = phone.Until(s => s.Contains("== Tomorrow ==") && s.Contains("stops left"));
            Assert.Contains("303 Pine St", tomorrow);
            Assert.Contains("707 Birch St", tomorrow);
            Assert.DoesNotContain("808 Cedar St", tomorrow);
        }

        [Fact]
        public void SpecialInstructionsRouteShowsOnlyVipAndDndStops()
        {
            using var service = new Service();
            // The user "special" signs in to the default demo group, and only its VIP and DND
            // stops are expected.
            var screen = Phones.Activate(service, user: "special").Until(s => s.Contains("stops left"));
            Assert.Contains("VIP 909 Maple St", screen);
            Assert.DoesNotContain("110 Walnut St", screen);
        }

        [Fact]
        public void CarrierSeesAllItsRoutesStops()
        {
            using var service = new Service();
            var screen = Phones.Activate(service, "acme", "carrier").Until(s => s.Contains("stops left"));
            Assert.Contains("11 North Rd", screen);
            Assert.Contains("21 South Rd", screen);
        }

        [Fact]
        public void VerifiedStopLeavesTheListAndItsRowsReachTheServiceOnSync()
        {
            using var service = new Service();
            var phone = Phones.Activate(service);
            // The position is set before the verify so the verified row stores it. The assertion
            // below shows that 39.7000 is kept as the text "39.7".
            phone.Execute("gps 39.7000 -89.7000");

            Assert.DoesNotContain("101 Oak St", Tap(phone, "101 Oak St", "Verify"));
            var row = DeliveryAt("L1");
            Assert.Equal("1", row.Active);
            // SyncFlag is "1" after the verify and drops to "0" once the Sync at 440 has sent the
            // row, as 443 checks.
            Assert.Equal("1", row.SyncFlag);
            Assert.Equal("39.7", row.GeoLatitude);

            phone.Execute("menu");
            phone.Execute("tap Sync");
            phone.Until(s => s.Contains("== Today =="));
            // The service's stored row is matched by the phone row's DeliveryID and must carry
            // Active "1" as well.
            Assert.Contains(service.Store.Table("deliveries"), d => Store.Text(d, "DeliveryID") == row.DeliveryID && Store.Text(d, "Active") == "1");
            Assert.Equal("0", DeliveryAt("L1").SyncFlag);
        }

        [Fact]
        public void DeliveredListShowsTheStopAndVerifyThereUndoesIt()
        {
            using var service = new Service();
            var phone = Phones.Activate(service);
            Tap(phone, "101 Oak St", "Verify");

            phone.Execute("tap Delivered");
            var delivered = phone.Until(s => s.Contains("== Delivered =="));
            Assert.Contains("303 Pine St", delivered);
            Assert.Contains("101 Oak St", delivered);

            // Verifying a stop that is already delivered, from the Delivered list, undoes it.
            // Active returns to "0", and the stop reappears on Today after going back.
            Assert.DoesNotContain("101 Oak St", Tap(phone, "101 Oak St", "Verify"));
            Assert.Equal("0", DeliveryAt("L1").Active);
            phone.Execute("back");
            Assert.Contains("101 Oak St", phone.Until(s => s.Contains("== Today ==")));
        }

        [Fact]
        public void DirectionsAndMapOpenWithTheStopsTextAndPin()
        {
            using var service = new Service();
            var phone = Phones.Activate(service);

            Assert.Contains("Porch, left of the door", Tap(phone, "101 Oak St", "Directions"));
            phone.Execute("back");
            var map = Tap(phone, "101 Oak St", "Map");
            Assert.Contains("== Map ==", map);
            // The pin label joins the VIP tag, the address, the city, state and zip, and the
            // coordinates. The same point is used by the geofence test at the end.
            Assert.Contains("pin VIP 101 Oak St , Springfield,IL 62701 (39.799, -89.644)", map);
        }

        [Fact]
        public void MapOnAnIPhoneOffersTheMyLocationButton()
        {
            using var service = new Service();
            // The platform flag goes to the phone after the service preferences, so this phone
            // runs as iOS.
            var phone = Phones.Activate(service, platform: "--ios");
            phone.Execute("gps 39.7000 -89.7000");
            var map = Tap(phone, "101 Oak St", "Map");
            Assert.Contains("my location: (39.7, -89.7)", map);
            Assert.Contains("[My Location]", map);
        }

        [Fact]
        public void SingleCopyCountsAreSavedInTheListOrOnTheSingleCopyPage()
        {
            using var service = new Service();
            var phone = Phones.Activate(service);
            var screen = phone.Show();

            // The count is typed into the row's entry1 field before the row is verified. The
            // verify then saves it as QuantityIn 7 and sets Active.
            phone.Execute($"type {Row(screen, "404 Main St")} entry1 7");
            Tap(phone, "404 Main St", "Verify");
            Assert.Equal(7, DeliveryAt("L4").QuantityIn);
            Assert.Equal("1", DeliveryAt("L4").Active);

            // Verify SC opens the single-copy page with one numbered sub-row per product. Its
            // single "tap 1 Verify" marks both P1 and P2 of L5 as delivered.
            var single = Tap(phone, "505 Depot Rd", "Verify SC");
            Assert.Contains("1.1. Daily News", single);
            Assert.Contains("1.2. Sunday Star", single);
            phone.Execute("tap 1 Verify");
            phone.Until(s => s.Contains("ALERT Verified"));
            Assert.Equal("1", DeliveryAt("L5", "P1").Active);
            Assert.Equal("1", DeliveryAt("L5", "P2").Active);
        }

        [Fact]
        public void PhoneComingNearAHomeStopVerifiesIt()
        {
            using var service = new Service();
            // The phone is activated once, then a second phone is started on the same data folder,
            // so this phone starts already logged in.
            var data = Phones.NewDataFolder();
            Phones.Activate(service, data: data);
            var phone = Phones.StartIn(data);
            phone.Until(s => s.Contains("stops left"));

            // This point lies within about 0.0001 degrees of 101 Oak St's pin (39.799, -89.644).
            // Until then waits up to 15 seconds for L1 to become Active, and ?. covers the case
            // where no row is found.
            phone.Execute("gps 39.7991 -89.6441");
            phone.Until(s => DeliveryAt("L1")?.Active == "1");
        }
    }
}
