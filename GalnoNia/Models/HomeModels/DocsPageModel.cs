/*
 * Loads the documentation entries from DocumentationService and swaps them into the bindable Docs
 * collection. A progress waiter is added before the database read and removed after the swap. The
 * clear and refill run under the public DocsLock, so readers that take the same lock see either
 * the old list or the new one.
 */
using Hypocrite.Core.Container;
using Hypocrite.Core.Interfaces;
using Hypocrite.Core.Mvvm;
using Hypocrite.Localization;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.Services.Interfaces;
using System.Collections.ObjectModel;

namespace GalnoNia.Models.HomeModels;

// Page model that handles documentations
public class DocsPageModel : BindableObject
{
    [Injection]
    private IWebService WebService { get; set; }

    [Injection]
    private IDocumentationService DocumentationService { get; set; }

    [Injection]
    private IWindowProgressService ProgressService { get; set; }

    // Locks
    public object DocsLock = new object();

    // Collections
    public ObservableCollection<Documentation> Docs { get; set; } = new ObservableCollection<Documentation>();

    public async Task InitTaskAsync()
    {
        ProgressService.AddWaiter();

        // Get documentations from database
        var docs = await DocumentationService.ReadDocumentationsTaskAsync();

        // Update the collection
        lock (DocsLock)
        {
            Docs.Clear();
            // PropertyChanged is raised after the clear and after the refill, so bindings refresh
            // at both steps.
            RaisePropertyChanged(nameof(Docs));

            Docs.AddRange(docs);
            RaisePropertyChanged(nameof(Docs));
        }

        // Hide a progress bar
        ProgressService.RemoveWaiter();
    }
}
