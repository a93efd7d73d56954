/*
 * Binding converter whose result depends only on the saved login tokens, not on the bound value.
 * It reads the token JSON from Preferences, uppercases its Roles string and returns true when that
 * string contains "ADMIN". ConvertBack returns null.
 */
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using SharedModels;
using System;
using System.Globalization;

namespace FenroRo.Converters
{
    public class IsAdminConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
         object parameter, CultureInfo culture)
        {
            bool flag = false;

            string tokensdetails = Preferences.Get("TokensDetails", "");
            var tokens = tokensdetails != null ?
                JsonConvert.DeserializeObject<ResponseTokenDto>(tokensdetails) : default;

            var rolesstring = tokens != null && tokens.Roles != null
                ? tokens.Roles.ToUpper() : default;

            // This is a substring test on the uppercased roles, so "SysAdmin" becomes "SYSADMIN"
            // and matches through "ADMIN" alone.
            if (rolesstring != null
                    && (rolesstring.Contains("ADMIN") || rolesstring.Contains("SYSADMIN")))
            {
                flag = true;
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
