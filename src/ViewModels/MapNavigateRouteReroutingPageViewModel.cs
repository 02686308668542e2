/*
 * Turns the due stops of one route, or of each route in a comma-separated merge list, into map
 * pins ordered by S1, and adds each pin's position to a blue polyline in the same order. The
 * constructor calls the virtual LoadStops, so a subclass's override runs before that subclass's
 * own constructor body. The demo subclass uses this to read its stops from a downloaded JSON file
 * instead of the database. ZoomPosition starts at a fixed coordinate and moves to the first pin
 * once a stop loads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json.Linq;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using ZalvoLio.ArcGIS.Managers;
using ZalvoLio.ArcGIS.Models;
using ZalvoLio.Models;

namespace ZalvoLio.ViewModels
{
    /// <summary>
    /// The stops still due on the chosen route (App.RouteNumber), or on each merged route
    /// (App.MergeRouteNumber), as pins in sequence joined by a line.
    /// </summary>
    public class MapNavigateRouteReroutingPageViewModel : ViewModelBase
    {
        public ObservableCollection<Pin> PinCollection { get; } = new ObservableCollection<Pin>();

        public Polyline RouteLine { get; } = new Polyline { StrokeColor = Color.Blue, StrokeWidth = 8 };

        private Position _zoomPosition = new Position(-37.8141, 144.9633);
        public Position ZoomPosition
        {
            get { return _zoomPosition; }
            set { SetProperty(ref _zoomPosition, value); }
        }

        /// <summary>
        /// Read once at construction, so turning location on later does not change it.
        /// </summary>
        public bool IsShowingUser { get; } = App.IsLocationAvailable();

        public MapNavigateRouteReroutingPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            Title = "Route Navigation";
            try
            {
                foreach (Pin pin in LoadStops())
                {
                    PinCollection.Add(pin);
                    RouteLine.Geopath.Add(pin.Position);
                    // Set on each pass, but each time to the first pin, so the map centres on the
                    // first stop.
                    ZoomPosition = PinCollection[0].Position;
                }
            }
            catch (Exception ex)
            {
                // With the yielding base LoadStops, an error partway through leaves the pins added
                // so far on the map.
                Crashes.TrackError(ex);
            }
        }

        protected virtual IEnumerable<Pin> LoadStops()
        {
            // Fills the edition with today's values when no delivery list has set one yet.
            if (App.EditionInDate == null)
            {
                App.EditionID = (int)DateTime.Today.DayOfWeek;
                App.EditionInDate = DateTime.Today.ToString("yyyyMMdd");
            }
            bool.TryParse(App.SpecialInstructionsOnly, out bool specialInstructionsOnly);
            // An empty merge list maps only App.RouteNumber; for example, "12,15" maps route 12
            // and then route 15.
            string[] routes = string.IsNullOrEmpty(App.MergeRouteNumber) ? new[] { App.RouteNumber } : App.MergeRouteNumber.Split(',');
            string ownRoute = Helpers.Settings.GetPreference("RouteNumber");
            foreach (string route in routes)
            {
                // A carrier's lists hold all its routes' stops: the account's own id (its carrier id)
                // shows them all, and a chosen or merged route keeps only its own.
                foreach (Location stop in App.Database.GetDeliveryLocationsByRouteIDAsync(route, specialInstructionsOnly).Result.Where(s => route == ownRoute || s.RouteID == route).OrderBy(s => s.S1))
                {
                    // The label reads, for example, "12 #5" for route 12 at sequence 5.
                    yield return new Pin
                    {
                        Position = new Position(Convert.ToDouble(stop.Latitude), Convert.ToDouble(stop.Longitude)),
                        Type = PinType.Place,
                        Label = stop.RouteID + " #" + stop.S1,
                        Address = stop.Street1 + "," + stop.City + " " + stop.State,
                        Id = stop.LocationID
                    };
                }
            }
        }
    }

    /// <summary>
    /// The route navigation demo: the stops of the demo route that its offline data item holds.
    /// </summary>
    public class MapNavigateRouteDemoPageViewModel : MapNavigateRouteReroutingPageViewModel
    {
        public MapNavigateRouteDemoPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            Title = "Route Navigation Demo";
        }

        protected override IEnumerable<Pin> LoadStops()
        {
            // Initialize rebuilds the tree, so FullTree is not null here.
            SampleManager.Current.Initialize();
            // First throws when no sample has this FormalName.
            SampleInfo sample = SampleManager.Current.FullTree.Items.OfType<SearchableTreeNode>().SelectMany(n => n.Items).OfType<SampleInfo>()
                .First(s => s.FormalName == "MapNavigateRouteDemoPage");
            // Reads the file DataManager stored for the sample's first data item. If it has not
            // been downloaded, ReadAllText throws, and the base constructor catches and reports
            // the error.
            JObject route = JObject.Parse(File.ReadAllText(DataManager.GetDataFolder(sample.OfflineDataItems.First())));
            // Expects a "stops" array whose entries have Latitude, Longitude and Name, and a
            // top-level "name" used as every pin's address. ToList builds all the pins before the
            // base constructor adds them.
            return route["stops"].Select(stop => new Pin
            {
                Position = new Position((double)stop["Latitude"], (double)stop["Longitude"]),
                Type = PinType.Place,
                Label = (string)stop["Name"],
                Address = (string)route["name"]
            }).ToList();
        }
    }
}
