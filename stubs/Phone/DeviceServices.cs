// Stand-ins for the platform-side services that the shared code asks DependencyService for.
using System;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using ZalvoLio.Helpers;
using ZalvoLio.Interfaces;
using ZalvoLio.Models;
using ZalvoLio.Repository;
using ZalvoLio.Service;

namespace Phone
{
    /// <summary>Ends the app: the phone closes it.</summary>
    public class CloseApplication : ICloseApplication
    {
        public event Action Closed;

        public void closeApplication() => Closed?.Invoke();
    }

    /// <summary>Android's background service: hands each new position of the phone to the app.</summary>
    public class AndroidService : IAndroidService
    {
        public bool Running { get; private set; }

        public void StartService()
        {
            if (Running)
                return;
            CrossGeolocator.Current.PositionChanged += PositionChange.PositionChanged;
            CrossGeolocator.Current.PositionError += PositionChange.PositionError;
            Running = true;
        }

        public void StopService()
        {
            CrossGeolocator.Current.PositionChanged -= PositionChange.PositionChanged;
            CrossGeolocator.Current.PositionError -= PositionChange.PositionError;
            Running = false;
        }
    }

    /// <summary>iOS's location tracker: raises LocationChanged with each new position while tracking.</summary>
    public class LocationTracker : ILocationTracker
    {
        public event EventHandler<GeographicLocation> LocationChanged;

        public void StartTracking() => CrossGeolocator.Current.PositionChanged += OnPositionChanged;

        public void PauseTracking() => CrossGeolocator.Current.PositionChanged -= OnPositionChanged;

        void OnPositionChanged(object sender, PositionEventArgs e)
        {
            LocationChanged?.Invoke(this, new GeographicLocation(e.Position.Latitude, e.Position.Longitude));
        }
    }
}
