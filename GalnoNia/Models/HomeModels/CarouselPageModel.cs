/*
 * Loads the advertising items from AdvertisingService and swaps them into the bindable Advertising
 * collection. A progress waiter surrounds the read. The clear and refill happen under the public
 * AdvertisingLock, so readers that take the same lock never see a half-filled list.
 */
using Hypocrite.Core.Container;
using Hypocrite.Core.Interfaces;
using Hypocrite.Core.Mvvm;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services.Interfaces;
using System.Collections.ObjectModel;

namespace GalnoNia.Models.HomeModels;

// Page model that handles news carousel
public class CarouselPageModel : BindableObject
{
    [Injection]
    private IAdvertisingService AdvertisingService { get; set; }

    [Injection]
    private IWindowProgressService ProgressService { get; set; }

    // Locks
    public object AdvertisingLock = new object();

    // Collections
    public ObservableCollection<Advertising> Advertising { get; set; } = new ObservableCollection<Advertising>();

    public async Task InitTaskAsync()
    {
        ProgressService.AddWaiter();

        // Get news from database
        var news = await AdvertisingService.ReadAdvertisingTaskAsync();

        // Update the collection
        lock (AdvertisingLock)
        {
            Advertising.Clear();
            // Raised once after the clear and once after the refill, so bindings pick up each
            // step.
            RaisePropertyChanged(nameof(Advertising));

            Advertising.AddRange(news);
            RaisePropertyChanged(nameof(Advertising));
        }

        // Hide a progress bar
        ProgressService.RemoveWaiter();
    }
}
