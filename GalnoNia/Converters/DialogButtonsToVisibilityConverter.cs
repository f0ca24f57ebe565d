using System.Globalization;
using Avalonia.Data.Converters;
using Prism.Services.Dialogs;

namespace GalnoNia.Converters
{
    /// <summary>
    /// Message dialog: true when the dialog's button set (DialogButtons: OK, OKCancel, YesNo)
    /// holds the button given as the ButtonResult parameter. The set is read by member name.
    /// </summary>
    public class DialogButtonsToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter is not ButtonResult button)
                return false;

            return value.ToString() switch
            {
                "OK" => button == ButtonResult.OK,
                "OKCancel" => button == ButtonResult.OK || button == ButtonResult.Cancel,
                "YesNo" => button == ButtonResult.Yes || button == ButtonResult.No,
                _ => false
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
