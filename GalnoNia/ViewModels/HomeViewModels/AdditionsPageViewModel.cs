/*
 * Shows a list of additional apps held by an injected model and opens an app's download link when
 * its command runs. When the view is ready, outside the designer, the model is asked to load.
 * While nothing has loaded yet, loading is retried each time the internet-connection event reports
 * being online. Property changes from the model are raised again under the same names so bindings
 * refresh. OnViewAttached subscribes to the event and the model, and Dispose removes both
 * subscriptions.
 */
using Avalonia.Controls;
using Hypocrite.Core.Container;
using Hypocrite.Core.Mvvm.Attributes;
using Hypocrite.Mvvm;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Prism.Commands;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Services.Events;
using System.Threading.Tasks;
using GalnoNia.Models.HomeModels;
using GalnoNia.Native.Utils;
using System;

namespace GalnoNia.ViewModels.HomeViewModels;

public class AdditionsPageViewModel : ViewModelBase, IDisposable
{
    private bool _pageInited;

    [Injection]
    private AdditionsPageModel Model { get; set; }

    [Notify]
    public ICommand GoByLinkCommand { get; set; }

    /// <summary>
    /// The collection is read under the model's own lock object, but the caller gets the collection
    /// itself and uses it after the lock is released.
    /// </summary>
    public ObservableCollection<AdditionalApp> Additions
    {
        get
        {
            lock (Model?.AdditionsLock)
            {
                return Model?.Additions;
            }
        }
    }

    public AdditionsPageViewModel()
    {
        GoByLinkCommand = new DelegateCommand<AdditionalApp>(OnGoByLinkCommand);
    }

    public override void OnViewReady()
    {
        base.OnViewReady();

        if (Design.IsDesignMode)
        {
            return;
        }

        InitAsync();
    }

    public override void OnViewAttached()
    {
        base.OnViewAttached();
        EventAggregator.GetEvent<InternetConnectionChangedEvent>().Subscribe(OnInternetConnectionChanged);
        Model.PropertyChanged += OnModelPropertyChanged;
    }

    private void OnModelPropertyChanged(object s, PropertyChangedEventArgs a)
    {
        // The model's property name is forwarded unchanged, so a model change named "Additions"
        // refreshes the Additions binding here.
        RaisePropertyChanged(a.PropertyName);
    }

    private async void OnInternetConnectionChanged(bool connected)
    {
        // Loading is retried only when the connection comes back and the page has not loaded
        // anything yet.
        if (!_pageInited && connected)
        {
            await InitTaskAsync();
        }
    }

    private async void InitAsync()
    {
        await InitTaskAsync();
    }

    private async Task InitTaskAsync()
    {
        await Model.InitTaskAsync();
        // The page counts as loaded only with at least one app. An empty result leaves the flag
        // false, so the next connected event loads again.
        _pageInited = Additions.Count > 0;
    }

    private void OnGoByLinkCommand(AdditionalApp app)
    {
        PlatformUtils.OpenLink(app.DownloadLink);
    }

    public void Dispose()
    {
        Model.PropertyChanged -= OnModelPropertyChanged;
        EventAggregator.GetEvent<InternetConnectionChangedEvent>().Unsubscribe(OnInternetConnectionChanged);
    }
}
