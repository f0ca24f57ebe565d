/*
 * Docs page view model: gives the view the model's documentation collection and opens the link of
 * a chosen entry. Loading starts when the view is ready, except in the designer. Each
 * internet-reconnect event retries the load until one load yields at least one document. Model
 * property changes are raised again under the same name, so bindings on this view model refresh.
 * Dispose removes the handlers that were added on attach.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia.Controls;
using Hypocrite.Core.Container;
using Hypocrite.Core.Extensions;
using Hypocrite.Core.Mvvm.Attributes;
using Hypocrite.Mvvm;
using Prism.Commands;
using Prism.Events;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Services.Events;
using GalnoNia.Models.HomeModels;
using GalnoNia.Native.Utils;

namespace GalnoNia.ViewModels.HomeViewModels;

public class DocsPageViewModel : ViewModelBase, IDisposable
{
    [Injection] private DocsPageModel Model { get; set; }
    [Notify] public ICommand GoByLinkCommand
    {
        get => _goByLinkCommand;
        set => this.RaiseAndSetIfChanged(ref _goByLinkCommand, value);
    }

    /// <summary>
    /// Becomes true once a load has produced at least one document; after that, reconnect events no
    /// longer reload.
    /// </summary>
    private bool _pageInited;
    private ICommand _goByLinkCommand;

    public DocsPageViewModel()
    {
        GoByLinkCommand = new DelegateCommand<Documentation>(OnGoByLinkCommand);
    }
    
    public override void OnViewReady()
    {
        base.OnViewReady();
        if (Design.IsDesignMode) return;
        InitAsync();
    }
    
    public override void OnViewAttached()
    {
        base.OnViewAttached();
        Model.PropertyChanged += OnModelPropertyChanged;
        EventAggregator.GetEvent<InternetConnectionChangedEvent>().Subscribe(OnInternetConnectionChanged);
    }

    /// <summary>
    /// PropertyName is passed on unchanged, so a model change named Docs notifies this view model's
    /// Docs property.
    /// </summary>
    private void OnModelPropertyChanged(object s, PropertyChangedEventArgs a)
    {
        RaisePropertyChanged(a.PropertyName);
    }

    private async void OnInternetConnectionChanged(bool connected)
    {
        if (_pageInited is false && connected)
        {
            await InitTaskAsync();
        }
    }

    /// <summary>
    /// An async void wrapper lets the synchronous OnViewReady start loading without awaiting it.
    /// </summary>
    private async void InitAsync() => await InitTaskAsync();

    private async Task InitTaskAsync()
    {
        await Model.InitTaskAsync();
        _pageInited = Docs.Count > 0;
    }

    /// <summary>
    /// The collection reference is read under the model's DocsLock, and the view binds to that same
    /// instance.
    /// </summary>
    public ObservableCollection<Documentation> Docs
    {
        get
        {
            lock (Model?.DocsLock)
            {
                return Model?.Docs;
            }
        }
    }

    private void OnGoByLinkCommand(Documentation app)
    {
        // The parameter is the Documentation item bound to the clicked element in the view.
        PlatformUtils.OpenLink(app.DocsLink);
    }

    public void Dispose()
    {
        Model.PropertyChanged -= OnModelPropertyChanged;
        EventAggregator.GetEvent<InternetConnectionChangedEvent>().Unsubscribe(OnInternetConnectionChanged);
    }
}
