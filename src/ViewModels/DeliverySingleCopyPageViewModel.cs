/*
 * Shows the single-copy deliveries for one location and lets the carrier verify them. When the
 * page is opened with an "id" parameter, BuildRouteList loads locations, product breakdowns and
 * products from App.Database. It groups the breakdowns by location into joined product names,
 * abbreviations and distinct product ids. It then builds one DeliveryLocation per location through
 * GetSingleCopyDeliveries and CreateDeliveryLocation, and replaces Locations with the sorted
 * result. The verify command later writes each listed delivery's incoming record back through the
 * database, with IsBusy raised around the work.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using ZalvoLio.Helpers;
using ZalvoLio.Models;
using ZalvoLio.Repository;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace ZalvoLio.ViewModels
{
    public class DeliverySingleCopyPageViewModel : ViewModelBase, INavigationAware, INavigatedAware
    {
        /// <summary>
        /// Kept so MapAsync can open the map page.
        /// </summary>
        protected INavigationService _navigationService { get; }
        public ICommand NavigateCommand { get; private set; }

        /// <summary>
        /// Bound from the view; MapAsync and DirectionsAsync receive a string argument, and
        /// VerifyAsync receives the tapped item.
        /// </summary>
        public DelegateCommand<string> OnMapCommand { get; set; }
        public DelegateCommand<object> OnVerifyCommand { get; set; }
        public DelegateCommand<string> OnDirectionsCommand { get; set; }


        private ObservableCollection<DeliveryLocation> _locations;

        /// <summary>
        /// BuildRouteList replaces the whole collection rather than editing it, so SetProperty
        /// raises a change notification and the view rebinds.
        /// </summary>
        public ObservableCollection<DeliveryLocation> Locations
        {
            get { return _locations; }
            set { SetProperty(ref _locations, value); }
        }

        public DeliverySingleCopyPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            Title = "Delivery";

            _navigationService = navigationService;

            // The handlers are async void, so executing a command returns at the handler's first
            // await and the view is not told when the work ends.
            OnVerifyCommand = new DelegateCommand<object>(VerifyAsync);
            OnDirectionsCommand = new DelegateCommand<string>(DirectionsAsync);
            OnMapCommand = new DelegateCommand<string>(MapAsync);
        }

        /// <summary>
        /// The item must be a DeliveryLocation, or the cast throws. Each delivery's
        /// ThisWeekDeliveryIn is passed to ProcessUpdateSingleCopyDeliveryRecords with both flags
        /// set to true. Every Task.Run is awaited before the next one starts, so the updates run
        /// one at a time in list order.
        /// </summary>
        private async void VerifyAsync(object item)
        {
            IsBusy = true;

            var location = (DeliveryLocation)item;
            foreach (SingleCopyDelivery scd in location.SingleCopyDeliveries)
            {
                await Task.Run(async () => 
                {
                    await App.Database.ProcessUpdateSingleCopyDeliveryRecords(scd.ThisWeekDeliveryIn, true ,true);
                });
            }

            System.Threading.Thread.Sleep(2000);

            IsBusy = false;
            // The alert appears only after every update has completed and IsBusy has been cleared.
            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Verified", "Your deliveries have been verified.", "Cancel");
        }

        private async void MapAsync(string geoLocation)
        {
            // The string is appended to the query unchanged, and MapPage receives it under the
            // "id" key.
            await _navigationService.NavigateAsync("MapPage?id=" + geoLocation);
        }

        private async void DirectionsAsync(string directions)
        {
            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", "Directions Single Copy Multi Pub", "Cancel");
        }

        /// <summary>
        /// The page only loads when an "id" parameter is present, and that value is a location id.
        /// Location permission is requested after the list is built. IsBusy is cleared at the end
        /// even when no id was given.
        /// </summary>
        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            IsBusy = true;
            if (parameters.ContainsKey("id"))
            {
                var locationId = (parameters["id"]).ToString();

                Analytics.TrackEvent("Single Copy Multi Location Delivery");

                await BuildRouteList(locationId);

                System.Threading.Thread.Sleep(500);

                await Utility.RequestLocationPermission();
            }
            IsBusy = false;
        }

        /// <summary>
        /// The method does all of its work synchronously. It blocks on each database call through
        /// .Result and then returns an already-completed Task, so the await in OnNavigatedTo
        /// finishes only once Locations has been set or the build has failed.
        /// </summary>
        private Task BuildRouteList(string locationId)
        {
            IsBusy = true;

            List<Location> myDeliveryLocations = new List<Location>();
            List<DeliveryProductLocation> myProductBreakdowns = new List<DeliveryProductLocation>();
            List<Product> myProducts = new List<Product>();
            var specialInstructionsOnly = false;


            try
            {
                // Convert.ToBoolean accepts "true" or "false" in any letter case and turns null
                // into false; any other text throws and lands in the empty catch, which leaves the
                // flag false.
                specialInstructionsOnly = System.Convert.ToBoolean(App.SpecialInstructionsOnly);
            }
            catch 
            {
            }

            try
            {
                // The flag is passed to the location query so it can filter which locations come
                // back.
                myDeliveryLocations = App.Database.GetDeliveryLocationsByLocationIDAsync(locationId, specialInstructionsOnly).Result;
                myProductBreakdowns = App.Database.GetProductsByLocationsAsync(locationId).Result;
                myProducts = App.Database.GetProductsAsync().Result;

                Dictionary<string, string> publicationsLocationAbvDictionary = new Dictionary<string, string>();
                Dictionary<string, string> publicationsLocationDictionary = new Dictionary<string, string>();
                Dictionary<string, string> productDictionary = new Dictionary<string, string>();
                Dictionary<string, List<string>> myLocationPublicationsDictionary = new Dictionary<string, List<string>>();

                // Maps ProductID to ProductName. Add throws on a duplicate ProductID, and that
                // exception ends the whole build in the outer catch.
                foreach (Product product in myProducts)
                {
                    productDictionary.Add(product.ProductID, product.ProductName);
                }

                // Folds the breakdown rows into three maps keyed by LocationID. For example, rows
                // (L1, P1, "Daily", "D") and (L1, P2, "Sunday", "S") give the abbreviations "D,
                // S", the names "Daily, Sunday" and the ids [P1, P2]. Names and abbreviations keep
                // repeats, while ids are kept distinct.
                foreach (DeliveryProductLocation breakdown in myProductBreakdowns)
                {
                    if (publicationsLocationAbvDictionary.Keys.Contains(breakdown.LocationID))
                    {
                        publicationsLocationAbvDictionary[breakdown.LocationID] = publicationsLocationAbvDictionary[breakdown.LocationID] + ", " + breakdown.ProductAbbv;
                    }
                    else
                    {
                        publicationsLocationAbvDictionary.Add(breakdown.LocationID, breakdown.ProductAbbv);
                    }

                    if (publicationsLocationDictionary.Keys.Contains(breakdown.LocationID))
                    {
                        publicationsLocationDictionary[breakdown.LocationID] = publicationsLocationDictionary[breakdown.LocationID] + ", " + breakdown.ProductName;
                    }
                    else
                    {
                        publicationsLocationDictionary.Add(breakdown.LocationID, breakdown.ProductName);
                    }

                    if (myLocationPublicationsDictionary.Keys.Contains(breakdown.LocationID))
                    {
                        List<String> publicationIds = myLocationPublicationsDictionary[breakdown.LocationID];

                        // A product that appears twice for the same location is listed once, so
                        // each product yields at most one SingleCopyDelivery.
                        if (!publicationIds.Contains(breakdown.ProductID))
                        {
                            publicationIds.Add(breakdown.ProductID);
                        }
                    }
                    else
                    {
                        List<string> publicationIds = new List<string>();
                        publicationIds.Add(breakdown.ProductID);
                        myLocationPublicationsDictionary.Add(breakdown.LocationID, publicationIds);
                    }
                }

                var tmpDeliveryLocations = new ObservableCollection<DeliveryLocation>();

                // Both coordinates stay 0 if App.Latitude or App.Longitude cannot be converted,
                // and distances are then measured from (0, 0).
                double latitude = 0;
                double longitude = 0;

                App.GetLatitudeLongitude();

                try
                {
                    latitude = System.Convert.ToDouble(App.Latitude);
                    longitude = System.Convert.ToDouble(App.Longitude);
                }
                catch
                {
                    
                }

                // With no breakdown rows at all, the list is emptied instead of being built.
                if (myLocationPublicationsDictionary.Count > 0)
                {
                    foreach (Location location in myDeliveryLocations)
                    {
                        string locationPublications = string.Empty;
                        string locationPublicationsAbv = string.Empty;
                        if (publicationsLocationDictionary.ContainsKey(location.LocationID))
                        {
                            locationPublications = publicationsLocationDictionary[location.LocationID];
                            locationPublicationsAbv = publicationsLocationAbvDictionary[location.LocationID];
                        }

                        // Each delivery location must have at least one breakdown row. If one has
                        // none, the indexer throws KeyNotFoundException and the build ends in the
                        // catch, leaving Locations as it was.
                        List<SingleCopyDelivery> mySingleCopyDeliveries = GetSingleCopyDeliveries(location.LocationID, myLocationPublicationsDictionary[location.LocationID], App.EditionID, App.EditionInDate, productDictionary);
                        
                        // Directions are carried only in sequence mode; otherwise the row gets an
                        // empty string.
                        tmpDeliveryLocations.Add(CreateDeliveryLocation(location, locationPublications, myLocationPublicationsDictionary[location.LocationID], locationPublicationsAbv,
                            App.UseSequence ? location.Directions : "", latitude, longitude, mySingleCopyDeliveries));
                    }

                    // Without sequence mode, the nearest stop comes first and S1 breaks ties. For
                    // example, stops at distances 2.1 and 0.8 are listed 0.8 then 2.1. In sequence
                    // mode only S1 decides the order.
                    if (!App.UseSequence)
                    {
                        Locations = new ObservableCollection<DeliveryLocation>((tmpDeliveryLocations.OrderBy(x => x.DistanceFrom).ThenBy(x => x.S1).ToList()));
                    }
                    else
                    {
                        Locations = new ObservableCollection<DeliveryLocation>(tmpDeliveryLocations.OrderBy(x => x.S1).ToList());
                    }
                }
                else
                {
                    Locations = new ObservableCollection<DeliveryLocation>();
                }
            }
            catch(Exception ex)
            {
                // Any failure is reported to App Center and leaves Locations with its previous
                // value.
                Crashes.TrackError(ex);
            }
            
            IsBusy = false;
            
            return Task.CompletedTask;
        }

        /// <summary>
        /// A stop's row for the list, with its products and its distance from (latitude, longitude).
        /// </summary>
        internal static DeliveryLocation CreateDeliveryLocation(Location location, string publications, List<string> publicationIds, string publicationsAbv,
            string directions, double latitude, double longitude, List<SingleCopyDelivery> singleCopyDeliveries)
        {
            return new DeliveryLocation()
            {
                Active = location.Active,
                City = location.City,
                Comment = location.Comment,
                Directions = directions,
                DoNotDeliver = location.DoNotDeliver,
                ExtraInfo = location.ExtraInfo,
                HierarchyID = location.HierarchyID,
                Instructions = location.Instructions,
                Latitude = location.Latitude,
                Longitude = location.Longitude,
                LocationID = location.LocationID,
                LocationName = location.LocationName,
                Publications = publications,
                PublicationIds = publicationIds,
                PublicationsAbv = publicationsAbv,
                RouteID = location.RouteID,
                S1 = location.S1,
                S2 = location.S2,
                S3 = location.S3,
                State = location.State,
                Street1 = location.Street1,
                Street2 = location.Street2,
                Street3 = location.Street3,
                SyncFlag = location.SyncFlag,
                Systime = location.Systime,
                TypeID = location.TypeID,
                UpdateDate = location.UpdateDate,
                VIP = location.VIP,
                Zip = location.Zip,
                DistanceFrom = Utility.CalculateDistance(latitude, longitude, Convert.ToDouble(location.Latitude), (Convert.ToDouble(location.Longitude))),
                AlreadyAlerted = false,
                IsSingleCopy = location.IsSingleCopy,
                IsTmc = location.IsTmc,
                SingleCopyDeliveries = singleCopyDeliveries
            };
        }

        /// <summary>
        /// Runs one blocking database query for the location, edition id and edition-in date, then
        /// builds one SingleCopyDelivery per publication id, in the order the ids are given. It
        /// returns an empty list when the query finds nothing. A publication id missing from the
        /// product dictionary makes the name lookup throw.
        /// </summary>
        internal static List<SingleCopyDelivery> GetSingleCopyDeliveries(string locationID, List<string> myPublicationIDs, int editionID, string editionInDate, Dictionary<string, string> myDistinctProductDictionary)
        {
            List<SingleCopyDelivery> mySingleCopyDeliveries = new List<SingleCopyDelivery>();

            List<Delivery> deliveries = App.Database.GetDeliveryForSingleCopyAsync(locationID, editionID, editionInDate).Result;
            
            if (deliveries != null && deliveries.Count > 0)
            {
                foreach (string publicationId in myPublicationIDs)
                {
                    // FirstOrDefault yields null when no delivery matches the product, so
                    // ThisWeekDeliveryIn can be null, and VerifyAsync passes it on unchanged.
                    Delivery myDeliver = deliveries.Where(x => x.ProductID == publicationId).FirstOrDefault();
                    Delivery myPickup = deliveries.Where(x => x.ProductID == publicationId).FirstOrDefault();

                    SingleCopyDelivery myDelivery = new SingleCopyDelivery();
                    myDelivery.ThisWeekDeliveryIn = myDeliver;
                    myDelivery.ThisWeekDeliveryOut = myPickup;
                    myDelivery.Draw = 500;
                    myDelivery.ProductName = myDistinctProductDictionary[publicationId];
                    mySingleCopyDeliveries.Add(myDelivery);
                }
            }
            return mySingleCopyDeliveries;
        }
    }
}
