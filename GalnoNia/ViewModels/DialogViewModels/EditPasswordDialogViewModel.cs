/*
 * Drives a dialog that changes the account password. The OK handler first requires both fields to
 * be non-blank, then checks the new password's strength locally. It then sends both passwords,
 * each passed through CommonHelper.CreateMD5, to the user service. A weak or refused result sets a
 * visibility flag and keeps the dialog open; only an OK reply that is not marked weak closes it
 * with ButtonResult.OK. Enter and Escape do the same as the two commands.
 */
using System.Windows.Input;
using Avalonia.Input;
using Hypocrite.Core.Container;
using Hypocrite.Core.Extensions;
using Hypocrite.Core.Interfaces;
using Hypocrite.Core.Mvvm.Attributes;
using Hypocrite.Mvvm;
using Prism.Commands;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.Utils;
using System.Net;
using GalnoNia.Backend.Database.Models;

namespace GalnoNia.ViewModels.DialogViewModels;

public class EditPasswordDialogViewModel : DialogViewModelBase
{
    [Injection] private IUserService UserService { get; set; } = null!;
    [Injection] private IWindowProgressService ProgressService { get; set; } = null!;

    [Notify] public string OldPassword { get; set; }
    [Notify] public string NewPassword { get; set; }
    [Notify] public bool IsEmptyPasswordVisible { get; set; }
    [Notify] public bool IsEmptyPasswordAgainVisible { get; set; }
    [Notify] public bool IsPasswordWeakVisible { get; set; }
    [Notify] public bool IsServerErrorVisible { get; set; }
    [Notify] public bool DisableAllButtons { get; set; }
    
    [Notify] public ICommand OKCommand { get; set; }
    [Notify] public ICommand CancelCommand { get; set; }

    public EditPasswordDialogViewModel()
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
        // Both flags are set before the early return, so the view can mark both empty fields at
        // once. No waiter has been added yet on this path.
        IsEmptyPasswordVisible = string.IsNullOrWhiteSpace(OldPassword);
        IsEmptyPasswordAgainVisible = string.IsNullOrWhiteSpace(NewPassword);
        
        if (IsEmptyPasswordVisible || IsEmptyPasswordAgainVisible)
            return;
        
        ProgressService.AddWaiter();
        DisableAllButtons = true;

        // The local strength check runs after AddWaiter, so this branch must release the waiter
        // and the button lock before it returns.
        IsPasswordWeakVisible = !CommonHelper.ValidatePassword(NewPassword);
        if (IsPasswordWeakVisible)
        {
            ProgressService.RemoveWaiter();
            DisableAllButtons = false;
            return;
        }

        AuthResult authResult = await UserService.TryChangePasswordTaskAsync(CommonHelper.CreateMD5(OldPassword), CommonHelper.CreateMD5(NewPassword));
        
        // The server can also judge the password weak, signalled by the reply text
        // "CringePassword". That case reuses the weak-password flag instead of the server-error
        // flag.
        IsPasswordWeakVisible = authResult.ServerReply == "CringePassword";
        
        // Any other refusal (a wrong old password among them) keeps the dialog open as well.
        IsServerErrorVisible = authResult.StatusCode != HttpStatusCode.OK && !IsPasswordWeakVisible;

        if (IsPasswordWeakVisible || IsServerErrorVisible)
        {
            ProgressService.RemoveWaiter();
            DisableAllButtons = false;
            return;
        }
        
        ProgressService.RemoveWaiter();
        DisableAllButtons = false;
            
        CloseDialog(Prism.Services.Dialogs.ButtonResult.OK);
    }
}
