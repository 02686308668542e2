/*
 * Handles geolocator position updates. Each update recomputes every background delivery location's
 * distance from the device, auto-verifies home-delivery stops that are close enough, and re-sorts
 * the list. The work runs on thread-pool tasks, and the shared App.LocationsBackground list is
 * only touched under one static lock, both by the update pass and by the deferred removal of a
 * verified stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using ZalvoLio.Models;
using Xamarin.Forms;

namespace ZalvoLio.Helpers
{
    public class PositionChange
    {
        /// <summary>
        /// Held while a position update walks and reorders App.LocationsBackground and while a
        /// verified stop is taken out of it, so neither sees the other's half-done change.
        /// </summary>
        private static readonly object locationsLock = new object();

        /// <summary>
        /// Returns at once and does the work on a background task, so the geolocator's callback is
        /// not held up by the distance pass.
        /// </summary>
        public static void PositionChanged(object sender, PositionEventArgs e)
        {
            Task.Run(() =>
            {
                var position = e.Position;
                var output = "Processing in Location Services";
                output += "\nFull: Lat: " + position.Latitude + " Long: " + position.Longitude;
                output += "\n" + $"Time: {position.Timestamp}";
                output += "\n" + $"Heading: {position.Heading}";
                output += "\n" + $"Speed: {position.Speed}";
                output += "\n" + $"Accuracy: {position.Accuracy}";
                output += "\n" + $"Altitude: {position.Altitude}";
                output += "\n" + $"Altitude Accuracy: {position.AltitudeAccuracy}";

                output += "\nPositionChangedMulti";
                lock (locationsLock)
                {
                    if (App.LocationsBackground != null)
                    {
                        foreach (var loc in App.LocationsBackground)
                        {
                            loc.DistanceFrom = Utility.CalculateDistance(position.Latitude, position.Longitude, Convert.ToDouble(loc.Latitude), Convert.ToDouble(loc.Longitude));
                            // Only home-delivery stops, meaning neither TMC nor single-copy, are
                            // auto-verified by proximity.
                            if (!(loc.IsTmc || loc.IsSingleCopy))
                            {
                                VerifyHomeDelivery(loc, false);
                            }
                        }

                        // Without sequencing, the nearest stop comes first and S1 breaks ties.
                        // With sequencing, distance is ignored and S1 alone sets the order.
                        if (!App.UseSequence)
                        {
                            App.LocationsBackground = new List<DeliveryLocation>(App.LocationsBackground.OrderBy(x => x.DistanceFrom).ThenBy(x => x.S1).ToList());
                        }
                        else
                        {
                            App.LocationsBackground = new List<DeliveryLocation>(App.LocationsBackground.OrderBy(x => x.S1).ToList());
                        }

                    }
                }
            });
        }

        public static void PositionError(object sender, PositionErrorEventArgs e)
        {
        }

        private static void VerifyHomeDelivery(DeliveryLocation location, bool appIsInForeground)
        {
            // Verifies within 0.025 miles, about 132 feet. A distance of exactly 0 is skipped
            // because Utility.CalculateDistance returns 0 when any coordinate is 0.
            if (location.DistanceFrom != 0 && location.DistanceFrom <= 0.025)
            {
                Task.Run(async () =>
                {
                    // The delivery record is written before the stop is removed, and the removal
                    // takes the lock so it cannot interleave with a running update pass.
                    await App.Database.UpSertDeliveryRecord(location.LocationID, location.PublicationIds, App.EditionID, App.EditionInDate);

                    lock (locationsLock)
                        App.LocationsBackground.Remove(location);
                });
            }
        }
    }
}
