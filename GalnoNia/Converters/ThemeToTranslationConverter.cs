using System.Globalization;
using Avalonia.Data.Converters;
using Hypocrite.Localization;

namespace GalnoNia.Converters
{
    /// <summary>
    /// Shows a Theme value by its translated name: the key is "AppSettingsPage.Theme" plus the
    /// member name (AppSettingsPage.ThemeDark, AppSettingsPage.ThemeLight, AppSettingsPage.ThemeSystem).
    /// </summary>
    public class ThemeToTranslationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            return LocalizationManager.GetValue($"AppSettingsPage.Theme{value}");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
