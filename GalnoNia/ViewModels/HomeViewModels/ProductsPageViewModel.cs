/*
 * Products page view model: shows the model's product list and turns each per-product command from
 * the view into model, settings or directory calls. The list loads when the view is ready, outside
 * the designer. It reloads on each reconnect event, after each applied-license event, and after
 * every install, update, removal or file selection. While an install or update runs, the product's
 * DisableButtons and IsDownloading flags are set and cleared afterwards. Removal and download
 * cancel ask for confirmation first. Dispose undoes the subscriptions made on attach.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using Hypocrite.Core.Container;
using Hypocrite.Core.Extensions;
using Hypocrite.Core.Interfaces.Presentation;
using Hypocrite.Core.Mvvm.Attributes;
using Hypocrite.Localization;
using Hypocrite.Mvvm;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Services.Dialogs;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Services.Events;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.Extensions;
using GalnoNia.Models.HomeModels;
using GalnoNia.Native.Services;
using GalnoNia.Native.Utils;
using GalnoNia.Services;

namespace GalnoNia.ViewModels.HomeViewModels;

public class ProductsPageViewModel : ViewModelBase, IDisposable
{
    [Injection] private ProductsPageModel Model { get; set; }
    [Injection] private ISettingsService SettingsService { get; set; }
    [Injection] private DirectoryService DirectoryService { get; set; }
    [Injection] private IFlyoutService FlyoutService { get; set; }

    private ICommand _installAppCommand;
    private ICommand _startAppCommand;
    private ICommand _stopAppCommand;
    private ICommand _updateAppCommand;
    private ICommand _openContextMenuCommand;
    private ICommand _removeAppCommand;
    private ICommand _openInstallFolderCommand;
    private ICommand _selectInstalledAppCommand;
    private ICommand _cancelDownloadCommand;
    
    /// <summary>
    /// The model's collection is read under ProductsLock, and the view gets that same
    /// ObservableCollection instance.
    /// </summary>
    public ObservableCollection<Product> Products
    {
        get
        {
            lock (Model?.ProductsLock)
            {
                return Model?.Products;
            }
        }
    }
    
    #region ICommands
    [Notify] public ICommand InstallAppCommand
    {
        get => _installAppCommand;
        set => this.RaiseAndSetIfChanged(ref _installAppCommand, value);
    }
    [Notify] public ICommand StartAppCommand
    {
        get => _startAppCommand;
        set => this.RaiseAndSetIfChanged(ref _startAppCommand, value);
    }
    [Notify] public ICommand StopAppCommand
    {
        get => _stopAppCommand;
        set => this.RaiseAndSetIfChanged(ref _stopAppCommand, value);
    }
    [Notify] public ICommand UpdateAppCommand
    {
        get => _updateAppCommand;
        set => this.RaiseAndSetIfChanged(ref _updateAppCommand, value);
    }
    [Notify] public ICommand OpenContextMenuCommand
    {
        get => _openContextMenuCommand;
        set => this.RaiseAndSetIfChanged(ref _openContextMenuCommand, value);
    }

    [Notify] public ICommand RemoveAppCommand
    {
        get => _removeAppCommand;
        set => this.RaiseAndSetIfChanged(ref _removeAppCommand, value);
    }
    [Notify] public ICommand OpenInstallFolderCommand
    {
        get => _openInstallFolderCommand;
        set => this.RaiseAndSetIfChanged(ref _openInstallFolderCommand, value);
    }
    [Notify] public ICommand SelectInstalledAppCommand
    {
        get => _selectInstalledAppCommand;
        set => this.RaiseAndSetIfChanged(ref _selectInstalledAppCommand, value);
    }
    [Notify] public ICommand CancelDownloadCommand
    {
        get => _cancelDownloadCommand;
        set => this.RaiseAndSetIfChanged(ref _cancelDownloadCommand, value);
    }
    #endregion
    
    /// <summary>
    /// Each command is created once here. All but OpenContextMenuCommand take the Product bound to
    /// the clicked item; the context-menu command takes the Button itself so the flyout can be
    /// shown at it.
    /// </summary>
    public ProductsPageViewModel()
    {
        InstallAppCommand = new DelegateCommand<Product>(OnInstallAppCommand);
        StartAppCommand = new DelegateCommand<Product>(OnStartAppCommand);
        StopAppCommand = new DelegateCommand<Product>(OnStopAppCommand);
        UpdateAppCommand = new DelegateCommand<Product>(OnUpdateAppCommand);
        
        OpenContextMenuCommand = new DelegateCommand<Button>(OnOpenContextMenuCommand);
        RemoveAppCommand = new DelegateCommand<Product>(OnRemoveAppCommand);
        OpenInstallFolderCommand = new DelegateCommand<Product>(OnOpenInstallFolderCommand);
        SelectInstalledAppCommand = new DelegateCommand<Product>(OnSelectInstalledAppCommand);
        
        CancelDownloadCommand = new DelegateCommand<Product>(OnCancelDownloadCommand);
    }

    public override void OnViewReady()
    {
        base.OnViewReady();
        if (Design.IsDesignMode) return;
        
        InitAsync();
    }

    /// <summary>
    /// Each handler added here is removed in Dispose. Because PropertyChanged uses +=, every
    /// further call adds the handler again.
    /// </summary>
    public override void OnViewAttached()
    {
        base.OnViewAttached();
        Model.PropertyChanged += OnModelPropertyChanged;
        EventAggregator.GetEvent<InternetConnectionChangedEvent>().Subscribe(OnInternetConnectionChanged);
        EventAggregator.GetEvent<SomeLicenseAppliedEvent>().Subscribe(OnSomeLicenseApplied);
    }
    
    private void OnModelPropertyChanged(object s, PropertyChangedEventArgs a)
    {
        RaisePropertyChanged(a.PropertyName);
    }
    
    /// <summary>
    /// Unlike the docs page, this reloads on every reconnect, not only until the first successful
    /// load.
    /// </summary>
    private async void OnInternetConnectionChanged(bool connected)
    {
        if (connected)
        {
            await InitTaskAsync();
        }
    }
    
    /// <summary>
    /// Any applied license triggers a full reload of the product list.
    /// </summary>
    private async void OnSomeLicenseApplied() => await InitTaskAsync();

    private async void InitAsync() => await InitTaskAsync();

    private async Task InitTaskAsync() => await Model.InitTaskAsync();

    /// <summary>
    /// The user picks one target folder, and the picker result goes to the model for installation.
    /// The flags are set only after the picker closes, so the buttons stay enabled while it is
    /// open.
    /// </summary>
    private async void OnInstallAppCommand(Product product)
    {
        var mainWindow = Container.Resolve<IBaseWindow>() as Window;
        var files = await mainWindow.StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
        {
            AllowMultiple = false
        });
        
        product.DisableButtons = true;
        product.IsDownloading = true;
        
        try
        {
            await Model.HandleAppInstall(files, product);
        }
        catch (UnauthorizedAccessException)
        {
            // An access error becomes a localized message dialog, and the flow continues; the
            // description falls back to an empty string when the lookup returns null.
            DialogService.ShowMessageDialog(LocalizationManager.GetValue("ProductsPage.UnauthorizedAccessExceptionTitle"), 
                LocalizationManager.GetValue("ProductsPage.UnauthorizedAccessExceptionDescription") ?? "");
        }
        
        // The reload and flag reset run after a successful install and after an access error, so
        // the row returns to its idle state in both cases.
        await InitTaskAsync();
        
        product.DisableButtons = false;
        product.IsDownloading = false;
    }
    
    private void OnStartAppCommand(Product product)
    {
        Model.HandleAppStart(product);
    }
    
    private void OnStopAppCommand(Product product)
    {
        Model.HandleAppStop(product);
    }
    
    /// <summary>
    /// An update reuses the install path with no folders and isUpdate set to true. IsUpdating is
    /// raised alongside the download flags, and all three are cleared after the list reloads.
    /// </summary>
    private async void OnUpdateAppCommand(Product product)
    {
        product.DisableButtons = true;
        product.IsDownloading = true;
        product.IsUpdating = true;
        
        await Model.HandleAppInstall(folders: null, product: product, isUpdate: true);
        await InitTaskAsync();
        
        product.DisableButtons = false;
        product.IsDownloading = false;
        product.IsUpdating = false;
    }
    
    /// <summary>
    /// The Product comes from the button's DataContext; any other DataContext does nothing.
    /// Installed products get a flyout wired to the remove and open-folder commands; others get one
    /// wired to SelectInstalledAppCommand.
    /// </summary>
    private void OnOpenContextMenuCommand(Button button)
    {
        if (button.DataContext is not Product product)
            return;
        
        if (Model.IsProductInstalled(product))
        {
            FlyoutService.GetInstalledMenuFlyout(product, RemoveAppCommand, OpenInstallFolderCommand).ShowAt(button);
        }
        else
        {
            FlyoutService.GetNotInstalledMenuFlyout(product, SelectInstalledAppCommand).ShowAt(button);
        }
    }

    private void OnRemoveAppCommand(Product product)
    {
        // Only a Yes result acts; a null result or any other button leaves the files and settings
        // untouched.
        DialogService.ShowConfirmDialog(LocalizationManager.GetValue("ConfirmDialog.ConfirmProductRemove"), true, async result =>
        {
            if (result is { Result: ButtonResult.Yes })
            {
                product.DisableButtons = true;
                
                // Deletes under the saved folder, removes the product from settings and saves them
                // before reloading, so the reload sees the product as gone. When settings hold no
                // entry for the product, the ?. passes null as the path.
                DirectoryService.DeleteEverythingUnderDirectory(SettingsService.GetJsonProduct(product)?.PathToFolder);
                SettingsService.RemoveProduct(product);
                SettingsService.SaveSettings();
                await InitTaskAsync();
                
                product.DisableButtons = false;
            }
        });
    }
    
    /// <summary>
    /// Nothing happens when settings hold no entry for the product.
    /// </summary>
    private async void OnOpenInstallFolderCommand(Product product)
    {
        var jsonProduct = SettingsService.GetJsonProduct(product);
        
        if (jsonProduct is null)
            return;
            
        // Slashes are trimmed at the join so that exactly one '/' separates folder and exec path,
        // and then the platform extension is appended. Example: folder "/apps/x/" and exec path
        // "/run" give "/apps/x/run" followed by the string from GetExtensionStabled(true).
        await PlatformUtils.OpenFolderAndSelectFile(jsonProduct.PathToFolder.TrimEnd('/') 
                                                    + "/" + jsonProduct.ExecPath.TrimStart('/') 
                                                    + PlatformUtils.GetExtensionStabled(true));
    }
    
    /// <summary>
    /// Opens a single-file picker filtered to names ending in the platform extension, with the
    /// filter labelled by the exec path's file name without extension. The result goes to
    /// Model.HandleFileSelect, and the list then reloads.
    /// </summary>
    private async void OnSelectInstalledAppCommand(Product product)
    {
        var mainWindow = Container.Resolve<IBaseWindow>() as Window;
        var files = await mainWindow.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            AllowMultiple = false,
            FileTypeFilter = new FilePickerFileType[]
            {
                new FilePickerFileType(Path.GetFileNameWithoutExtension(product.ExecPath))
                {
                    Patterns = new[] { "*" + PlatformUtils.GetExtensionStabled(true) }
                }
            }
        });
        
        try
        {
            Model.HandleFileSelect(files, product);
            await InitTaskAsync();
        }
        catch (ArgumentException)
        {
            DialogService.ShowMessageDialog(LocalizationManager.GetValue("ProductsPage.InvalidAppFile"), 
                LocalizationManager.GetValue("ProductsPage.InvalidAppFileDesc") 
                + string.Concat(product.ExecPath.Skip(1)) 
                + PlatformUtils.GetExtensionStabled(true));
        }
    }

    /// <summary>
    /// Only a Yes reaches HandleCancellation; a null result compares unequal to Yes and is ignored.
    /// </summary>
    private void OnCancelDownloadCommand(Product product)
    {
        DialogService.ShowConfirmDialog(LocalizationManager.GetValue("ConfirmDialog.ConfirmTheInstallCancel"), true, result =>
        {
            if (result?.Result == ButtonResult.Yes)
                Model.HandleCancellation(product);
        });
    }

    /// <summary>
    /// Removes the three handlers that OnViewAttached added.
    /// </summary>
    public void Dispose()
    {
        EventAggregator.GetEvent<InternetConnectionChangedEvent>().Unsubscribe(OnInternetConnectionChanged);
        EventAggregator.GetEvent<SomeLicenseAppliedEvent>().Unsubscribe(OnSomeLicenseApplied);
        Model.PropertyChanged -= OnModelPropertyChanged;
    }
}
