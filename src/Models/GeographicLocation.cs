using System;
using System.Diagnostics.CodeAnalysis;

namespace ZalvoLio.Models
{
    /// <summary>
    /// Coordinate value type. The constructor normalizes latitude into -90..90 and longitude into
    /// -180..180 before storing them.
    /// </summary>
    public struct GeographicLocation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GeographicLocation"/> class.
        /// </summary>
        /// <param name="latitude">The latitude.</param>
        /// <param name="longitude">The longitude.</param>
        public GeographicLocation(double latitude, double longitude)
            : this()
        {
            // Fold values past a pole back, so 91 becomes 89 and 90 stays 90
            this.Latitude = Math.Abs(latitude) > 90 ? Math.Sign(latitude) * 180 - latitude : latitude;

            // Wrap values over 180 round the globe, so 190 becomes -170
            this.Longitude = Math.IEEERemainder(longitude, 360);
        }

        /// <summary>
        /// Gets the latitude.
        /// </summary>
        public double Latitude { get; private set; }

        /// <summary>
        /// Gets the longitude.
        /// </summary>
        public double Longitude { get; private set; }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The hemisphere letter comes from the sign, and the magnitude goes to DMS. For
            // example, (40.5, -73.25) gives "40°30′0″N 73°15′0″W". Zero counts as N or E.
            return String.Format("{0}{1} {2}{3}", this.DMS(Math.Abs(this.Latitude)), this.Latitude >= 0 ? "N" : "S", this.DMS(Math.Abs(this.Longitude)), this.Longitude >= 0 ? "E" : "W");
        }

        /// <summary>
        /// Converts the decimal coordinate into the degree, minutes, second representation
        /// </summary>
        /// <param name="decimalDegrees">The decimal degrees.</param>
        /// <returns></returns>
        private string DMS(double decimalDegrees)
        {
            // Converts the parameter decimal degrees to the DMS representation

            // Grab the first element which is the degrees
            int degrees = (int)decimalDegrees;

            // subtract the integer portion (degrees), multiple by 60 to get the minutes value
            decimalDegrees -= degrees;
            decimalDegrees *= 60;

            // Grab the minutes (now a whole), store its value
            int minutes = (int)decimalDegrees;

            // subtract the minutes off (integer), multiply by 60 to get the seconds
            decimalDegrees -= minutes;
            // Math.Round rounds halves to even, so 30.5 seconds shows as 30.
            decimalDegrees *= 60;

            // grab the second from the decimals
            int seconds = (int)System.Math.Round(decimalDegrees);

            // check for overflow, if so, simply reset the value - no rounding needed, since round above
            if (seconds == 60)
            {
                // Carry the rounded-up second. For example, 29.99999 gives 59 minutes and 59.964
                // seconds, which rounds to 60 and cascades to 30°0′0″.
                seconds = 0;
                minutes++;

                if (minutes == 60)
                {
                    minutes = 0;
                    degrees++;
                }
            }

            // return in DMS format
            return String.Format("{0}°{1}′{2}″", degrees, minutes, seconds);
        }
    }
}
