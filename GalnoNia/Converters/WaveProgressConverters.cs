using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace GalnoNia.Converters
{
    /// <summary>
    /// Loading window wave: progress 0..100 to the wave's Canvas.Top in the 200 px box. The wave's
    /// crest sits 50 px below the path's top, so 0 puts the crest at the bottom (150) and 100 just
    /// above the top (-55).
    /// </summary>
    public class WaveProgressValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var progress = Math.Clamp(WaveProgress.ToDouble(value), 0, 100);
            return 150 - progress * 2.05;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Progress 0..100 to a colour going from the accent blue to green as the loading ends
    /// (a Color, or a brush when the target wants one).
    /// </summary>
    public class WaveProgressValueColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var color = WaveProgress.ColorFor(WaveProgress.ToDouble(value));
            return targetType == typeof(Color) ? color : new SolidColorBrush(color);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Progress 0..100 to the wave's fill: a vertical gradient in the progress colour that is
    /// lighter at the crest; the lighter band narrows as the progress grows.
    /// </summary>
    public class WaveProgressGradientOffsetConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var progress = Math.Clamp(WaveProgress.ToDouble(value), 0, 100);
            var color = WaveProgress.ColorFor(progress);
            var light = Color.FromArgb(color.A, (byte)((color.R + 255) / 2), (byte)((color.G + 255) / 2), (byte)((color.B + 255) / 2));

            return new LinearGradientBrush
            {
                StartPoint = new RelativePoint(0.5, 0, RelativeUnit.Relative),
                EndPoint = new RelativePoint(0.5, 1, RelativeUnit.Relative),
                GradientStops =
                {
                    new GradientStop(light, 0),
                    new GradientStop(color, 0.1 + (1 - progress / 100) * 0.3),
                    new GradientStop(color, 1)
                }
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    internal static class WaveProgress
    {
        private static readonly Color Start = Color.FromRgb(0x2F, 0x6F, 0xED);
        private static readonly Color End = Color.FromRgb(0x1E, 0x9E, 0x5A);

        public static double ToDouble(object value)
        {
            try
            {
                return value == null ? 0 : System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static Color ColorFor(double progress)
        {
            var t = Math.Clamp(progress, 0, 100) / 100;
            return Color.FromRgb(
                (byte)(Start.R + (End.R - Start.R) * t),
                (byte)(Start.G + (End.G - Start.G) * t),
                (byte)(Start.B + (End.B - Start.B) * t));
        }
    }
}
