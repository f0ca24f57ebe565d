using System.Collections.Generic;
using System.Globalization;
using Hypocrite.Core.Localization.Extensions;
using GalnoNia.Backend.Database.Models;

namespace GalnoNia.Backend.Localization;

public class AdditionalLocalizationProvider : ILocalizationProvider
{
    public static CultureInfo NeutralCulture { get; } = CultureInfo.GetCultureInfoByIetfLanguageTag("en");

    private readonly Dictionary<string, Dictionary<string, object>> allResources = [];
    
    /// <summary>
    /// Every tag fills four tables, "en", "ru", "zh" and "ja". A repeated tag makes Dictionary.Add
    /// throw, so tags must be unique.
    /// </summary>
    public AdditionalLocalizationProvider(IList<AdditionalTranslation> additionalTranslations)
    {
        var engRes = new Dictionary<string, object>();
        var ruRes = new Dictionary<string, object>();
        var zhRes = new Dictionary<string, object>();
        var jaRes = new Dictionary<string, object>();
        
        foreach (var additionalTranslation in additionalTranslations)
        {
            engRes.Add(additionalTranslation.Tag, additionalTranslation.En);
            ruRes.Add(additionalTranslation.Tag, additionalTranslation.Ru);
            zhRes.Add(additionalTranslation.Tag, additionalTranslation.Zh);
            jaRes.Add(additionalTranslation.Tag, additionalTranslation.Ja);
        }
        
        allResources.Add("en", engRes);
        allResources.Add("ru", ruRes);
        allResources.Add("zh", zhRes);
        allResources.Add("ja", jaRes);
    }

    /// <summary>
    /// A missing key or a missing language gives null, which lets the caller fall back to other
    /// providers.
    /// </summary>
    public object? GetValue(string key, CultureInfo culture = null!)
    {
        if (key is null)
            return null;
            
        return GetValues(culture).TryGetValue(key, out var resource) ? resource : null;
    }

    public Dictionary<string, object> GetValues(CultureInfo culture = null!)
    {
        // A null culture falls back to English.
        culture ??= NeutralCulture;

        // Lookup uses the exact IETF tag, so "en-US" or "zh-Hans" would not match "en" or "zh" and
        // get an empty set. Each call for an unknown tag builds a new empty dictionary, so changes
        // to it are lost.
        return allResources.TryGetValue(culture.IetfLanguageTag, out var result) ? result : [];
    }
}
