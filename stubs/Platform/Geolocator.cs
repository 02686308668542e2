// Stand-in for Plugin.Geolocator: the phone's position, which the stand-in phone sets (its `gps` command).
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position() { }

        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = DateTimeOffset.Now;
        }

        public DateTimeOffset Timestamp { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double Accuracy { get; set; }
        public double AltitudeAccuracy { get; set; }
        public double Heading { get; set; }
        public double Speed { get; set; }
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position) { Position = position; }

        public Position Position { get; }
    }

    public enum GeolocationError { PositionUnavailable, Unauthorized }

    public class PositionErrorEventArgs : EventArgs
    {
        public PositionErrorEventArgs(GeolocationError error) { Error = error; }

        public GeolocationError Error { get; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
        event EventHandler<PositionEventArgs> PositionChanged;
        event EventHandler<PositionErrorEventArgs> PositionError;
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }
}

namespace Plugin.Geolocator
{
    /// <summary>The stand-in device's location sensor. It has a fix once the phone has been given a position.</summary>
    public class DeviceGeolocator : IGeolocator
    {
        Position position;

        public double DesiredAccuracy { get; set; } = 100;

        /// <summary>
        /// Always true here, where the real plugin reports whether the device can give a location.
        /// </summary>
        public bool IsGeolocationAvailable => true;

        public bool IsGeolocationEnabled => position != null;

        public event EventHandler<PositionEventArgs> PositionChanged;

        public event EventHandler<PositionErrorEventArgs> PositionError;

        /// <summary>
        /// The timeout, token and heading flag are ignored here; the stored position returns at
        /// once, with Accuracy copied from DesiredAccuracy rather than measured, and no heading,
        /// speed or altitude.
        /// </summary>
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            if (position == null)
            {
                PositionError?.Invoke(this, new PositionErrorEventArgs(GeolocationError.PositionUnavailable));
                throw new TimeoutException("No position fix.");
            }
            return Task.FromResult(new Position(position.Latitude, position.Longitude) { Accuracy = DesiredAccuracy });
        }

        /// <summary>Moves the device: every listener hears the new position.</summary>
        public void MoveTo(double latitude, double longitude)
        {
            position = new Position(latitude, longitude) { Accuracy = DesiredAccuracy };
            PositionChanged?.Invoke(this, new PositionEventArgs(position));
        }
    }

    public static class CrossGeolocator
    {
        public static DeviceGeolocator Device { get; set; } = new DeviceGeolocator();

        public static IGeolocator Current => Device;
    }
}
