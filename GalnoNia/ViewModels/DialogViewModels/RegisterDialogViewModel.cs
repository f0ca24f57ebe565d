/*
 * Collects a nickname, a login email and a password for a new account, and registers it over two
 * OK presses. The first press that passes the local checks calls TryVerifyEmailTaskAsync for the
 * login and reveals the code box. A later press checks the code's format, registers the user, logs
 * in and, if that succeeds, closes with OK. Each check sets an Is...Visible flag for the view and
 * stops at the first failure. Enter and Escape act the same as OK and Cancel.
 */
using System.Net;
using System.Windows.Input;
using Avalonia.Input;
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
using GalnoNia.Backend.Utils;
using GalnoNia.Native.Utils;
using GalnoNia.Views.DialogViews;

namespace GalnoNia.ViewModels.DialogViewModels
{
    public class RegisterDialogViewModel : DialogViewModelBase
    {
        public RegisterDialogViewModel()
        {
            OKCommand = new DelegateCommand(TryNormalCloseDialog);
            CancelCommand = new DelegateCommand(() => CloseDialog(ButtonResult.Cancel));
            ViewPrivacyPolicyCommand = new DelegateCommand(() =>
            {
                // Appends the current UI language's two-letter code, for example en, to the
                // document name, so the opened document depends on the language.
                var lang = LocalizationManager.CurrentLanguage.TwoLetterISOLanguageName.ToLower();
                PlatformUtils.OpenLink($"https://policies.example/PrivacyPolicy_{lang}.md");
            });
            ViewTermsOfUseCommand = new DelegateCommand(() =>
            {
                var lang = LocalizationManager.CurrentLanguage.TwoLetterISOLanguageName.ToLower();
                PlatformUtils.OpenLink($"https://policies.example/TermsOfUse_{lang}.md");
            });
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
            // Every empty-field flag is set before any return, so all blank fields are marked at
            // once. For example, a blank login and a blank password show both messages.
            IsEmptyUserNameVisible = string.IsNullOrWhiteSpace(UserName);
            IsEmptyLoginVisible = string.IsNullOrWhiteSpace(Login);
            IsEmptyPasswordVisible = string.IsNullOrWhiteSpace(Password);
            IsEmptyPasswordAgainVisible = string.IsNullOrWhiteSpace(PasswordAgain);
            if (IsEmptyUserNameVisible || IsEmptyLoginVisible || 
                IsEmptyPasswordVisible || IsEmptyPasswordAgainVisible)
                return;
            // From here the checks run in order and return at the first failure, and flags for
            // later checks keep their previous value.
            IsPasswordNotTheSameVisible = Password != PasswordAgain;
            if (IsPasswordNotTheSameVisible) return;
            // Here IsUserNameExistsVisible shows a failed ValidateLoginAndUsername check. The
            // server reply sets it again later.
            IsUserNameExistsVisible = !CommonHelper.ValidateLoginAndUsername(UserName);
            if (IsUserNameExistsVisible) return;
            IsLoginExistsVisible = !CommonHelper.ValidateEmail(Login);
            if (IsLoginExistsVisible) return;
            IsPasswordWeakVisible = !CommonHelper.ValidatePassword(Password);
            if (IsPasswordWeakVisible) return;
            
            // From here on every return goes through RemoveWaiters, which pairs with this
            // AddWaiter and re-enables the buttons.
            ProgressService.AddWaiter();
            DisableAllButtons = true;
            // This call runs on every press that passes the local checks, both the press that
            // reveals the code box and each press that submits a code.
            var res = await UserService.TryVerifyEmailTaskAsync(Login, false);
            IsServerErrorVisible = res.StatusCode == HttpStatusCode.InternalServerError;
            if (IsServerErrorVisible) { RemoveWaiters(); return; }
            // BadRequest or Unauthorized is treated as a login that cannot be used.
            IsLoginExistsVisible = res.StatusCode == HttpStatusCode.BadRequest ||
                                   res.StatusCode == HttpStatusCode.Unauthorized;
            if (IsLoginExistsVisible) { RemoveWaiters(); return; }
            // The first successful check only reveals the code entry, so the user must press OK
            // again after typing the code.
            if (!IsVerificationTextBoxVisible)
            {
                IsVerificationTextBoxVisible = true;
                RemoveWaiters();
                return;
            }
            // The code must be exactly six characters that parse as an int. For example, 012345
            // passes, while 12345 and 12a456 fail.
            IsCodeErrorVisible = string.IsNullOrWhiteSpace(VerificationCode) || VerificationCode.Length != 6 || 
                                 !int.TryParse(VerificationCode, out _);
            if (IsCodeErrorVisible) { RemoveWaiters(); return; } 
            var newUser = new User { Nickname = UserName, Login = Login, 
                Password = CommonHelper.CreateMD5(Password) };
            var reg = await UserService.TryRegisterUserTaskAsync(newUser, VerificationCode);
            // Each flag is set from this one reply, so LoginInUse shows the login message and
            // clears the nickname, code and ban flags left from earlier presses.
            IsUserNameExistsVisible = reg.ServerReply == "NicknameInUse";
            IsLoginExistsVisible = reg.ServerReply == "LoginInUse";
            IsIncorrectCodeErrorVisible = reg.ServerReply == "VerificationEntryNotFound" || 
                                          reg.ServerReply == "VerificationNumbersAreNotEqual";
            IsServerErrorVisible = reg.StatusCode == HttpStatusCode.InternalServerError ||
                                   reg.StatusCode == HttpStatusCode.BadGateway;
            IsBannedVisible = reg.ServerReply == "Banned";
            if (reg.StatusCode == HttpStatusCode.OK)
            {
                // Right after registering, the same User is used to log in, and only a successful
                // login closes the dialog.
                var logIn = await UserService.TryLogInUserTaskAsync(newUser);
                IsServerErrorVisible = logIn.StatusCode == HttpStatusCode.InternalServerError ||
                                       logIn.StatusCode == HttpStatusCode.Unauthorized;
                DisableAllButtons = false;
                if (logIn.StatusCode == HttpStatusCode.OK)
                    CloseDialog(ButtonResult.OK);
            }
            // This runs after a close too, which balances the AddWaiter above.
            RemoveWaiters();
        }

        /// <summary>
        /// Ends a server round trip by dropping the progress waiter and re-enabling the buttons.
        /// </summary>
        private void RemoveWaiters()
        {
            ProgressService.RemoveWaiter();
            DisableAllButtons = false;
        }
        
        [Injection] private IUserService UserService { get; set; }
        [Injection] private IWindowProgressService ProgressService { get; set; }
        
        [Notify] public string UserName { get; set; }
        [Notify] public string Login { get; set; }
        [Notify] public string Password { get; set; }
        [Notify] public string PasswordAgain { get; set; }
        [Notify] public string VerificationCode { get; set; }
        
        [Notify] public bool IsEmptyUserNameVisible { get; set; }
        [Notify] public bool IsEmptyLoginVisible { get; set; }
        [Notify] public bool IsEmptyPasswordVisible { get; set; }
        [Notify] public bool IsEmptyPasswordAgainVisible { get; set; }
        [Notify] public bool IsUserNameExistsVisible { get; set; }
        [Notify] public bool IsLoginExistsVisible { get; set; }
        [Notify] public bool IsPasswordWeakVisible { get; set; }
        [Notify] public bool IsPasswordNotTheSameVisible { get; set; }
        [Notify] public bool IsCodeErrorVisible { get; set; }
        [Notify] public bool IsIncorrectCodeErrorVisible { get; set; }
        [Notify] public bool IsVerificationTextBoxVisible { get; set; }
        [Notify] public bool IsServerErrorVisible { get; set; }
        [Notify] public bool IsBannedVisible { get; set; }
        
        [Notify] public bool DisableAllButtons { get; set; }
        [Notify] public bool IsAgreeChecked { get; set; }

        [Notify] public ICommand OKCommand { get; set; }
        [Notify] public ICommand CancelCommand { get; set; }
        [Notify] public ICommand ViewPrivacyPolicyCommand { get; set; }
        [Notify] public ICommand ViewTermsOfUseCommand { get; set; }
    }
}
