using Hypocrite.Core.Localization;

namespace GalnoNia.Backend.DataHolders;

public static class AppStaticData
{
    /// <summary>
    /// The four languages the translations carry; the settings fall back to the first.
    /// </summary>
    public static IReadOnlyList<Language> AvailableLanguages { get; } = new List<Language>
    {
        new() { Name = "en" },
        new() { Name = "ru" },
        new() { Name = "zh" },
        new() { Name = "ja" }
    };
}
