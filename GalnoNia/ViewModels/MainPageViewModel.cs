/*
 * Hosts the main page. On view-ready it checks for an application update, fills the home, settings
 * and activation regions, and subscribes to progress, connection and dialog events. Extra
 * translations are loaded the first time a connection is reported and registered as a scoped
 * localization provider; until that succeeds, each reconnect tries again. The progress flags
 * mirror the progress service, the fog overlay tracks how many dialogs are open, and all event
 * subscriptions are dropped on navigate-away.
 */
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Threading;
using Hypocrite.Core.Container;
using Hypocrite.Core.Events;
using Hypocrite.Core.Extensions;
using Hypocrite.Core.Interfaces;
using Hypocrite.Core.Mvvm.Attributes;
using Hypocrite.Extensions;
using Hypocrite.Localization;
using Hypocrite.Mvvm;
using Prism.Regions;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.Localization;
using GalnoNia.Backend.Services;
using GalnoNia.Backend.Services.Events;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.Extensions;
using GalnoNia.Interfaces;

namespace GalnoNia.ViewModels
{
    public class MainPageViewModel : ViewModelBase
    {
        [Injection] private IWindowProgressService ProgressService { get; set; }

        [Injection] private IWebService WebService { get; set; }

        [Injection] private IAdditionalTranslationService AdditionalTranslationService { get; set; }

        [Injection] private SoftHubUpdater SoftHubUpdater { get; set; }

        /// <summary>
        /// Counts the dialogs currently open from the opened and closed events; the fog stays
        /// visible while the count is above zero.
        /// </summary>
        private int _dialogCounter = 0;
        /// <summary>
        /// Set only once translations have been added, so InitTaskAsync runs again on later
        /// connections until that happens.
        /// </summary>
        private bool _pageInited = false;
        
        [Notify] public bool IsProgressVisible { get; set; } = false;
        
        [Notify] public bool IsDoneVisible { get; set; } = false;
        
        [Notify] public bool IsInternetProblemTextVisible { get; set; } = false;
        
        [Notify] public bool IsFogVisible { get; set; } = false;

        public override void OnViewReady()
        {
            base.OnViewReady();
            if(Design.IsDesignMode) 
                return;
            
            CheckForNewVersion();

            RegionManager.RequestNavigate<IHomeView>("HomeRegion");
            RegionManager.RequestNavigate<ISettingsView>("SettingsRegion");
            RegionManager.RequestNavigate<IActivationView>("ActivationRegion");

            EventAggregator.GetEvent<WindowProgressChangedEvent>().Subscribe(OnProgressChanged);
            EventAggregator.GetEvent<InternetConnectionChangedEvent>().Subscribe(OnInternetConnectionChanged);
            EventAggregator.GetEvent<DialogOpenedEvent>().Subscribe(OnDialogOpened);
            EventAggregator.GetEvent<DialogClosedEvent>().Subscribe(OnDialogClosed);

            // Applies the current state at once, because the events only report later changes.
            OnProgressChanged(ProgressService.IsDone);
            OnInternetConnectionChanged(WebService.HasInternetConnection);
        }

        private async Task InitTaskAsync()
        {
            // A waiter is held for the whole load, so the progress indicator shows while
            // translations are read.
            ProgressService.AddWaiter();
            var additionals = await AdditionalTranslationService.ReadAdditionalTranslationsTaskAsync();
            // With no translations or no connection, the provider is not added and _pageInited
            // stays false.
            if (additionals.Count > 0 && WebService.HasInternetConnection)
            {
                LocalizationManager.AddScopedProvider("Gui", new AdditionalLocalizationProvider(additionals));
                _pageInited = true;
            }
            
            ProgressService.RemoveWaiter();
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            EventAggregator.GetEvent<WindowProgressChangedEvent>().Unsubscribe(OnProgressChanged);
            EventAggregator.GetEvent<InternetConnectionChangedEvent>().Unsubscribe(OnInternetConnectionChanged);
            EventAggregator.GetEvent<DialogOpenedEvent>().Unsubscribe(OnDialogOpened);
            EventAggregator.GetEvent<DialogClosedEvent>().Unsubscribe(OnDialogClosed);
        }

        private void CheckForNewVersion()
        {
            SoftHubUpdater.TryUpdateSoftHub(() =>
            {
                DialogService.ShowSparkleDownloadDialog(SoftHubUpdater);
            });
        }
        
        private void OnDialogOpened()
        {
            IsFogVisible = true;
            _dialogCounter++;
        }

        private void OnDialogClosed()
        {
            _dialogCounter--;
            // Using <= 0 also clears the fog if more close events arrive than open events.
            if (_dialogCounter <= 0)
                IsFogVisible = false;
        }

        private void OnProgressChanged(bool done)
        {
            // Moves to the UI thread before setting the bound properties, whichever thread
            // published the event.
            Dispatcher.UIThread.Invoke(() =>
            {
                IsProgressVisible = !done;
                IsDoneVisible = done;
            });
        }

        private async void OnInternetConnectionChanged(bool connected)
        {
            // Tries the translation load only while it has not yet succeeded and a connection is
            // present; the warning text is updated in either case.
            if(!_pageInited && connected)
                await InitTaskAsync();
            
            IsInternetProblemTextVisible = !connected;
        }
    }
}
