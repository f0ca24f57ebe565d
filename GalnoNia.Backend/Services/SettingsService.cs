/*
 * Loads, applies and saves the application's settings file: language, theme, installed products
 * and a cached access type per product. InitTaskAsync must run first; until then the getters
 * return defaults, and product changes go to a throwaway list. Loading, or first-time creation,
 * pushes language and theme to the UI through the dispatcher. SaveSettings reads both back from
 * the live localization and theme services, so the file records what is active, while product and
 * cache changes stay in memory until it is called.
 */
using System.Globalization;
using Avalonia.Threading;
using Hypocrite.Core.Container;
using Hypocrite.Core.Localization;
using Hypocrite.Localization;
using Newtonsoft.Json;
using GalnoNia.Backend.DataHolders;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.Extensions;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.Backend.Services.Models;
using GalnoNia.Backend.Utils;
using GalnoNia.Native.Utils;

namespace GalnoNia.Backend.Services;

public class SettingsService : ISettingsService
{
    private static readonly string _settingsFileLocation = Path.Combine(PlatformUtils.GetApplicationDataFolder(), Constants.SOFTHUB_SETTINGS_FOLDER);
    private static readonly string _settingsFileName = "SoftHubStaticSettings.shs";
    private static readonly string _settingsFullPath = Path.Combine(_settingsFileLocation, _settingsFileName);

    /// <summary>
    /// Template for a missing or unreadable file; it is cloned before each use, so changes go to
    /// the copy.
    /// </summary>
    private static readonly JsonSettings _defaultSettings = new JsonSettings
    {
        AppLanguage = "ru",
        AppTheme = Theme.System,
        Products = new List<JsonProduct>(),
        CachedAccessTypes = new Dictionary<int, int>()
    };
    
    private JsonSettings _currentSettings;
    
    public async Task InitTaskAsync()
    {
        // Runs the file I/O off the caller's thread; ApplySettings hands the UI part to the UI
        // thread.
        await Task.Run(() =>
        {
            if (File.Exists(_settingsFullPath))
            {
                var data = File.ReadAllText(_settingsFullPath);
                
                LoadSettings(data);
            }
            else
            {
                // First run: creates the folder, applies the defaults and writes them, so the file
                // exists next time.
                Directory.CreateDirectory(_settingsFileLocation);
                
                _currentSettings = _defaultSettings.Clone() as JsonSettings;
                
                ApplySettings();
                SaveSettings();
            }
        });
    }

    private void LoadSettings(string data)
    {
        // The cloned defaults are passed to SmartParse; a null result still falls back to a fresh
        // default copy below.
        _currentSettings =
            JsonHelper.SmartParse<JsonSettings>(data, _defaultSettings.Clone() as JsonSettings);

        if (_currentSettings == null)
        {
            _currentSettings = _defaultSettings.Clone() as JsonSettings;
        }

        ApplySettings();
    }

    public void SaveSettings()
    {
        // Language and theme come from the live services, so changes made elsewhere are stored
        // without a setter here.
        _currentSettings.AppLanguage = LocalizationManager.CurrentLanguage.TwoLetterISOLanguageName;
        _currentSettings.AppTheme = ThemeSwitcherService.CurrentTheme;
        
        var data = JsonConvert.SerializeObject(_currentSettings, Formatting.Indented);
        
        File.WriteAllText(_settingsFullPath, data);
    }

    private void ApplySettings()
    {
        // Culture and theme are changed on the UI thread; Invoke waits until that is done.
        Dispatcher.UIThread.Invoke(() =>
        {
            SetAppLanguage(GetAppLanguage());
            SetAppTheme(GetAppTheme());
        });
    }
    
    public void AddProduct(Product product, string folder)
    {
        // Replaces any entry with the same Id, so reinstalling does not create a duplicate; the
        // folder is stored with it.
        GetJsonProducts().RemoveAll(x => x.Id == product.Id);
        GetJsonProducts().Add(product.ToJsonProduct(folder));
    }
    
    public void UpdateProduct(Product product)
    {
        GetJsonProducts().FirstOrDefault(x => x.Id == product.Id)?.UpdateInfo(product);
    }
    
    /// <summary>
    /// Keeps the entry but blanks its paths, so the product stays listed without an install
    /// location.
    /// </summary>
    public void RemoveProduct(Product product)
    {
        var listed = GetJsonProducts().FirstOrDefault(x => x.Id == product.Id);

        if (listed != null)
        {
            listed.ExecPath = string.Empty;
            listed.PathToFolder = string.Empty;
        }
    }

    public List<JsonProduct> GetJsonProducts()
    {
        if (_currentSettings == null) return new List<JsonProduct>();

        // Creates the list on first use, so callers can change the returned list and have the
        // change kept in the settings.
        return ( _currentSettings.Products ??= new List<JsonProduct>() )!;
    }

    public List<Product> GetProducts()
    {
        return GetJsonProducts().Select(x => x.ToProduct()).ToList()!;
    }

    public JsonProduct? GetJsonProduct(Product product)
    {
        return GetJsonProducts().FirstOrDefault(x => x.Id == product.Id);
    }

    public Language GetAppLanguage()
    {
        if (_currentSettings == null) return AppStaticData.AvailableLanguages.FirstOrDefault()!;
        
        // A null language becomes "en"; if no available language matches the stored code, the
        // result is null.
        _currentSettings.AppLanguage ??= "en";

        return AppStaticData.AvailableLanguages.FirstOrDefault(x => x.Name.ToLower() == _currentSettings.AppLanguage.ToLower())!;
    }

    public void SetAppLanguage(Language language)
    {
        LocalizationManager.CurrentLanguage = CultureInfo.GetCultureInfo(language.Name.ToLower());
    }

    public Theme GetAppTheme()
    {
        if (_currentSettings == null) return Theme.System;
        
        return _currentSettings.AppTheme;
    }

    public void SetAppTheme(Theme theme)
    {
        ThemeSwitcherService.ChangeTheme(theme);
    }

    /// <summary>
    /// Returns ACCESS_TYPE_NONE's Id when settings are not loaded or the product has no cached
    /// entry.
    /// </summary>
    public int GetCachedAccessTypeId(int appId)
    {
        if (_currentSettings == null) return AppLicenseService.ACCESS_TYPE_NONE.Id;
        
        var dictionary = ( _currentSettings.CachedAccessTypes ??= new Dictionary<int, int>() )!;

        if (_currentSettings.CachedAccessTypes.ContainsKey(appId))
        {
            return _currentSettings.CachedAccessTypes[appId];
        }

        return AppLicenseService.ACCESS_TYPE_NONE.Id;
    }

    /// <summary>
    /// Adds or overwrites the product's entry; it is not written until SaveSettings.
    /// </summary>
    public void SetCachedAccessType(int appId, AccessType accessType)
    {
        if (_currentSettings == null) return;
        
        var dictionary = ( _currentSettings.CachedAccessTypes ??= new Dictionary<int, int>() )!;

        if (_currentSettings.CachedAccessTypes.ContainsKey(appId))
        {
            _currentSettings.CachedAccessTypes[appId] = accessType.Id;
            return;
        }

        _currentSettings.CachedAccessTypes.Add(appId, accessType.Id);
    }

    public void ResetCachedAccessTypes()
    {
        _currentSettings.CachedAccessTypes.Clear();
    }

    /// <summary>
    /// For each non-NONE access type the product offers, the type is cached and saved when the
    /// product's cached id is NONE or unknown among all types. Once one type is cached, later
    /// offered types see a valid id and are skipped, so the first in allAccessTypes order wins.
    /// Example: offered types 3 and 5 with nothing cached cache 3, and 5 is left alone.
    /// </summary>
    public async Task UpdateCachedAccessTypesAsync(Product product)
    {
        var appAccessTypes = await LicenseService.GetAccessType(product);
        var allAccessTypes = await AccessTypeService.ReadAccessTypesTaskAsync();
        
        foreach (var acType in allAccessTypes)
        {
            if (acType.Id == AppLicenseService.ACCESS_TYPE_NONE.Id)
                continue;

            if (appAccessTypes.Select(x => x.Id).Contains(acType.Id))
            {
                var cachedAccessTypeId = GetCachedAccessTypeId(product.Id);

                if (!allAccessTypes.Select(x => x.Id).Contains(cachedAccessTypeId))
                {
                    cachedAccessTypeId = AppLicenseService.ACCESS_TYPE_NONE.Id;
                }
                
                if (cachedAccessTypeId == AppLicenseService.ACCESS_TYPE_NONE.Id)
                {
                    SetCachedAccessType(product.Id, acType);
                    SaveSettings();
                    cachedAccessTypeId = GetCachedAccessTypeId(product.Id);
                }
            }
        }
    }

    [Injection]
    private IAppLicenseService LicenseService { get; set; }
    [Injection]
    private IAccessTypeService AccessTypeService { get; set; }
    [Injection]
    private IThemeSwitcherWrapperService ThemeSwitcherService { get; set; }
}
