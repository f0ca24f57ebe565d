/*
 * Drives a dialog that changes the account's login email through two presses of the same OK
 * handler. The first press checks that the email is non-blank and well formed, asks the user
 * service to verify it, and then reveals the code box. The second press repeats those steps,
 * checks a six-character numeric code and submits the change. Each failed step sets one visibility
 * flag for the view and returns. Enter and Escape do the same as OK and Cancel.
 */
using System.Windows.Input;
using Avalonia.Input;
using Hypocrite.Core.Container;
using Hypocrite.Core.Extensions;
using Hypocrite.Core.Interfaces;
using Hypocrite.Core.Mvvm.Attributes;
using Hypocrite.Localization;
using Hypocrite.Mvvm;
using Prism.Commands;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.Utils;
using System.Net;
using GalnoNia.Native.Utils;

namespace GalnoNia.ViewModels.DialogViewModels;

public class EditEmailDialogViewModel : DialogViewModelBase
{
    [Injection] private IUserService UserService { get; set; } = null!;
    [Injection] private IWindowProgressService ProgressService { get; set; } = null!;

    [Notify] public string Login { get; set; }
    [Notify] public string VerificationCode { get; set; }
    [Notify] public bool IsEmptyLoginVisible { get; set; }
    [Notify] public bool IsLoginExistsVisible { get; set; }
    [Notify] public bool IsServerErrorVisible { get; set; }
    [Notify] public bool IsCodeErrorVisible { get; set; }
    [Notify] public bool IsIncorrectCodeErrorVisible { get; set; }
    [Notify] public bool IsVerificationTextBoxVisible { get; set; }
    [Notify] public bool DisableAllButtons { get; set; }
    [Notify] public bool IsAgreeChecked { get; set; }
    
    [Notify] public ICommand OKCommand { get; set; }
    [Notify] public ICommand CancelCommand { get; set; }
    [Notify] public ICommand ViewPrivacyPolicyCommand { get; set; }
    [Notify] public ICommand ViewTermsOfUseCommand { get; set; }

    public EditEmailDialogViewModel()
    {
        OKCommand = new DelegateCommand(TryNormalCloseDialog);
        CancelCommand = new DelegateCommand(() => CloseDialog(Prism.Services.Dialogs.ButtonResult.Cancel));
        ViewPrivacyPolicyCommand = new DelegateCommand(() =>
        {
            // Both policy commands pick the document by the current UI language's two-letter code,
            // lower-cased.
            string lang = LocalizationManager.CurrentLanguage.TwoLetterISOLanguageName.ToLower();
            PlatformUtils.OpenLink("https://docs.example/policies/SoftHub_PrivacyPolicy_" + lang + ".md");
        });
        ViewTermsOfUseCommand = new DelegateCommand(() =>
        {
            string lang = LocalizationManager.CurrentLanguage.TwoLetterISOLanguageName.ToLower();
            PlatformUtils.OpenLink("https://docs.example/policies/SoftHub_TermsOfUse_" + lang + ".md");
        });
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
        // Each flag is recomputed on every press, so a check that now passes also clears its old
        // error. A blank email returns before any waiter is added, so nothing needs releasing on
        // this path.
        IsEmptyLoginVisible = string.IsNullOrWhiteSpace(Login);

        if (IsEmptyLoginVisible)
            return;

        ProgressService.AddWaiter();
        DisableAllButtons = true;
        
        // IsLoginExistsVisible is set for a malformed email here, and again below for a BadRequest
        // or Unauthorized reply from the verify call.
        IsLoginExistsVisible = !CommonHelper.ValidateEmail(Login);

        if (IsLoginExistsVisible)
        {
            RemoveWaiters();
            return;
        }
        
        // This request runs on every press, including the later press that submits the code.
        AuthResult authResult = await UserService.TryVerifyEmailTaskAsync(Login, false);

        IsServerErrorVisible = authResult.StatusCode == HttpStatusCode.InternalServerError;

        if (IsServerErrorVisible)
        {
            RemoveWaiters();
            return;
        }
        
        IsLoginExistsVisible = authResult.StatusCode == HttpStatusCode.BadRequest || authResult.StatusCode == HttpStatusCode.Unauthorized;

        if (IsLoginExistsVisible)
        {
            RemoveWaiters();
            return;
        }

        // The first successful verification only reveals the code box and returns. The user must
        // press OK again, with a code entered, to go further.
        if (!IsVerificationTextBoxVisible)
        {
            IsVerificationTextBoxVisible = true;
            RemoveWaiters();
            return;
        }
        
        // The code must be exactly six characters that parse as an int: "123456" passes, while
        // "12a456" or "12345" sets the error.
        IsCodeErrorVisible = string.IsNullOrWhiteSpace(VerificationCode) || VerificationCode.Length != 6 || !int.TryParse(VerificationCode, out _);

        if (IsCodeErrorVisible)
        {
            RemoveWaiters();
            return;
        }

        AuthResult incAuthResult = await UserService.TryChangeLoginTaskAsync(Login, VerificationCode);
        
        IsServerErrorVisible = incAuthResult.StatusCode == HttpStatusCode.InternalServerError;

        if (IsServerErrorVisible)
        {
            RemoveWaiters();
            return;
        }
        
        // Only BadRequest counts as a wrong code. Any other status except 500 falls through and
        // closes the dialog with OK.
        IsIncorrectCodeErrorVisible = incAuthResult.StatusCode == HttpStatusCode.BadRequest;

        if (IsIncorrectCodeErrorVisible)
        {
            RemoveWaiters();
            return;
        }
        
        RemoveWaiters();
        
        CloseDialog(Prism.Services.Dialogs.ButtonResult.OK);
    }

    /// <summary>
    /// Releases the waiter and the button lock. Each exit after AddWaiter calls this exactly once.
    /// </summary>
    private void RemoveWaiters()
    {
        ProgressService.RemoveWaiter();
        DisableAllButtons = false;
    }
}
