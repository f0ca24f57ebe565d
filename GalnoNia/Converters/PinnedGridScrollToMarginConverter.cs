using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;

namespace GalnoNia.Converters
{
    /// <summary>
    /// Keeps a grid pinned to the top of a scroll viewer: takes the viewer's Offset and gives a
    /// top margin that grows once the scroll goes past PassedValue pixels.
    /// </summary>
    public class PinnedGridScrollToMarginConverter : IMultiValueConverter
    {
        /// <summary>
        /// Pixels scrolled before the grid starts following the scroll.
        /// </summary>
        public double PassedValue { get; set; }

        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            double offsetY = values.Count > 0 && values[0] is Vector offset ? offset.Y : 0;
            return new Thickness(0, Math.Max(0, offsetY - PassedValue), 0, 0);
        }
    }
}
