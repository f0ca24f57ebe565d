using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace GalnoNia.Converters
{
    /// <summary>
    /// Gives the flag picture of a language from its two-letter code
    /// (avares://GalnoNia/Resources/Images/Flags/&lt;code&gt;.png), or null when there is none.
    /// </summary>
    public class LanguageToFlagConverter : IValueConverter
    {
        /// <summary>
        /// Shared by every converter instance and never cleared, so it holds one entry per distinct
        /// code. Null results are cached too, so a code with no flag is looked up only once.
        /// </summary>
        private static readonly Dictionary<string, Bitmap> Cache = new();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Lowercased so "EN" and "en" share one cache entry and one file name.
            var code = value?.ToString()?.ToLowerInvariant();
            if (string.IsNullOrEmpty(code))
                return null;

            // Loading inside the lock keeps two threads from decoding the same bitmap twice.
            lock (Cache)
            {
                if (Cache.TryGetValue(code, out var cached))
                    return cached;

                var uri = new Uri($"avares://GalnoNia/Resources/Images/Flags/{code}.png");
                Bitmap bitmap = null;
                if (AssetLoader.Exists(uri))
                {
                    using var stream = AssetLoader.Open(uri);
                    bitmap = new Bitmap(stream);
                }

                Cache[code] = bitmap;
                return bitmap;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
