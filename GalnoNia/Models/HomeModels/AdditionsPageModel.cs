/*
 * Loads the additional apps from AdditionalAppService and swaps them into the bindable Additions
 * collection. A progress waiter is added before the read and removed after the swap. The clear and
 * refill happen under AdditionsLock, which is public, so other code can lock on it before reading
 * Additions.
 */
using Hypocrite.Core.Container;
using Hypocrite.Core.Interfaces;
using Hypocrite.Core.Mvvm;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.Services.Interfaces;
using System.Collections.ObjectModel;

namespace GalnoNia.Models.HomeModels;

// Page model that handles additional products
public class AdditionsPageModel : BindableObject
{
    [Injection]
    private IWebService WebService { get; set; }

    [Injection]
    private IAdditionalAppService AdditionalAppService { get; set; }

    [Injection]
    private IWindowProgressService ProgressService { get; set; }

    // Locks
    public object AdditionsLock = new object();

    // Collections
    public ObservableCollection<AdditionalApp> Additions { get; set; } = new ObservableCollection<AdditionalApp>();

    public async Task InitTaskAsync()
    {
        ProgressService.AddWaiter();

        // Get additions from database
        var additions = await AdditionalAppService.ReadAdditionalAppsTaskAsync();

        // Update the collection
        lock (AdditionsLock)
        {
            Additions.Clear();
            // PropertyChanged is raised after the clear and again after the refill, so bindings
            // re-read the collection at both steps.
            RaisePropertyChanged(nameof(Additions));

            Additions.AddRange(additions);
            RaisePropertyChanged(nameof(Additions));
        }

        // Hide a progress bar
        ProgressService.RemoveWaiter();
    }
}
