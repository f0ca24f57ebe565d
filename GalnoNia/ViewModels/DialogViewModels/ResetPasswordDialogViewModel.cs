using System.Net;
using System.Windows.Input;
using Avalonia.Input;
using Hypocrite.Core.Container;
using Hypocrite.Core.Interfaces;
using Hypocrite.Core.Mvvm.Attributes;
using Hypocrite.Mvvm;
using Prism.Commands;
using Prism.Services.Dialogs;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.Utils;

namespace GalnoNia.ViewModels.DialogViewModels;

/// <summary>
/// First OK checks the e-mail and the new password and has the server send a code; the second OK
/// sends the code with the new password.
/// </summary>
public class ResetPasswordDialogViewModel : DialogViewModelBase
{
    [Injection] private IUserService UserService { get; set; } = null!;
    [Injection] private IWindowProgressService ProgressService { get; set; } = null!;

    [Notify] public string Login { get; set; }
    [Notify] public string NewPassword { get; set; }
    [Notify] public string VerificationCode { get; set; }
    [Notify] public bool IsEmptyLoginVisible { get; set; }
    [Notify] public bool IsIncorrectLoginVisible { get; set; }
    [Notify] public bool IsUserNotExistsVisible { get; set; }
    [Notify] public bool IsEmptyPasswordVisible { get; set; }
    [Notify] public bool IsPasswordWeakVisible { get; set; }
    [Notify] public bool IsCodeErrorVisible { get; set; }
    [Notify] public bool IsIncorrectCodeErrorVisible { get; set; }
    [Notify] public bool IsServerErrorVisible { get; set; }
    [Notify] public bool IsVerificationTextBoxVisible { get; set; }
    [Notify] public bool DisableAllButtons { get; set; }

    [Notify] public ICommand OKCommand { get; set; }
    [Notify] public ICommand CancelCommand { get; set; }

    public ResetPasswordDialogViewModel()
    {
        OKCommand = new DelegateCommand(TryNormalCloseDialog);
        CancelCommand = new DelegateCommand(() => CloseDialog(ButtonResult.Cancel));
    }

    protected override void OnKeyDown(KeyEventArgs keyArgs)
    {
        if (keyArgs.Key == Key.Enter)
            TryNormalCloseDialog();
        else if (keyArgs.Key == Key.Escape)
            CloseDialog(ButtonResult.Cancel);
    }

    private async void TryNormalCloseDialog()
    {
        // Enter reaches this method even while the buttons are disabled, so this check stops a
        // second request while one is running.
        if (DisableAllButtons)
            return;

        IsEmptyLoginVisible = string.IsNullOrWhiteSpace(Login);
        IsEmptyPasswordVisible = string.IsNullOrWhiteSpace(NewPassword);
        if (IsEmptyLoginVisible || IsEmptyPasswordVisible)
            return;

        // The e-mail format is checked only once both fields are non-blank.
        IsIncorrectLoginVisible = !CommonHelper.ValidateEmail(Login);
        if (IsIncorrectLoginVisible)
            return;

        // The password is checked on every OK, so a password edited after the code was sent is
        // checked again.
        IsPasswordWeakVisible = !CommonHelper.ValidatePassword(NewPassword);
        if (IsPasswordWeakVisible)
            return;

        ProgressService.AddWaiter();
        DisableAllButtons = true;

        if (!IsVerificationTextBoxVisible)
        {
            // The e-mail must belong to an account; the server then sends the code.
            var verifyResult = await UserService.TryVerifyEmailTaskAsync(Login, true);
            // 500 and 502 show the server error. 400, 401 and 404 show the missing-user message.
            // Any other status shows neither and keeps the code box hidden.
            IsServerErrorVisible = verifyResult.StatusCode is HttpStatusCode.InternalServerError or HttpStatusCode.BadGateway;
            IsUserNotExistsVisible = verifyResult.StatusCode is HttpStatusCode.BadRequest or HttpStatusCode.Unauthorized or HttpStatusCode.NotFound;
            // Only a 200 reveals the code box, so the next OK takes the code step.
            IsVerificationTextBoxVisible = verifyResult.StatusCode == HttpStatusCode.OK;
            RemoveWaiters();
            return;
        }

        // The code must be six characters that parse as an int. "012345" passes, and so do
        // "-12345" and " 12345", since the default parse allows a sign and surrounding spaces.
        IsCodeErrorVisible = string.IsNullOrWhiteSpace(VerificationCode) || VerificationCode.Length != 6 ||
                             !int.TryParse(VerificationCode, out _);
        if (IsCodeErrorVisible)
        {
            RemoveWaiters();
            return;
        }

        // The login and the code go as typed; only the password is hashed.
        var resetResult = await UserService.TryResetPasswordTaskAsync(Login, CommonHelper.CreateMD5(NewPassword), VerificationCode);
        IsServerErrorVisible = resetResult.StatusCode is HttpStatusCode.InternalServerError or HttpStatusCode.BadGateway;
        IsPasswordWeakVisible = resetResult.ServerReply == "CringePassword";
        IsUserNotExistsVisible = resetResult.ServerReply == "LoginNotFound";
        // A 400 that is neither a weak password nor an unknown login is shown as a wrong code.
        IsIncorrectCodeErrorVisible = resetResult.StatusCode == HttpStatusCode.BadRequest && !IsPasswordWeakVisible && !IsUserNotExistsVisible;
        RemoveWaiters();

        // Any other status keeps the dialog open with the flags above.
        if (resetResult.StatusCode == HttpStatusCode.OK)
            CloseDialog(ButtonResult.OK);
    }

    private void RemoveWaiters()
    {
        ProgressService.RemoveWaiter();
        DisableAllButtons = false;
    }
}
