/*
 * Drives a dialog that activates a product with a typed key through the license service's
 * TryActivateApp. The caller must set Product first; while it is null, OK and Enter do nothing.
 * The handler locks the buttons and adds a progress waiter around the single awaited call, then
 * releases both. It then either closes with ButtonResult.OK or shows the error flag and stays open
 * for another try.
 */
using System.Windows.Input;
using Avalonia.Input;
using Hypocrite.Core.Container;
using Hypocrite.Core.Extensions;
using Hypocrite.Core.Interfaces;
using Hypocrite.Core.Mvvm.Attributes;
using Hypocrite.Mvvm;
using Prism.Commands;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.Utils;

namespace GalnoNia.ViewModels.DialogViewModels;

public class EnterKeyDialogViewModel : DialogViewModelBase
{
    [Injection] private IAppLicenseService LicenseService { get; set; } = null!;
    [Injection] private IWindowProgressService ProgressService { get; set; } = null!;

    public Product Product { get; set; } = null!;
    [Notify] public string KeyText { get; set; } = null!;
    [Notify] public bool IsErrorVisible { get; set; }
    [Notify] public bool DisableAllButtons { get; set; }
    
    [Notify] public ICommand OKCommand { get; set; } = null!;
    [Notify] public ICommand CancelCommand { get; set; } = null!;

    public EnterKeyDialogViewModel()
    {
        OKCommand = new DelegateCommand(TryNormalCloseDialog);
        CancelCommand = new DelegateCommand(() => CloseDialog(Prism.Services.Dialogs.ButtonResult.Cancel));
    }

    protected override void OnKeyDown(KeyEventArgs keyArgs)
    {
        if (keyArgs.Key == Key.Enter)
        {
            TryNormalCloseDialog();
            return;
        }
       
        if (keyArgs.Key == Key.Escape)
        {
            CloseDialog(Prism.Services.Dialogs.ButtonResult.Cancel);
        }
    }

    private async void TryNormalCloseDialog()
    {
        if (Product == null)
            return;
        
        DisableAllButtons = true;
        
        ProgressService.AddWaiter();
        
        // KeyText is sent as typed, with no trimming or blank check in this method.
        bool result = await LicenseService.TryActivateApp(Product, KeyText);
        
        DisableAllButtons = false;
        ProgressService.RemoveWaiter();

        if (result == false)
        {
            IsErrorVisible = true;
            return;
        }
        
        CloseDialog(Prism.Services.Dialogs.ButtonResult.OK);
    }
}
