/*
 * Binding converter that uppercases the bound value's text and returns true when it contains
 * "SYSADMIN". For example, "Admin,SysAdmin" gives true and "Admin" gives false. A null value gives
 * an empty string rather than a bool.
 */
using System.Globalization;

namespace FenroRo.Converters
{
    public class IsSysAdminConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
         object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            var str = value.ToString().ToUpper();
            bool flag = false;
            if (str.Contains("SYSADMIN"))
            {
                flag = true;
            }
            else
            {
                flag = false;
            }


            return flag;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            return null;
        }

    }
}
