/*
 * Drives an advertising carousel: it loads advertisements through the injected model, hands the
 * collection to the view, and moves right every seven seconds or on the left and right commands.
 * Each move stops the timer and disables the move buttons, awaits the view's animation, then
 * re-enables both. This keeps the timer and the buttons from starting a move while one is running.
 * Loading is retried on internet-connected events until more than one advertisement is present.
 * Dispose stops the timer and removes the event and model subscriptions.
 */
using Avalonia.Controls;
using Avalonia.Threading;
using Hypocrite.Core.Container;
using Hypocrite.Core.Mvvm.Attributes;
using Hypocrite.Mvvm;
using Prism.Commands;
using Prism.Regions;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Services.Events;
using GalnoNia.Interfaces.Home;
using GalnoNia.Models.HomeModels;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace GalnoNia.ViewModels.HomeViewModels;

public class CarouselPageViewModel : ViewModelBase, IRegionMemberLifetime, IDisposable
{
    private DispatcherTimer _dispatcherTimer;
    private bool _pageInited;

    [Injection]
    private CarouselPageModel Model { get; set; }

    [Notify]
    public bool AreMoveButtonsDisabled { get; set; }

    [Notify]
    public ICommand MoveRightCommand { get; set; }

    [Notify]
    public ICommand MoveLeftCommand { get; set; }

    public ObservableCollection<Advertising> Advertising
    {
        get
        {
            lock (Model?.AdvertisingLock)
            {
                return Model?.Advertising;
            }
        }
    }

    /// <summary>
    /// Returning true keeps this instance in its Prism region when it is deactivated, so the view
    /// can be attached again to the same view model.
    /// </summary>
    public bool KeepAlive => true;

    public CarouselPageViewModel()
    {
        MoveRightCommand = new DelegateCommand(() => 
        { 
            Move(true); 
        });

        MoveLeftCommand = new DelegateCommand(() => 
        { 
            Move(false);
        });
    }

    public override void OnViewReady()
    {
        base.OnViewReady();
        InitAsync();
    }

    public override void OnViewAttached()
    {
        base.OnViewAttached();
        Model.PropertyChanged += OnModelPropertyChanged;
        EventAggregator.GetEvent<InternetConnectionChangedEvent>().Subscribe(OnInternetConnectionChanged);

        // A repeated attach stops the previous timer before creating a new one, so only the newest
        // timer keeps ticking.
        _dispatcherTimer?.Stop();
        _dispatcherTimer = new DispatcherTimer();
        _dispatcherTimer.Tick += DispatcherTimer_Tick;
        _dispatcherTimer.Interval = new TimeSpan(0, 0, 7);
        _dispatcherTimer.Start();

        // The view receives the same collection the Advertising property reads from the model.
        GetView<ICarouselView>()?.SetUpAdvertising(Advertising);
    }

    private void OnModelPropertyChanged(object s, PropertyChangedEventArgs a)
    {
        RaisePropertyChanged(a.PropertyName);
    }

    private async void OnInternetConnectionChanged(bool connected)
    {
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
        await Model?.InitTaskAsync();
        // At least two advertisements are needed to count as loaded. With zero or one, the next
        // connected event loads again.
        _pageInited = Advertising.Count > 1;
    }

    private async void Move(bool toRight)
    {
        // The timer is stopped before the move and restarted after it, so the seven-second
        // interval counts from the end of each move, whether it came from a tick or a button.
        _dispatcherTimer.Stop();
        AreMoveButtonsDisabled = true;

        await GetView<ICarouselView>().Move(toRight);

        AreMoveButtonsDisabled = false;
        _dispatcherTimer.Start();
    }

    private void DispatcherTimer_Tick(object sender, EventArgs e)
    {
        // Each tick advances the carousel one step to the right through the same path as the right
        // button.
        Move(true);
    }

    public void Dispose()
    {
        _dispatcherTimer?.Stop();
        EventAggregator.GetEvent<InternetConnectionChangedEvent>().Unsubscribe(OnInternetConnectionChanged);
        Model.PropertyChanged -= OnModelPropertyChanged;
    }
}
