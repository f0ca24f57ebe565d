// Stands in for Hypocrite's localization: Language, ILocalizationProvider, LocalizationManager and the
// LocalizedResource XAML markup extension.
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Threading;
using Hypocrite.Core.Localization;
using Hypocrite.Core.Localization.Extensions;

namespace Hypocrite.Core.Localization
{
    public class Language
    {
        /// <summary>Two-letter code, e.g. "en".</summary>
        public string Name { get; set; }

        public override bool Equals(object obj) =>
            obj is Language other && string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase);

        public override int GetHashCode() => (Name ?? "").ToLowerInvariant().GetHashCode();

        public override string ToString() => Name;
    }
}

namespace Hypocrite.Core.Localization.Extensions
{
    /// <summary>Extra strings (e.g. from the server); null for a key it lacks.</summary>
    public interface ILocalizationProvider
    {
        object GetValue(string key, CultureInfo culture = null);
    }
}

namespace Hypocrite.Localization
{
    /// <summary>
    /// The program's strings. InitializeExternal reads the JSON files (flat key -> string) embedded as
    /// "Localization.&lt;code&gt;.json". GetValue looks in the current language, then the scoped
    /// providers, then English (files, then providers); a key found nowhere comes back as itself.
    /// Changing CurrentLanguage or adding strings refreshes every LocalizedResource.
    /// </summary>
    public static class LocalizationManager
    {
        private static readonly object Sync = new();
        private static readonly Dictionary<string, Dictionary<string, string>> Strings = new(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, ILocalizationProvider> ScopedProviders = new();
        private static readonly CultureInfo English = CultureInfo.GetCultureInfo("en");
        private static CultureInfo _currentLanguage = English;

        internal static LocalizationNotifier Notifier { get; } = new();

        public static CultureInfo CurrentLanguage
        {
            get
            {
                lock (Sync)
                    return _currentLanguage;
            }
            set
            {
                lock (Sync)
                    _currentLanguage = value ?? English;
                Refresh();
            }
        }

        public static void InitializeExternal(Assembly assembly, IEnumerable<Language> languages)
        {
            const string prefix = "Localization.", suffix = ".json";
            var options = new JsonSerializerOptions { AllowTrailingCommas = true, ReadCommentHandling = JsonCommentHandling.Skip };
            foreach (var name in assembly.GetManifestResourceNames())
            {
                if (!name.StartsWith(prefix, StringComparison.Ordinal) || !name.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
                    continue;

                var code = name.Substring(prefix.Length, name.Length - prefix.Length - suffix.Length);
                using var stream = assembly.GetManifestResourceStream(name);
                var values = JsonSerializer.Deserialize<Dictionary<string, string>>(stream, options) ?? new();
                lock (Sync)
                {
                    if (!Strings.TryGetValue(code, out var table))
                        Strings[code] = table = new Dictionary<string, string>();
                    foreach (var pair in values)
                        table[pair.Key] = pair.Value;
                }
            }

            Refresh();
        }

        /// <summary>Adds (or replaces, by name) a provider asked after the current language's files.</summary>
        public static void AddScopedProvider(string name, ILocalizationProvider provider)
        {
            lock (Sync)
                ScopedProviders[name] = provider;
            Refresh();
        }

        public static string GetValue(string key)
        {
            if (key == null)
                return null;

            lock (Sync)
            {
                return Find(key, _currentLanguage) ?? Find(key, English) ?? key;
            }
        }

        private static string Find(string key, CultureInfo culture)
        {
            if (Strings.TryGetValue(culture.TwoLetterISOLanguageName, out var table)
                && table.TryGetValue(key, out var value) && !string.IsNullOrEmpty(value))
                return value;

            foreach (var provider in ScopedProviders.Values)
            {
                var provided = provider.GetValue(key, culture)?.ToString();
                if (!string.IsNullOrEmpty(provided))
                    return provided;
            }

            return null;
        }

        private static void Refresh()
        {
            if (Dispatcher.UIThread.CheckAccess())
                Notifier.Bump();
            else
                Dispatcher.UIThread.Post(Notifier.Bump);
        }
    }

    /// <summary>Its Version changes whenever the strings may have changed; LocalizedResource bindings listen to it.</summary>
    public sealed class LocalizationNotifier : INotifyPropertyChanged
    {
        internal LocalizationNotifier()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int Version { get; private set; }

        internal void Bump()
        {
            Version++;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Version)));
        }
    }

    /// <summary>
    /// XAML: {loc:LocalizedResource Some.Key} or {loc:LocalizedResource {Binding KeyProperty}}.
    /// Gives a one-way binding to LocalizationManager.GetValue(key) that follows language changes.
    /// </summary>
    public class LocalizedResource
    {
        private readonly object _key;

        public LocalizedResource(object key)
        {
            _key = key;
        }

        public IBinding ProvideValue(IServiceProvider serviceProvider)
        {
            var version = new Binding(nameof(LocalizationNotifier.Version))
            {
                Source = LocalizationManager.Notifier,
                Mode = BindingMode.OneWay
            };

            if (_key is IBinding keyBinding)
            {
                var multi = new MultiBinding
                {
                    Mode = BindingMode.OneWay,
                    Converter = new KeyConverter()
                };
                multi.Bindings.Add(keyBinding);
                multi.Bindings.Add(version);
                return multi;
            }

            var key = _key?.ToString();
            version.Converter = new FuncValueConverter<int, string>(_ => LocalizationManager.GetValue(key));
            return version;
        }

        /// <summary>values[0] is the key, values[1] the notifier's version.</summary>
        private sealed class KeyConverter : IMultiValueConverter
        {
            public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture) =>
                values.Count > 0 && values[0] is string key ? LocalizationManager.GetValue(key) : null;
        }
    }
}
