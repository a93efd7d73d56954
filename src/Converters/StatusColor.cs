/*
 * Binding converter that maps a transaction status to a color. The value's text is parsed as a
 * TransStatus name or number; Complete gives Transparent and every other status gives DarkRed.
 * Text that names no status makes Enum.Parse throw, and ConvertBack throws
 * NotImplementedException.
 */
using SharedModels;
using System.Globalization;

namespace FenroRo.Converters
{
    public class StatusColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // retrieve the passed value
            var status = (TransStatus)Enum.Parse(typeof(TransStatus), value.ToString());

            if (status == TransStatus.Complete)
            {
                return Colors.Transparent;
            }
            else
            {
                return Colors.DarkRed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
