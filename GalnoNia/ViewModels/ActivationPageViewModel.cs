/*
 * Drives the activation page: it keeps a per-tab copy of the model's product list and routes each
 * product command to a dialog or to settings. The model loads products through InitTaskAsync, both
 * when the view is ready and again when the internet connection comes back. Any change to the
 * model's Products property, or to SelectedTabIndex, rebuilds ShownProducts. Commands that change
 * license or access-type state call Update, which reloads the model with buttons disabled and a
 * progress waiter held, then resets the tab to 0. Model and connection subscriptions are made on
 * attach and dropped on navigate-away, while the tab-index subscription lasts until Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia.Controls;
using Hypocrite.Core.Container;
using Hypocrite.Core.Extensions;
using Hypocrite.Core.Interfaces;
using Hypocrite.Core.Mvvm.Attributes;
using Hypocrite.Localization;
using Hypocrite.Mvvm;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.Services.Events;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.Extensions;
using GalnoNia.Interfaces;
using GalnoNia.Models;
using GalnoNia.Services;
using GalnoNia.ViewModels.DialogViewModels;

namespace GalnoNia.ViewModels
{
    public class ActivationPageViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Created in the constructor to rebuild the shown list whenever the tab changes; it is
        /// released only in Dispose.
        /// </summary>
        private IDisposable _selectedTabIndexSubscription;
        
        [Injection] private ActivationPageModel Model { get; set; }

        [Injection] private IWindowProgressService ProgressService { get; set; }

        [Injection] private IAccessTypeService AccessTypeService { get; set; }

        [Injection] private ISecurityService SecurityService { get; set; }

        [Injection] private ISettingsService SettingsService { get; set; }

        [Injection] private IFlyoutService FlyoutService { get; set; }
        
        [Notify] public ICommand ActivateAppCommand { get; set; }
        
        [Notify] public ICommand ManageAppCommand { get; set; }
        
        [Notify] public ICommand ParentAccessAppCommand { get; set; }
        
        [Notify] public ICommand OpenContextMenuCommand { get; set; }
        
        [Notify] public ICommand AddAnotherLicenseCommand { get; set; }
        
        [Notify] public ICommand RemoveLicenseCommand { get; set; }
        
        [Notify] public ICommand ChangeAccessTypeCommand { get; set; }

        [Notify] public int SelectedTabIndex { get; set; }

        [Notify] public bool DisableAllButtons { get; set; }
        
        [Notify] public bool IsAllActivatedVisible { get; set; }

        /// <summary>
        /// Holds the subset of Products for the current tab. UpdateShownItems clears and refills it
        /// rather than replacing it, so bindings keep the same instance.
        /// </summary>
        public ObservableCollection<Product> ShownProducts { get; set; } = new ();
        
        public ObservableCollection<Product> Products
        {
            get
            {
                // The read runs under the model's ProductsLock, so it is serialized with any other
                // code that locks the same object.
                lock (Model?.ProductsLock)
                    return Model?.Products;
            }
        }
        
        public ActivationPageViewModel()
        {
            ActivateAppCommand = new DelegateCommand<Product>(OnActivateAppCommand);
            ManageAppCommand = new DelegateCommand<Product>(OnManageAppCommand);
            ParentAccessAppCommand = new DelegateCommand<Product>(OnParentAccessAppCommand);
            OpenContextMenuCommand = new DelegateCommand<Button>(OnOpenContextMenuCommand);
            AddAnotherLicenseCommand = new DelegateCommand<Product>(OnAddAnotherLicenseCommand);
            RemoveLicenseCommand = new DelegateCommand<Product>(OnRemoveLicenseCommand);
            // A nullable tuple lets the flyout pass a product and the chosen access type as one
            // command argument; the handler ignores a null argument.
            ChangeAccessTypeCommand = new DelegateCommand<(Product, AccessType)?>(OnChangeAccessTypeCommand);
            
            // Fires whenever SelectedTabIndex is set, so the shown list follows the tab without
            // the view calling anything.
            _selectedTabIndexSubscription = this.WhenPropertyChanged(x => x.SelectedTabIndex).Subscribe(OnTabIndexChanged);
        }

        public override void OnViewReady()
        {
            base.OnViewReady();
            
            InitAsync();
        }

        public override void OnViewAttached()
        {
            base.OnViewAttached();

            // In the designer, the event wiring and the initial fill are skipped.
            if (Design.IsDesignMode)
                return;
            
            EventAggregator.GetEvent<InternetConnectionChangedEvent>().Subscribe(OnInternetConnectionChanged);
            // Paired with the removal in OnNavigatedFrom, so re-attaching after navigation does
            // not leave two handlers.
            Model.PropertyChanged += OnModelPropertyChanged;

            // Fills ShownProducts once for the starting state. The handler ignores its argument
            // and reads SelectedTabIndex instead.
            OnTabIndexChanged(0);
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            Model.PropertyChanged -= OnModelPropertyChanged;
            EventAggregator.GetEvent<InternetConnectionChangedEvent>().Unsubscribe(OnInternetConnectionChanged);
        }

        private void OnModelPropertyChanged(object s, PropertyChangedEventArgs a)
        {
            // Re-raises the model's property name on this view model, so bindings to forwarded
            // properties such as Products refresh; the string overload then reacts to it.
            RaisePropertyChanged(a.PropertyName);
            OnModelPropertyChanged(a.PropertyName);
        }

        private async void OnInternetConnectionChanged(bool connected)
        {
            // Only a reconnect triggers a reload; losing the connection leaves the loaded data in
            // place.
            if (connected)
                await InitTaskAsync();
        }
        
        private async void InitAsync()
        {
            await InitTaskAsync();
        }

        private async Task InitTaskAsync()
        {
            await Model.InitTaskAsync();
        }

        private async void Update()
        {
            // Runs after a successful key entry or an access-type change. Buttons stay disabled
            // and a progress waiter is held until the reload finishes; resetting SelectedTabIndex
            // to 0 then rebuilds the shown list through the subscription.
            DisableAllButtons = true;
            ProgressService.AddWaiter();
            await InitTaskAsync();
            SelectedTabIndex = 0;
            DisableAllButtons = false;
            ProgressService.RemoveWaiter();
        }

        private void OnTabIndexChanged(int index)
        {
            UpdateShownItems();
        }

        private void UpdateShownItems()
        {
            ShownProducts.Clear();
            ShownProducts.AddRange(Model.GetShownItems(SelectedTabIndex));
            // The "all activated" notice shows only on tab 1 when that tab is empty. For example,
            // tab 1 with zero products gives true, while tab 0 with zero products gives false.
            IsAllActivatedVisible = ShownProducts.Count == 0 && SelectedTabIndex == 1;
        }

        private void OnModelPropertyChanged(string name)
        {
            if (name == nameof(Model.Products))
                UpdateShownItems();
        }
        
        private void OnActivateAppCommand(Product product)
        {
            // Key entry requires a signed-in user; without one, only a message is shown and
            // nothing changes.
            if (SecurityService.CurrentUser == null)
            {
                DialogService.ShowMessageDialog(LocalizationManager.GetValue("ActivationPage.EnterAccount"),
                    LocalizationManager.GetValue("ActivationPage.EnterAccountDesc"), 
                    DialogButtons.OK, null);
            }
            else
            {
                DialogService.ShowEnterKeyDialog(product, result =>
                {
                    // Only an OK result triggers the reload; a cancel or a null result leaves the
                    // page as it is.
                    if (result is {Result: ButtonResult.OK})
                        Update();
                });    
            }
        }
        
        private async void OnManageAppCommand(Product product)
        {
            // Looks up the access type cached in settings for this product. If no id matches,
            // accessType is null and the dialog receives null.
            var cachedId = SettingsService.GetCachedAccessTypeId(product.Id);
            var accessTypes = await AccessTypeService.ReadAccessTypesTaskAsync();
            var accessType = accessTypes.FirstOrDefault(x => x.Id == cachedId);
            // "-1" fills the key argument, where OnCorrectParentKey passes the key that was
            // entered.
            DialogService.ShowParentManageDialog(product, accessType, "-1");
        }
        
        private async void OnParentAccessAppCommand(Product product)
        {
            var cachedId = SettingsService.GetCachedAccessTypeId(product.Id);
            var accessTypes = await AccessTypeService.ReadAccessTypesTaskAsync();
            var accessType = accessTypes.FirstOrDefault(x => x.Id == cachedId);
            DialogService.ShowEnterAccessKeyDialog(product, accessType, result =>
            {
                // The entered key comes from the dialog result value, and is null when the result
                // carries no value.
                if (result is {Result: ButtonResult.OK})
                    OnCorrectParentKey(product, result.Value?.Key);
            });   
        }

        private async void OnCorrectParentKey(Product product, string key)
        {
            var cachedId = SettingsService.GetCachedAccessTypeId(product.Id);
            var accessTypes = await AccessTypeService.ReadAccessTypesTaskAsync();
            var accessType = accessTypes.FirstOrDefault(x => x.Id == cachedId);
            DialogService.ShowParentManageDialog(product, accessType, key);
        }

        private async void OnOpenContextMenuCommand(Button button)
        {
            // The product is taken from the button's data context; any other context is ignored.
            if (button.DataContext is not Product product)
                return;
            
            // The flyout receives this view model's add, remove and access-type commands, so
            // choices made in it come back to the handlers below.
            var flyoutBase = await FlyoutService.GetActivatedMenuFlyout(product, AddAnotherLicenseCommand, RemoveLicenseCommand, ChangeAccessTypeCommand);
            flyoutBase.ShowAt(button);
        }

        private void OnAddAnotherLicenseCommand(Product product)
        {
            // Adding another license reuses the activation flow, including the signed-in check.
            OnActivateAppCommand(product);
        }

        private void OnRemoveLicenseCommand(Product product)
        {
        }

        private void OnChangeAccessTypeCommand((Product Product, AccessType AccessType)? data)
        {
            if (!data.HasValue)
                return;
            
            var (product, accessType) = data.Value;
            // Stores the choice by product id and saves the settings before reloading, so the
            // cached id read by the manage and parent-access handlers reflects it.
            SettingsService.SetCachedAccessType(product.Id, accessType);
            SettingsService.SaveSettings();
            Update();
        }

        public void Dispose()
        {
            _selectedTabIndexSubscription?.Dispose();
        }
    }
}
