using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZalvoLio.Converters
{
    /// <summary>
    /// Shows a "yyyyMMdd" delivery date as a date; other text is shown as it is.
    /// </summary>
    public class DeliveryDateToDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (DateTime.TryParseExact(value as string, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                return date.ToString("d", culture);
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (DateTime.TryParse(value as string, culture, DateTimeStyles.None, out DateTime date))
                return date.ToString("yyyyMMdd");
            return value;
        }
    }
}
