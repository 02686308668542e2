/*
 * Adds two bindable properties to the Xamarin.Forms map. Setting MapPins moves the
 * collection-changed subscription from the old collection to the new one and copies the new
 * collection's pins into the map's Pins; later changes to that collection repeat the copy. Setting
 * MapPosition re-centres the map.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace ZalvoLio.Controls
{
    /// <summary>
    /// A map whose pins and centre can be bound: MapPins follows the bound collection, MapPosition
    /// moves the map to a one-mile region around the bound position.
    /// </summary>
    public class BindableMap : Map
    {
        public static readonly BindableProperty MapPinsProperty = BindableProperty.Create(
            nameof(MapPins), typeof(ObservableCollection<Pin>), typeof(BindableMap),
            propertyChanged: (bindable, oldValue, newValue) => ((BindableMap)bindable).OnMapPinsChanged((ObservableCollection<Pin>)oldValue, (ObservableCollection<Pin>)newValue));

        public static readonly BindableProperty MapPositionProperty = BindableProperty.Create(
            nameof(MapPosition), typeof(Position), typeof(BindableMap), default(Position),
            propertyChanged: (bindable, oldValue, newValue) => ((BindableMap)bindable).MoveToRegion(MapSpan.FromCenterAndRadius((Position)newValue, Distance.FromMiles(1))));

        public ObservableCollection<Pin> MapPins
        {
            get => (ObservableCollection<Pin>)GetValue(MapPinsProperty);
            set => SetValue(MapPinsProperty, value);
        }

        public Position MapPosition
        {
            get => (Position)GetValue(MapPositionProperty);
            set => SetValue(MapPositionProperty, value);
        }

        private void OnMapPinsChanged(ObservableCollection<Pin> oldPins, ObservableCollection<Pin> newPins)
        {
            if (oldPins != null)
                oldPins.CollectionChanged -= OnPinsCollectionChanged;
            if (newPins != null)
                newPins.CollectionChanged += OnPinsCollectionChanged;
            // Copies the new collection at once, since swapping the collection raises no
            // collection event.
            OnPinsCollectionChanged(newPins, null);
        }

        private void OnPinsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The copy is queued on the main thread, because the map's pins belong to the UI while
            // the collection may change elsewhere.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Each change clears and re-adds every pin, so the map matches MapPins exactly; a
                // null MapPins leaves the map with no pins.
                Pins.Clear();
                foreach (Pin pin in MapPins ?? new ObservableCollection<Pin>())
                    Pins.Add(pin);
            });
        }
    }
}
