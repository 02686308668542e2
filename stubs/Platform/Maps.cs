// Stand-in for Xamarin.Forms.Maps: a map view that keeps its pins, shapes and visible region (no
// renderer; the stand-in phone shows them as text).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public enum MapType { Street, Satellite, Hybrid }

    public enum PinType { Generic, Place, SavedPin, SearchResult }

    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public override string ToString() => $"{Latitude}, {Longitude}";
    }

    public struct Distance
    {
        Distance(double meters) { Meters = meters; }

        public double Meters { get; }

        public static Distance FromMiles(double miles) => new Distance(miles * 1609.344);
    }

    public class MapSpan
    {
        /// <summary>
        /// Center and radius are stored as given here, whereas the real MapSpan is built from
        /// latitude and longitude degrees and derives its radius from them.
        /// </summary>
        public MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }
        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }

    public class Pin : BindableObject
    {
        public Position Position { get; set; }
        public PinType Type { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
        public object Id { get; set; }
    }

    public abstract class MapElement : Element
    {
        public Color StrokeColor { get; set; }
        public float StrokeWidth { get; set; }
        public IList<Position> Geopath { get; } = new List<Position>();
    }

    public class Polyline : MapElement { }

    public class Polygon : MapElement
    {
        public Color FillColor { get; set; }
    }

    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty = BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);
        public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        public MapType MapType
        {
            get => (MapType)GetValue(MapTypeProperty);
            set => SetValue(MapTypeProperty, value);
        }

        public bool IsShowingUser
        {
            get => (bool)GetValue(IsShowingUserProperty);
            set => SetValue(IsShowingUserProperty, value);
        }

        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public IList<MapElement> MapElements { get; } = new ObservableCollection<MapElement>();

        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan)
        {
            // The visible region changes at once here, whereas on a device the renderer sets it
            // after the map has moved.
            VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
            OnPropertyChanged(nameof(VisibleRegion));
        }
    }
}
