using System.Globalization;
using Avalonia.Data.Converters;
using GalnoNia.Backend.Database.Models;

namespace GalnoNia.Converters
{
    /// <summary>
    /// With an IsAppActivatedResult parameter: true when the product's result is that one.
    /// Without a parameter: true when the product holds a licence (any activated result; not
    /// NotActivated and not NoNeedToActivate), which is when its licence menu has something to show.
    /// </summary>
    public class IsLicensedToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not IsAppActivatedResult result)
                return false;

            if (parameter is IsAppActivatedResult wanted)
                return result == wanted;

            return result != IsAppActivatedResult.NotActivated && result != IsAppActivatedResult.NoNeedToActivate;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
