/*
 * Provides an inspection page for the local database. The table picker is filled from the
 * database's table list, and choosing an entry loads that table's rows into a bindable collection.
 * Other commands pull data from the server, push local changes, or delete the database and reset
 * the sync URL. MyTables feeds PickerItemList, and ChangeOption maps lowercase table names to
 * typed database reads. Database calls here wait synchronously through .Result on the calling
 * thread.
 */
using Microsoft.AppCenter.Crashes;
using Prism.Navigation;
using ZalvoLio.Models;
using ZalvoLio.Repository;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Prism.Commands;
using ZalvoLio.Helpers;
using Xamarin.Forms;

namespace ZalvoLio.ViewModels
{
    public class DatabasePageViewModel : ViewModelBase
    {
        /// <summary>
        /// Maps each table name to itself, plus a "0" key as the picker placeholder. A repeated
        /// table name makes Add throw, which BuildTableList logs.
        /// </summary>
        public Dictionary<string, string> MyTables = new Dictionary<string, string>();
        private KeyValuePair<string, string> _selectedItem;
        private ObservableCollection<object> _tableData;

        /// <summary>
        /// Returns a new list on each read, so the picker sees changes only after a PropertyChanged
        /// is raised for this property.
        /// </summary>
        public List<KeyValuePair<string, string>> PickerItemList
        {
            get
            {
                return MyTables.ToList();
            }
        }

        protected INavigationService _navigationService { get; }

        public ICommand ChangeOptionCommand { get; }
        public DelegateCommand<string> OnSyncDownCommand { get; set; }
        public DelegateCommand<string> OnSyncUpCommand { get; set; }
        public DelegateCommand<string> OnDeleteCommand { get; set; }

        /// <summary>
        /// The setter raises no change notification, and the only writer is ChangeOption.
        /// </summary>
        public KeyValuePair<string, string> SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
            }
        }
        public ObservableCollection<object> TableData
        {
            get { return _tableData; }
            set { SetProperty(ref _tableData, value); }
        }

        /// <summary>
        /// Plain property without notification, so BuildTableList raises PropertyChanged itself
        /// after resetting it to the placeholder.
        /// </summary>
        public int SelectedIndex { get; set; }

        private readonly ILocationRepository _locationRepository;
        private readonly IDeliveryRepository _deliveryRepository;
        private readonly IProductRepository _productRepository;
        private readonly IRouteRepository _routeRepository;
        private readonly IVacationRepository _vacationRepository;

        public DatabasePageViewModel(ILocationRepository locationRepository,
                                     IDeliveryRepository deliveryRepository,
                                     IProductRepository productRepository,
                                     IRouteRepository routeRepository,
                                     IVacationRepository vacationRepository,
                                     INavigationService navigationService) : base(navigationService)
        {
            this.Title = "Database";
            _locationRepository = locationRepository;
            _deliveryRepository = deliveryRepository;
            _productRepository = productRepository;
            _routeRepository = routeRepository;
            _vacationRepository = vacationRepository;
            OnSyncDownCommand = new DelegateCommand<string>(SyncDownAsync);
            OnSyncUpCommand = new DelegateCommand<string>(SyncUpAsync);
            OnDeleteCommand = new DelegateCommand<string>(DeleteAsync);
            // Receives the picker's selected key/value pair; only the key is used to choose a
            // table.
            ChangeOptionCommand = new Command<KeyValuePair<string, string>>(ChangeOption);

            // The table list is built during construction so the picker already has entries when
            // the page first appears.
            BuildTableList();
        }

        /// <summary>
        /// Clears and rebuilds the list with the placeholder first and then one entry per table,
        /// then resets the selection to the placeholder. A failure is logged and may leave the list
        /// partly filled.
        /// </summary>
        private void BuildTableList()
        {
            try
            {
                List<TableName> listTable = App.Database.GetAllTablesAsync().Result;

                MyTables.Clear();
                MyTables.Add("0", "Select Table");

                foreach (var item in listTable)
                {
                    MyTables.Add(item.name, item.name);
                }

                RaisePropertyChanged(nameof(PickerItemList));
                this.SelectedIndex = 0;
                RaisePropertyChanged(nameof(SelectedIndex));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private void ChangeOption(KeyValuePair<string, string> selectedOption)
        {
            this.SelectedItem = selectedOption;

            // The key is matched in lowercase, so "Delivery" selects the "delivery" case. The
            // placeholder "0" and any unlisted table fall to the default and show an empty grid.
            // Configuration and current_location each return a single record, which is wrapped in
            // a one-item list so the grid binds to it like the other tables.
            switch (selectedOption.Key.ToLower())
            {
                case "configuration":
                    // Get latest config data
                    var listConfiguration = new List<Configuration>();
                    var config = App.Database.GetConfigurationAsync().Result;
                    listConfiguration.Add(config);
                    TableData = new ObservableCollection<object>(listConfiguration);
                    break;

                case "current_location":
                    // Get current location data
                    var listCurrentLocation = new List<Current_Location>();
                    var currentLocation = App.Database.GetCurrentLocationAsync().Result;
                    listCurrentLocation.Add(currentLocation);
                    TableData = new ObservableCollection<object>(listCurrentLocation);
                    break;

                case "delivery":
                    List<Delivery> listDelivery = App.Database.GetDeliveryAsync().Result;
                    TableData = new ObservableCollection<object>(listDelivery);
                    break;

                case "district":
                    List<District> listDistrict = App.Database.GetDistrictAsync().Result;
                    TableData = new ObservableCollection<object>(listDistrict);
                    break;

                case "route":
                    List<Route> listRoute = App.Database.GetRoutesAsync().Result;
                    TableData = new ObservableCollection<object>(listRoute);
                    break;

                case "routelocationproduct":
                    List<RouteLocationProduct> listRouteLocationProduct = App.Database.GetRouteLocationProductAsync().Result;
                    TableData = new ObservableCollection<object>(listRouteLocationProduct);
                    break;

                case "location":
                    List<Location> listLocation = App.Database.GetLocationsAsync().Result;
                    TableData = new ObservableCollection<object>(listLocation);
                    break;

                case "deviceconfiguration":
                    List<DeviceConfiguration> listDeviceConfiguration = App.Database.GetDeviceConfigurationAsync().Result;
                    TableData = new ObservableCollection<object>(listDeviceConfiguration);
                    break;

                case "product":
                    List<Product> listProduct = App.Database.GetProductsAsync().Result;
                    TableData = new ObservableCollection<object>(listProduct);
                    break;

                case "vacation":
                    List<Vacation> listVacation = App.Database.GetVacationsAsync().Result;
                    TableData = new ObservableCollection<object>(listVacation);
                    break;

                case "version":
                    List<Models.Version> listVersion = App.Database.GetVersionsAsync().Result;
                    TableData = new ObservableCollection<object>(listVersion);
                    break;

                case "edition":
                    List<Edition> listEdition = App.Database.GetEditionsAsync().Result;
                    TableData = new ObservableCollection<object>(listEdition);
                    break;

                default:
                    TableData = new ObservableCollection<object>();
                    break;
            }
        }

        /// <summary>
        /// Refreshes the location, delivery, product, route and vacation repositories one after
        /// another in that order, keeping the page busy throughout. The page argument is not used.
        /// </summary>
        private async void SyncDownAsync(string page)
        {
            this.IsBusy = true;
            await _locationRepository.GetItemsAsync(false);
            await _deliveryRepository.GetItemsAsync(false);
            await _productRepository.GetItemsAsync(false);
            await _routeRepository.GetItemsAsync(false);
            await _vacationRepository.GetItemsAsync(false);
            this.IsBusy = false;
        }

        /// <summary>
        /// Posts deliveries first and then locations; the page argument is not used.
        /// </summary>
        private async void SyncUpAsync(string page)
        {
            this.IsBusy = true;
            await _deliveryRepository.PostItemsAsync();
            await _locationRepository.PostItemsAsync();
            this.IsBusy = false;
        }

        /// <summary>
        /// Sets SyncUrl to the same "!!!xxx!!!" marker that the activation page treats as unset,
        /// deletes the database, then rebuilds the picker so it lists whatever tables remain.
        /// </summary>
        private async void DeleteAsync(string page)
        {
            Settings.SetPreference("SyncUrl", "!!!xxx!!!");
            App.DeleteDatabase();
            BuildTableList();
        }
    }
}
