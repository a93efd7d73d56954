/*
 * Binding converter that shows a boxed DateTime as local time in the current culture's short date
 * and time pattern, and shows null as an empty string.
 */
using System.Globalization;

namespace FenroRo.Converters
{
    public class DateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
         object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            var inputDateTime = (DateTime)value;


            return inputDateTime.ToLocalTime().ToString("g");
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            return null;
        }

    }
}
