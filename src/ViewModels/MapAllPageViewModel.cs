/*
 * Builds a map of delivery locations when the view model is constructed. BuildRouteList blocks on
 * two database queries: one for locations and one for product rows. It groups the product rows by
 * location ID into comma-joined name and abbreviation strings. It then adds a pin for each
 * location that has both coordinates, labelled with that location's product names. ZoomPosition
 * follows the last pinned location, and any failure is reported to App Center instead of being
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Navigation;
using Syncfusion.SfDataGrid.XForms;
using ZalvoLio.Models;
using Xamarin.Forms.Maps;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;

namespace ZalvoLio.ViewModels
{
    public class MapAllPageViewModel : ViewModelBase
    {
        #region Fields
        private ObservableCollection<Pin> _pinCollection = new ObservableCollection<Pin>();
        /// <summary>
        /// Only pinned locations move ZoomPosition, so this starting value stays when no location
        /// has both coordinates.
        /// </summary>
        private Position _zoomPosition = new Position(-37.8141, 144.9633); //default as Melbourne, Australia
        private Position _myPosition = new Position(-37.8141, 144.9633); //default as Melbourne, Australia
        #endregion

        #region Properties
        public ObservableCollection<Pin> PinCollection
        {
            get => _pinCollection;
            set
            {
                SetProperty(ref _pinCollection, value);
            }
        }
        public Position ZoomPosition
        {
            get => _zoomPosition;
            set
            {
                SetProperty(ref _zoomPosition, value);
            }
        }

        public Position MyPosition
        {
            get => _myPosition;
            set
            {
                SetProperty(ref _myPosition, value);
            }
        }
        private string _geoLocation;
        public string GeoLocation
        {
            get => _geoLocation;
            set
            {
                SetProperty(ref _geoLocation, value);
            }
        }

        /// <summary>
        /// Evaluated once when the view model is created, so a later change in location
        /// availability is only seen if IsShowingUser is set again.
        /// </summary>
        private bool _isShowingUser = App.IsLocationAvailable();
        public bool IsShowingUser
        {
            get => _isShowingUser;
            set
            {
                SetProperty(ref _isShowingUser, value);
            }
        }
        #endregion
        #region Constructors        
        public MapAllPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
           
            Title = "Map All";
            Analytics.TrackEvent("Map All");
            // The whole load runs synchronously inside the constructor, so the pins already exist
            // by the time construction finishes.
            BuildRouteList(App.RouteNumber);
           
        }       
       
        #endregion
        #region Methods
        private void BuildRouteList(string routeNumber)
        {
           // The catch below swallows load errors, so IsBusy is reset at the end whether or not
           // the load fails.
           IsBusy = true;
            List<Location> locations = new List<Location>();
            List<DeliveryProductLocation> prodLocs = new List<DeliveryProductLocation>();
            bool specialOnly = false;
            try
            {
                // If the conversion throws, the empty catch leaves specialOnly false.
                specialOnly = Convert.ToBoolean(App.SpecialInstructionsOnly);
            }
            catch 
            { }
            // Result blocks until each query completes, and a failed query surfaces here as an
            // exception for the catch below.
            try
            {
                
                //Get locations
                locations = App.Database.GetAllDeliveryLocationsLeftAsync(specialOnly).Result;
                //Get products by location
                prodLocs = App.Database.GetProductsByLocationsAsync().Result;

                Dictionary<string, string> prodAbbvStrings = new Dictionary<string, string>();
                Dictionary<string, string> prodNameStrings = new Dictionary<string, string>();
                Dictionary<string, List<string>> prodIds = new Dictionary<string, List<string>>();


                // Example: rows (L1, Milk, MK, P1) and (L1, Bread, BR, P2) give the name string
                // "Milk, Bread", the abbreviation string "MK, BR" and the ID list [P1, P2] for L1.
                foreach (DeliveryProductLocation prodLoc in prodLocs)
                {
                    if (!prodAbbvStrings.Keys.Contains(prodLoc.LocationID))
                    {
                        prodAbbvStrings.Add(prodLoc.LocationID, prodLoc.ProductAbbv);
                    }
                    else
                    {
                        prodAbbvStrings[prodLoc.LocationID] = prodAbbvStrings[prodLoc.LocationID] + ", " + prodLoc.ProductAbbv;
                    }
                    if (!prodNameStrings.Keys.Contains(prodLoc.LocationID))
                    {
                        prodNameStrings.Add(prodLoc.LocationID, prodLoc.ProductName);
                    }
                    else
                    {
                        prodNameStrings[prodLoc.LocationID] = prodNameStrings[prodLoc.LocationID] + ", " + prodLoc.ProductName;
                    }
                    // The three dictionaries gain a key for a location on the same row, so
                    // whichever key appears in one appears in all.
                    if (!prodIds.Keys.Contains(prodLoc.LocationID))
                    {
                        List<string> productIds = new List<string>();
                        productIds.Add(prodLoc.ProductID);
                        prodIds.Add(prodLoc.LocationID, productIds);
                    }
                    else
                    {
                        List <string> existProdIds = prodIds[prodLoc.LocationID];
                        // IDs are de-duplicated per location, unlike the name and abbreviation
                        // strings, which repeat a product each time its row appears.
                        if (!existProdIds.Contains(prodLoc.ProductID))
                        {
                            existProdIds.Add(prodLoc.ProductID);
                        }
                    }



                }
                ObservableCollection<DeliveryLocation> filteredLocations = new ObservableCollection<DeliveryLocation>();

                foreach (Location loc in locations)
                {
                    string matchProdAbbv = "";
                    string matchProdName = "";
                    // Checking only the name map is enough because the abbreviation map shares its
                    // keys, and a location without product rows keeps an empty label.
                    if (prodNameStrings.ContainsKey(loc.LocationID))
                    {
                        matchProdName = prodNameStrings[loc.LocationID];
                        matchProdAbbv = prodAbbvStrings[loc.LocationID];
                    }
                    // A location missing either coordinate gets no pin and does not affect
                    // ZoomPosition.
                    if (loc.Longitude != null && loc.Latitude != null)
                    {
                        // Pins are appended to the existing collection, and the pin Id carries the
                        // LocationID so that a pin can be traced back to its location.
                        PinCollection.Add(new Pin
                        {


                            Position = new Position(Convert.ToDouble(loc.Latitude), Convert.ToDouble(loc.Longitude)),
                            Type = PinType.Generic,
                            Label = matchProdName,
                            Address = loc.Street1 + "," + loc.City + " " + loc.State,
                            Id = loc.LocationID

                        });
                        // Each pinned location overwrites this value, so the map ends up centred
                        // on the last pinned location in query order.
                        ZoomPosition = new Position(Convert.ToDouble(loc.Latitude), Convert.ToDouble(loc.Longitude));
                    }
                }
            }
            catch (Exception ex)
            {
                // Pins added before the failure stay in PinCollection.
                Crashes.TrackError(ex);
            }
       
            IsBusy = false;
        }

        #endregion
        #region Overrides
        /// <summary>
        /// The navigation hooks do nothing, so the map is never reloaded on navigation after the
        /// constructor has run.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
        }
        #endregion
    }
}
