/*
 * Builds the stop list for the day named by the navigation id and lets the carrier mark a stop as
 * delivered or undo that. OnNavigatedTo sets App.EditionID and App.EditionInDate from the day
 * before BuildRouteList runs, so the database calls that follow see that day. BuildRouteList joins
 * stops with their products, drops products already delivered, creates single-copy records, orders
 * the rows and counts the total. VerifyAsync writes the delivery or its reset, removes the row
 * from the page list and from App.LocationsBackground, and refreshes the count against the stored
 * total.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Navigation;
using ZalvoLio.Helpers;
using ZalvoLio.Models;
using Xamarin.Forms;

namespace ZalvoLio.ViewModels
{
    /// <summary>
    /// The route's stops for one day: "today" and "tomorrow" list the stops still due, "delivered"
    /// the stops delivered today, where verifying a stop undoes its delivery.
    /// </summary>
    public class DeliveryPageViewModel : ViewModelBase
    {
        protected INavigationService _navigationService { get; }

        public ICommand NavigateCommand { get; private set; }

        public DelegateCommand<string> OnMapCommand { get; set; }
        public DelegateCommand<object> OnVerifyCommand { get; set; }
        public DelegateCommand<string> OnDirectionsCommand { get; set; }

        /// <summary>
        /// Holds "today", "tomorrow" or "delivered", and any other value acts as today. It keeps
        /// the last value when a later navigation carries no id.
        /// </summary>
        private string _day = "today";

        private ObservableCollection<DeliveryLocation> _locations;
        public ObservableCollection<DeliveryLocation> Locations
        {
            get { return _locations; }
            set { SetProperty(ref _locations, value); }
        }

        private string _totalDeliveryText;
        public string TotalDeliveryText
        {
            get { return _totalDeliveryText; }
            set { SetProperty(ref _totalDeliveryText, value); }
        }

        public DeliveryPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            Title = "Delivery";
            _navigationService = navigationService;

            // Opens the same page type showing the delivered list.
            NavigateCommand = new Command(async () => await _navigationService.NavigateAsync("DeliveryPage?id=delivered"));
            OnVerifyCommand = new DelegateCommand<object>(VerifyAsync);
            OnDirectionsCommand = new DelegateCommand<string>(async directions => await _navigationService.NavigateAsync("DirectionsPage?id=" + directions));
            OnMapCommand = new DelegateCommand<string>(async geoLocation => await _navigationService.NavigateAsync("MapPage?id=" + geoLocation));
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("id"))
            {
                _day = parameters["id"].ToString();
            }
            // Only "tomorrow" moves the date; "delivered" and every other value use today.
            DateTime date = _day == "tomorrow" ? DateTime.Today.AddDays(1) : DateTime.Today;
            // DayOfWeek casts to 0 for Sunday through 6 for Saturday; for example, a Wednesday
            // gives 3.
            App.EditionID = (int)date.DayOfWeek;
            App.EditionInDate = date.ToString("yyyyMMdd");
            Title = _day == "delivered" ? "Delivered" : _day == "tomorrow" ? "Tomorrow" : "Today";
            Analytics.TrackEvent("Delivery " + _day);

            await BuildRouteList();
        }

        private async Task BuildRouteList()
        {
            IsBusy = true;
            try
            {
                bool specialInstructionsOnly = false;
                // A missing or unparsable preference leaves the flag false.
                bool.TryParse(App.SpecialInstructionsOnly, out specialInstructionsOnly);
                // A route that is not found counts as not using sequence.
                App.UseSequence = (await App.Database.GetRouteByIdAsync(App.RouteNumber))?.UseSequence ?? false;

                List<Location> locations = _day == "delivered"
                    ? await App.Database.GetDeliveredLocationsByRouteIDAsync(App.RouteNumber)
                    : await App.Database.GetDeliveryLocationsByRouteIDAsync(App.RouteNumber, specialInstructionsOnly);
                List<DeliveryProductLocation> products = await App.Database.GetProductsByLocationsAsync();
                // The products already delivered at a stop are no longer due there.
                HashSet<string> delivered = _day == "delivered" ? new HashSet<string>()
                    : new HashSet<string>((await App.Database.GetDeliveredForExclusion(App.RouteNumber, true)).Select(d => d.LocationID + "|" + d.ProductID));
                // A repeated ProductID makes ToDictionary throw, which ends the build in the catch
                // below.
                Dictionary<string, string> productNames = (await App.Database.GetProductsAsync()).ToDictionary(p => p.ProductID, p => p.ProductName);

                // Reads the position for distance sorting; without a fix, the last stored values
                // are used, which are 0 at first.
                App.GetLatitudeLongitude();
                double latitude = Convert.ToDouble(App.Latitude);
                double longitude = Convert.ToDouble(App.Longitude);

                var rows = new List<DeliveryLocation>();
                foreach (Location location in locations)
                {
                    // Keeps one product per ProductID at this stop and skips pairs in the
                    // delivered set; for example, products A, A, B give A, B, or just B once A is
                    // delivered.
                    List<DeliveryProductLocation> due = products
                        .Where(p => p.LocationID == location.LocationID && !delivered.Contains(p.LocationID + "|" + p.ProductID))
                        .GroupBy(p => p.ProductID).Select(g => g.First()).ToList();
                    // A stop with nothing left due is left off the list.
                    if (due.Count == 0)
                    {
                        continue;
                    }
                    List<string> publicationIds = due.Select(p => p.ProductID).ToList();
                    // Records are created for due days only, and before GetSingleCopyDeliveries is
                    // called with the same ids, edition and date.
                    if (location.IsSingleCopy && _day != "delivered")
                    {
                        await App.Database.CreateSingleCopyDeliveryRecords(location.LocationID, publicationIds, App.EditionID, App.EditionInDate, false);
                    }

                    List<SingleCopyDelivery> singleCopyDeliveries = location.IsSingleCopy
                        ? DeliverySingleCopyPageViewModel.GetSingleCopyDeliveries(location.LocationID, publicationIds, App.EditionID, App.EditionInDate, productNames)
                        : new List<SingleCopyDelivery>();
                    rows.Add(DeliverySingleCopyPageViewModel.CreateDeliveryLocation(location, string.Join(", ", due.Select(p => p.ProductName)), publicationIds,
                        string.Join(", ", due.Select(p => p.ProductAbbv)), location.Directions, latitude, longitude, singleCopyDeliveries));
                }

                if (_day == "delivered")
                {
                    Locations = new ObservableCollection<DeliveryLocation>(rows);
                }
                else
                {
                    // With sequence on, stops follow S1 alone; otherwise the nearest stop comes
                    // first and S1 breaks ties.
                    Locations = new ObservableCollection<DeliveryLocation>(App.UseSequence ? rows.OrderBy(x => x.S1) : rows.OrderBy(x => x.DistanceFrom).ThenBy(x => x.S1));
                    // Only the due lists replace LocationsBackground; the delivered list leaves it
                    // as it was.
                    App.LocationsBackground = Locations.Where(x => !(x.IsTmc || x.IsSingleCopy)).ToList();
                }

                // For due days the total counts distinct LocationIDs over all the route's stops,
                // not only the shown ones, so the text reads, for example, "12 of 40 stops left".
                int total = _day == "delivered" ? Locations.Count
                    : (await App.Database.GetTotalDeliveryLocationsByRouteIDAsync(App.RouteNumber, specialInstructionsOnly)).Select(l => l.LocationID).Distinct().Count();
                UpdateTotal(total);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            // Reached after a caught error as well, so the busy flag is cleared in both cases.
            IsBusy = false;
        }

        /// <summary>
        /// Total from the last build, reused after each verify so that only the remaining count
        /// changes.
        /// </summary>
        private int _total;

        private void UpdateTotal(int total)
        {
            _total = total;
            TotalDeliveryText = _day == "delivered" ? Locations.Count + " delivered" : Locations.Count + " of " + _total + " stops left";
        }

        private async void VerifyAsync(object item)
        {
            // The command parameter must be a DeliveryLocation; any other type throws on the cast.
            var location = (DeliveryLocation)item;
            if (_day == "delivered")
            {
                // On the delivered list a tap undoes the delivery, and the row then leaves this
                // list.
                App.Database.ResetDeliveryRecord(location.LocationID, location.PublicationIds, App.EditionID, App.EditionInDate);
            }
            else if (location.IsSingleCopy && location.PublicationIds.Count > 1)
            {
                // A single-copy stop with several publications is handled on its own page, and its
                // row stays here.
                await _navigationService.NavigateAsync("DeliverySingleCopyPage?id=" + location.LocationID);
                return;
            }
            else if (location.IsSingleCopy)
            {
                // A single-copy stop with one publication has each of its records updated in
                // place.
                foreach (SingleCopyDelivery singleCopyDelivery in location.SingleCopyDeliveries)
                {
                    await App.Database.ProcessUpdateSingleCopyDeliveryRecords(singleCopyDelivery.ThisWeekDeliveryIn, true, true);
                }
            }
            else
            {
                // A regular stop gets one delivery write covering all of its due publications.
                await App.Database.UpSertDeliveryRecord(location.LocationID, location.PublicationIds, App.EditionID, App.EditionInDate);
            }
            // Removing the row from both lists keeps the background list in step, while the total
            // stays the one from the last build.
            Locations.Remove(location);
            App.LocationsBackground?.Remove(location);
            UpdateTotal(_total);
        }
    }
}
