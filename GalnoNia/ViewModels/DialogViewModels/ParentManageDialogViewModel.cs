/*
 * Lets a parent choose which numbered group of a teaching class is current, view that group's
 * child licenses, reset a child's license and, if it holds a parent license, change the parent
 * key. Once the view is ready, InitTaskAsync loads the class from LicenseService, fills
 * AvailableGroups and sets SelectedGroup. A subscription made in the constructor then reloads
 * ChildLicenses whenever SelectedGroup changes. OK or Enter saves the chosen group, and the key
 * where allowed, before closing. DisableAllButtons and paired ProgressService waiter calls wrap
 * each service round trip.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.VisualTree;
using Hypocrite.Core.Container;
using Hypocrite.Core.Extensions;
using Hypocrite.Core.Interfaces;
using Hypocrite.Core.Mvvm.Attributes;
using Hypocrite.Localization;
using Hypocrite.Mvvm;
using Prism.Commands;
using Prism.Services.Dialogs;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Extensions;
using GalnoNia.Views.DialogViews;

namespace GalnoNia.ViewModels.DialogViewModels
{
    public class ParentManageDialogViewModel : DialogViewModelBase
    {
        /// <summary>
        /// Holds the subscription that reloads the license list on every SelectedGroup change.
        /// </summary>
        private IDisposable _selectedGroupSubscription;

        public ParentManageDialogViewModel()
        {
            OKCommand = new DelegateCommand(TryNormalCloseDialog);
            CancelCommand = new DelegateCommand(() => CloseDialog(ButtonResult.Cancel));
            ResetChildLicenseCommand = new DelegateCommand<ChildLicense>(OnResetChildLicenseCommand);
            _selectedGroupSubscription = this.WhenPropertyChanged(x => x.SelectedGroup).Subscribe(GroupSelectionChanged);
        }

        public override void OnViewReady()
        {
            base.OnViewReady();
            // In the designer no service is called, so the lists stay empty.
            if (Design.IsDesignMode) return;
            InitAsync();
        }

        /// <summary>
        /// Lets the void OnViewReady start the awaited load; no caller receives the task.
        /// </summary>
        private async void InitAsync() => await InitTaskAsync();

        private async Task InitTaskAsync()
        {
            DisableAllButtons = true;
            ProgressService.AddWaiter();
            var tClass = await LicenseService.GetTeachingClass(Product, AccessType, ParentAccessKey);
            AvailableGroups.Clear();
            // Groups are numbered from zero, so a GroupAmount of 3 gives 0, 1 and 2.
            AvailableGroups.AddRange(Enumerable.Range(0, tClass.GroupAmount));
            IsRealParent = await LicenseService.IsParentLicense(Product, AccessType);
            AccessKey = tClass.ParentKey;
            // If CurrentAvailableGroup is not in the list, FirstOrDefault gives 0. For example, 5
            // with three groups selects group 0.
            var group = AvailableGroups.FirstOrDefault(x => x == tClass.CurrentAvailableGroup);
            // An unchanged group raises nothing, so the list is loaded here then.
            if (SelectedGroup == group)
            {
                await UpdateLicenseList();
            }
            else
            {
                SelectedGroup = group;
            }
            ProgressService.RemoveWaiter();
        }

        /// <summary>
        /// The new value is ignored, because UpdateLicenseList reads SelectedGroup itself.
        /// </summary>
        private async void GroupSelectionChanged(int a) => await UpdateLicenseList();

        private async Task UpdateLicenseList()
        {
            DisableAllButtons = true;
            ProgressService.AddWaiter();
            ChildLicenses.Clear();
            // All of the parent's child licenses are fetched, and only those whose Group matches
            // the selection are shown.
            var res = await LicenseService.GetChildLicenses(Product, AccessType, ParentAccessKey);
            ChildLicenses.AddRange(res.Where(x => x.Group == SelectedGroup));
            DisableAllButtons = false;
            ProgressService.RemoveWaiter();
        }

        protected override void OnKeyDown(KeyEventArgs keyArgs)
        {
            switch (keyArgs.Key)
            {
                case Key.Enter:
                    TryNormalCloseDialog();
                    break;
                case Key.Escape:
                    CloseDialog(ButtonResult.Cancel);
                    break;
            }
        }

        private async void TryNormalCloseDialog()
        {
            // Without a Product nothing is saved and the dialog stays open.
            if (Product == null) return;
            DisableAllButtons = true;
            ProgressService.AddWaiter();
            // The group is always saved. AccessKey is written only when IsParentLicense returned
            // true during loading.
            await LicenseService.ChangeCurrentGroup(Product, AccessType, SelectedGroup, ParentAccessKey);
            if (IsRealParent)
                await LicenseService.ChangeAccessKey(Product, AccessType, AccessKey);
            DisableAllButtons = false;
            ProgressService.RemoveWaiter();
            CloseDialog(ButtonResult.OK);
        }

        private void OnResetChildLicenseCommand(ChildLicense license)
        {
            // The dialog's own window becomes the owner of the confirmation.
            var window = GetView<ParentManageDialogView>().GetVisualRoot() as Window;
            DialogService.ShowConfirmDialog(LocalizationManager.GetValue(
                "ConfirmDialog.ConfirmLicenseReset"), false, result =>
            {
                // A null result counts the same as a refusal.
                if (result?.Result != ButtonResult.Yes) return;
                ResetLicense(license);
            }, window);

            async void ResetLicense(ChildLicense license)
            {
                DisableAllButtons = true;
                ProgressService.AddWaiter();
                await LicenseService.TryResetChildKey(Product, AccessType, license);
                DisableAllButtons = false;
                ProgressService.RemoveWaiter();
                // The list is reloaded after the reset, and this reload adds its own waiter and
                // button toggling.
                await UpdateLicenseList();
            }
        }
        
        [Injection] private IAppLicenseService LicenseService { get; set; }
        [Injection] private IWindowProgressService ProgressService { get; set; }
        /// <summary>
        /// Product and AccessType go into every LicenseService call here, and ParentAccessKey into
        /// loading, listing and group changes, so all three must be set before the view is ready.
        /// </summary>
        public Product Product { get; set; }
        public AccessType AccessType { get; set; }
        public string ParentAccessKey { get; set; }

        [Notify] public bool DisableAllButtons { get; set; }
        [Notify] public int SelectedGroup { get; set; }
        [Notify] public bool IsRealParent { get; set; }
        [Notify] public string AccessKey { get; set; }

        public ObservableCollection<ChildLicense> ChildLicenses { get; set; } = new();
        public ObservableCollection<int> AvailableGroups { get; set; } = new();
        
        [Notify] public ICommand OKCommand { get; set; }
        [Notify] public ICommand CancelCommand { get; set; }
        [Notify] public ICommand ResetChildLicenseCommand { get; set; }
    }
}
