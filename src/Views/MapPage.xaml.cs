/*
 * Shows a map that, on platforms other than Android, follows the device location through an
 * ILocationTracker from the DependencyService. The page subscribes and starts tracking each time
 * it appears, and pauses and unsubscribes when it disappears. The last reported position is kept
 * in a field that the location button reads.
 */
using ZalvoLio.Repository;
using ZalvoLio.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Position = Xamarin.Forms.Maps.Position;
using Distance = Xamarin.Forms.Maps.Distance;
using MapSpan = Xamarin.Forms.Maps.MapSpan;
using ZalvoLio.ViewModels;

namespace ZalvoLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapPage : ContentPage
    {
        /// <summary>
        /// Stays null on Android, so every use sits behind the same platform check.
        /// </summary>
        ILocationTracker locationTracker;
        Position position;

        public MapPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform != "Android")
            {
                locationTracker = DependencyService.Get<ILocationTracker>();
                myLocationButton.IsVisible = Device.RuntimePlatform != "Android";
            }

            // After InitializeComponent the binding context must be a MapPageViewModel, or this
            // cast throws; its MyPosition is the fallback until the first location update.
            MapPageViewModel model = (MapPageViewModel)BindingContext;
            position = model.MyPosition;
        }

        private void OnLocationTracker(object sender, GeographicLocation args)
        {
            position = new Position(args.Latitude, args.Longitude);

            myLocationButton.IsVisible = Device.RuntimePlatform != "Android";
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if(Device.RuntimePlatform != "Android")
            {
                locationTracker.LocationChanged += OnLocationTracker;
                locationTracker.StartTracking();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if(Device.RuntimePlatform != "Android")
            {
                locationTracker.PauseTracking();
                // The tracker is shared, so this page stops listening until it appears again.
                locationTracker.LocationChanged -= OnLocationTracker;
            }
        }

        private void OnLocationButtonClicked(object sender, EventArgs args)
        {
            // Centers on the latest stored position with a one-mile radius.
            map.MoveToRegion(MapSpan.FromCenterAndRadius(position, Distance.FromMiles(1)));
        }
    }
}
