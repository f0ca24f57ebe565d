/*
 * Declares persisted app settings: products with their folders and JSON form, the theme and
 * language, and a per-app cache of chosen access types.
 */
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.DataHolders;
using GalnoNia.Backend.Services.Models;
using Language = Hypocrite.Core.Localization.Language;

namespace GalnoNia.Backend.Services.Interfaces;

public interface ISettingsService
{
    Task InitTaskAsync();
    void SaveSettings();

    void RemoveProduct(Product product);
    void UpdateProduct(Product product);
    void AddProduct(Product product, string folder);

    List<JsonProduct> GetJsonProducts();
    List<Product> GetProducts();
    JsonProduct GetJsonProduct(Product product);

    Theme GetAppTheme();
    void SetAppTheme(Theme theme);

    Language GetAppLanguage();
    void SetAppLanguage(Language language);

    /// <summary>
    /// The cache is keyed by app id; setting takes a whole AccessType, while reading returns only
    /// an id.
    /// </summary>
    int GetCachedAccessTypeId(int appId);
    void SetCachedAccessType(int appId, AccessType accessType);
    void ResetCachedAccessTypes();

    Task UpdateCachedAccessTypesAsync(Product product);
}
