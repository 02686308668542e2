using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZalvoLio.Converters
{
    /// <summary>
    /// Turns a stop's TMC text "VIP,DND,alerted" (e.g. "True,False,False") into its background colour:
    /// do-not-deliver first, then VIP, then an alerted stop.
    /// </summary>
    public class TmcColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string[] flags = (value as string ?? string.Empty).Split(',');
            bool Flag(int index) => flags.Length > index && flags[index].Trim().Equals("true", StringComparison.OrdinalIgnoreCase);

            if (Flag(1))
                return Color.LightCoral;
            if (Flag(0))
                return Color.Gold;
            if (Flag(2))
                return Color.LightGreen;
            return Color.Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
