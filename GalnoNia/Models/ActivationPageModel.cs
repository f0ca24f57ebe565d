using Hypocrite.Core.Container;
using Hypocrite.Core.Interfaces;
using Hypocrite.Core.Mvvm;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.Services.Interfaces;
using System.Collections.ObjectModel;

namespace GalnoNia.Models;

// Page model that handles application activation
public class ActivationPageModel : BindableObject
{
    [Injection]
    private IWebService WebService { get; set; }

    [Injection]
    private IAppService AppService { get; set; }

    [Injection]
    private IAppLicenseService LicenseService { get; set; }

    [Injection]
    private IAccessTypeService AccessTypeService { get; set; }

    [Injection]
    private IWindowProgressService ProgressService { get; set; }

    [Injection]
    private IAdditionalTranslationService AdditionalTranslationService { get; set; }

    [Injection]
    private ISettingsService SettingsService { get; set; }

    // Locks
    public object ProductsLock = new object();

    // Collections
    public ObservableCollection<Product> Products { get; set; } = new ObservableCollection<Product>();

    /// <summary>
    /// Checks activation only for visible products; hidden ones keep whatever IsAppActivated they
    /// already had and are left out of Products.
    /// </summary>
    public async Task InitTaskAsync()
    {
        ProgressService.AddWaiter();

        // Get all the applications from the database
        var prods = await AppService.ReadAppsTaskAsync();

        // Products are checked one after another, so the total wait grows with the number of
        // visible products.
        foreach (var p in prods)
        {
            // Update product status
            if (p.IsVisibleBool)
            {
                // Update access type in settings
                await SettingsService.UpdateCachedAccessTypesAsync(p);

                // Get access type id
                var cachedId = SettingsService.GetCachedAccessTypeId(p.Id);

                // Get access type
                var type = (await AccessTypeService.ReadAccessTypesTaskAsync()).FirstOrDefault(x => x.Id == cachedId);

                // Set the product activated state
                var res = type is null ? IsAppActivatedResult.NotActivated : await LicenseService.IsAppActivated(p, type);

                // if codes from all other access types were not working
                if (res == IsAppActivatedResult.NotActivated)
                {
                    // Check wether the application has no license
                    res = await LicenseService.IsAppActivated(p, AppLicenseService.ACCESS_TYPE_NONE);
                }

                // Set product activation status
                p.IsAppActivated = res;
            }
        }

        // Update the collection
        lock (ProductsLock)
        {
            // Clear and refill happen under ProductsLock so a reader holding the same lock never
            // sees a half-filled list.
            Products.Clear();
            RaisePropertyChanged(nameof(Products));

            Products.AddRange(prods.Where(x => x.IsVisibleBool));
            RaisePropertyChanged(nameof(Products));
        }

        // Hide a progress bar
        ProgressService.RemoveWaiter();
    }

    /// <summary>
    /// Tab 0 lists every product not reported as NotActivated; any other index lists only the
    /// NotActivated ones.
    /// </summary>
    public IEnumerable<Product> GetShownItems(int tabIndex)
    {
        if (tabIndex == 0)
        {
            return Products.Where(x => x.IsAppActivated != IsAppActivatedResult.NotActivated);
        }

        return Products.Where(x => x.IsAppActivated == IsAppActivatedResult.NotActivated);
    }
}
