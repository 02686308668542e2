/*
 * Builds a fixed map in the constructor: a blue route line through ten points and a shaded
 * nine-point area, with the view centred on one point at a one-mile radius. The finished Map is
 * exposed read-only for the page to show.
 */
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace ZalvoLio.ViewModels
{
    public class MapPolyLinePageViewModel
    {
        /// <summary>
        /// The map with the line and the area, which the page shows.
        /// </summary>
        public Map Map { get; } = new Map();

        /// <summary>
        /// Points go into each Geopath in drawing order, so reordering them changes the shape that
        /// is drawn.
        /// </summary>
        public MapPolyLinePageViewModel()
        {
            Polyline polyline = new Polyline()
            {
                StrokeColor = Color.Blue,
                StrokeWidth = 12,
            };

            polyline.Geopath.Add(new Position(47.6381401, -122.1317367));
            polyline.Geopath.Add(new Position(47.6381473, -122.1350841));
            polyline.Geopath.Add(new Position(47.6382847, -122.1353094));
            polyline.Geopath.Add(new Position(47.6384582, -122.1354703));
            polyline.Geopath.Add(new Position(47.6401136, -122.1360819));
            polyline.Geopath.Add(new Position(47.6403883, -122.1364681));
            polyline.Geopath.Add(new Position(47.6407426, -122.1377019));
            polyline.Geopath.Add(new Position(47.6412558, -122.1404056));
            polyline.Geopath.Add(new Position(47.6414148, -122.1418647));
            polyline.Geopath.Add(new Position(47.6414654, -122.1432702));

            // Sets the visible region to the given centre with a one-mile radius, before either
            // shape is added.
            Map.MoveToRegion(MapSpan.FromCenterAndRadius(
                new Position(47.640663, -122.1376177), Distance.FromMiles(1.0)));

            Map.MapElements.Add(polyline);

            // The fill uses the stroke colour with an alpha byte in front (AARRGGBB form), so the
            // area is drawn partly transparent over the map.
            var polygon = new Polygon()
            {
                StrokeWidth = 8,
                StrokeColor = Color.FromHex("#1BA1E2"),
                FillColor = Color.FromHex("#881BA1E2")
            };

            polygon.Geopath.Add(new Position(47.6368678, -122.137305));
            polygon.Geopath.Add(new Position(47.6368894, -122.134655));
            polygon.Geopath.Add(new Position(47.6359424, -122.134655));
            polygon.Geopath.Add(new Position(47.6359496, -122.1325521));
            polygon.Geopath.Add(new Position(47.6424124, -122.1325199));
            polygon.Geopath.Add(new Position(47.642463, -122.1338932));
            polygon.Geopath.Add(new Position(47.6406414, -122.1344833));
            polygon.Geopath.Add(new Position(47.6384943, -122.1361248));
            polygon.Geopath.Add(new Position(47.6372943, -122.1376912));

            Map.MapElements.Add(polygon);
        }
    }
}
