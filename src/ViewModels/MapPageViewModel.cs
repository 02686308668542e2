/*
 * Shows a single tapped location as a map pin and centres the map on it. When location is
 * available, it then fetches the device position in the background and publishes it both to
 * MyPosition and to App.Latitude/App.Longitude. The destination data arrives as one
 * comma-separated "id" navigation parameter.
 */
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms.Maps;
using Plugin.Geolocator;

namespace ZalvoLio.ViewModels
{
    public class MapPageViewModel : ViewModelBase
    {
        private ObservableCollection<Pin> _pinCollection = new ObservableCollection<Pin>();
        public ObservableCollection<Pin> PinCollection
        {
            get { return _pinCollection; }
            set { SetProperty(ref _pinCollection, value); }
        }

        /// <summary>
        /// The zoom position and the device position start at the same fixed default until
        /// navigation supplies real values.
        /// </summary>
        private Position _zoomPosition = new Position(-37.8141, 144.9633);
        public Position ZoomPosition
        {
            get { return _zoomPosition; }
            set { SetProperty(ref _zoomPosition, value); }
        }


        private Position _myPosition = new Position(-37.8141, 144.9633);
        public Position MyPosition
        {
            get { return _myPosition; }
            set { SetProperty(ref _myPosition, value); }
        }

        /// <summary>
        /// Read once when the view model is created; later changes in location availability are not
        /// picked up here.
        /// </summary>
        private bool _isShowingUser = App.IsLocationAvailable();
        public bool IsShowingUser
        {
            get { return _isShowingUser; }
            set { SetProperty(ref _isShowingUser, value); }
        }

        public MapPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            Title = "Map";
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Map");
        }
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
           
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                // The expected field order is latitude, longitude, label, three address parts and
                // pin id. For example, "1.5,2.5,Stop,10 Main St,Town,3000,77" gives a pin at (1.5,
                // 2.5) labelled Stop, with address "10 Main St,Town 3000" and Id "77". Fewer than
                // seven fields or non-numeric coordinates throw and are swallowed by the catch
                // below, leaving no pin.
                string[] fields = parameters["id"].ToString().Split(new char[] { ',' });

                if (fields[0] != null && fields[1] != null)
                {
                    PinCollection.Add(new Pin { Position = new Position(Convert.ToDouble(fields[0]), Convert.ToDouble(fields[1])), Type = PinType.Place, Label = fields[2] , Address = fields[3] + ","+ fields[4] + " " + fields[5], Id = fields[6] });
                    ZoomPosition = new Position(Convert.ToDouble(fields[0]), Convert.ToDouble(fields[1]));

                    if (App.IsLocationAvailable())
                    {
                        // The lookup is not awaited, so navigation completes first. The
                        // three-second timeout bounds the wait, and errors inside this task fall
                        // outside the surrounding try.
                        Task.Run(async () => {
                            var locator = CrossGeolocator.Current;
                            locator.DesiredAccuracy = 50;
                            var position = await locator.GetPositionAsync(TimeSpan.FromSeconds(3));
                            App.Latitude = Convert.ToDecimal(position.Latitude);
                            App.Longitude = Convert.ToDecimal(position.Longitude);
                            MyPosition = new Position(position.Latitude, position.Longitude);
                        });
                    }

                }
            }
            catch (Exception)
            {

               
            }
        }
        public override void OnNavigatingTo(INavigationParameters parameters)
        {
        }

    }
}
