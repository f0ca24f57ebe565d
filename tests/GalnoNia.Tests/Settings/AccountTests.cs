using System.Net;
using Avalonia;
using Avalonia.Headless.XUnit;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.Backend.Utils;
using GalnoNia.Extensions;
using GalnoNia.Tests.Start;
using GalnoNia.ViewModels.DialogViewModels;
using GalnoNia.ViewModels.SettingsViewModels;
using GalnoNia.Views.SettingsViews;
using Hypocrite.Localization;
using Prism.Services.Dialogs;
using Xunit;
using static GalnoNia.Tests.Settings.Harness;
using static GalnoNia.Tests.TestApp;

namespace GalnoNia.Tests.Settings;

/// <summary>The account jobs of the Settings tab, run through its page and dialogs against the server stand-in.</summary>
public class AccountTests
{
    /// <summary>
    /// Used by the reset and change tests; the final logins pass only if the server stored it.
    /// </summary>
    private const string NewPassword = "NewPassw0rd";

    [AvaloniaFact]
    public async Task LogInFromProfilePageShowsNoticesThenTheUser()
    {
        var user = await RegisterAsync();
        await LogOutAsync();
        await OnProfilePage(async page =>
        {
            var dialog = await OpenDialog(() => page.LogInCommand.Execute(null));
            var login = ViewModelOf<LoginDialogViewModel>(dialog);

            // OK with both fields empty shows both notices at once.
            login.OKCommand.Execute(null);
            Assert.True(login.IsEmptyLoginVisible);
            Assert.True(login.IsEmptyPasswordVisible);

            login.Login = user.Login;
            login.Password = "Wr0ngPassword";
            login.OKCommand.Execute(null);
            await Until(() => login.IsInvalidCredVisible, "the invalid-credentials notice");

            login.Password = Password;
            login.OKCommand.Execute(null);
            await Until(() => page.IsLoggedIn, "the page to show the user");
            // A successful login closes the dialog.
            Assert.False(dialog.IsVisible);
            Assert.Equal(user.Nickname, page.NickName);
            Assert.Equal(user.Login, page.Login);
        });
    }

    [AvaloniaFact]
    public async Task LoginSurvivesRestart()
    {
        var user = await RegisterAsync();
        try
        {
            // A restart: no user in memory, no token on the client; start loads the saved credential.
            Resolve<IWebService>().ResetToken();
            Resolve<ISecurityService>().SetCurrentUser(null);
            await Resolve<IUserService>().InitTaskAsync();

            Assert.Equal(user.Login, Resolve<ISecurityService>().CurrentUser?.Login);
        }
        finally
        {
            // Signs out so later tests start as a guest.
            await LogOutAsync();
        }
    }

    [AvaloniaFact]
    public async Task LogOutAfterConfirmationReturnsPageToGuest()
    {
        var user = await RegisterAsync();
        await OnProfilePage(async page =>
        {
            await Until(() => page.Login == user.Login, "the page to show the user");

            var confirm = await OpenDialog<ConfirmDialogViewModel>(() => page.LogOutCommand.Execute(null));
            confirm.YesCommand.Execute(null);

            await Until(() => !page.IsLoggedIn, "the page to return to the guest");
            Assert.Equal(LocalizationManager.GetValue("ProfileSettingsPage.Guest"), page.NickName);
            Assert.Null(Resolve<ISecurityService>().CurrentUser);
        });
    }

    /// <summary>
    /// Each row breaks one rule and names the notice property expected for it.
    /// </summary>
    [AvaloniaTheory]
    [InlineData("", "a@example.org", Password, Password, nameof(RegisterDialogViewModel.IsEmptyUserNameVisible))]
    [InlineData("nick1234", "", Password, Password, nameof(RegisterDialogViewModel.IsEmptyLoginVisible))]
    [InlineData("nick1234", "a@example.org", Password, "Passw0rdB", nameof(RegisterDialogViewModel.IsPasswordNotTheSameVisible))]
    [InlineData("bad nick!", "a@example.org", Password, Password, nameof(RegisterDialogViewModel.IsUserNameExistsVisible))]
    [InlineData("nick1234", "not-an-email", Password, Password, nameof(RegisterDialogViewModel.IsLoginExistsVisible))]
    [InlineData("nick1234", "a@example.org", "weakpass1", "weakpass1", nameof(RegisterDialogViewModel.IsPasswordWeakVisible))]
    public async Task RegisterFieldRuleShowsItsNotice(string nickname, string login, string password, string again, string notice)
    {
        // The result is checked right after Execute, and the code field must stay hidden, so these
        // rules are enforced before any server request.
        await StartAsync();
        var register = Resolve<RegisterDialogViewModel>();
        register.UserName = nickname;
        register.Login = login;
        register.Password = password;
        register.PasswordAgain = again;

        register.OKCommand.Execute(null);

        // Read by reflection; a renamed property makes GetProperty return null and the ! throws.
        Assert.True((bool)typeof(RegisterDialogViewModel).GetProperty(notice)!.GetValue(register));
        Assert.False(register.IsVerificationTextBoxVisible);
    }

    [AvaloniaFact]
    public async Task RegisterWithCodeRefusesWrongCodeThenLogsIn()
    {
        await StartAsync();
        DialogResult<object> result = null;
        var register = await OpenDialog<RegisterDialogViewModel>(() => Resolve<IDialogService>().ShowRegisterDialog(r => result = r));
        try
        {
            register.UserName = NewNickname();
            register.Login = NewLogin();
            register.Password = register.PasswordAgain = Password;
            register.OKCommand.Execute(null);
            await Until(() => register.IsVerificationTextBoxVisible, "the code field");

            var code = await LastCode(register.Login);
            // The two constants differ, so the chosen code never matches the real one.
            register.VerificationCode = code == "123456" ? "654321" : "123456";
            register.OKCommand.Execute(null);
            await Until(() => register.IsIncorrectCodeErrorVisible, "the wrong-code notice");

            register.VerificationCode = code;
            register.OKCommand.Execute(null);
            // The dialog's callback sets result only when the dialog closes.
            await Until(() => result != null, "the dialog to close");

            Assert.Equal(ButtonResult.OK, result.Result);
            Assert.Equal(register.Login, Resolve<ISecurityService>().CurrentUser?.Login);
        }
        finally
        {
            await LogOutAsync();
        }
    }

    [AvaloniaFact]
    public async Task RegisterWithTakenEmailShowsTheServersRefusal()
    {
        var taken = await RegisterAsync();
        await LogOutAsync();
        // Uses the view model directly, with no dialog shown.
        var register = Resolve<RegisterDialogViewModel>();
        register.UserName = NewNickname();
        register.Login = taken.Login;
        register.Password = register.PasswordAgain = Password;

        register.OKCommand.Execute(null);
        // The taken e-mail is only known from the server's reply, so the test waits for it.
        await Until(() => !register.DisableAllButtons, "the server's reply");

        Assert.True(register.IsLoginExistsVisible);
        Assert.False(register.IsVerificationTextBoxVisible);
    }

    [AvaloniaFact]
    public async Task ForgotPasswordFromLoginDialogSetsANewPassword()
    {
        var user = await RegisterAsync();
        await LogOutAsync();
        await OnProfilePage(async page =>
        {
            var login = await OpenDialog<LoginDialogViewModel>(() => page.LogInCommand.Execute(null));
            var dialog = await OpenDialog(() => login.ForgotPasswordCommand.Execute(null));
            var reset = ViewModelOf<ResetPasswordDialogViewModel>(dialog);

            reset.Login = user.Login;
            reset.NewPassword = NewPassword;
            reset.OKCommand.Execute(null);
            await Until(() => reset.IsVerificationTextBoxVisible, "the code field");
            reset.VerificationCode = await LastCode(user.Login);
            reset.OKCommand.Execute(null);
            await Until(() => !dialog.IsVisible, "the reset dialog to close");

            // Logs in directly with the password's MD5, as the client sends it, bypassing the
            // dialog.
            var result = await Resolve<IUserService>().TryLogInUserTaskAsync(
                new User { Login = user.Login, Password = CommonHelper.CreateMD5(NewPassword) });
            Assert.Equal(HttpStatusCode.OK, result.StatusCode);
        });
    }

    [AvaloniaFact]
    public async Task ChangeEmailWithCode()
    {
        var user = await RegisterAsync();
        await OnProfilePage(async page =>
        {
            await Until(() => page.Login == user.Login, "the page to show the user");
            var dialog = await OpenDialog(() => page.EditLoginCommand.Execute(null));
            var edit = ViewModelOf<EditEmailDialogViewModel>(dialog);

            var newLogin = NewLogin();
            edit.Login = newLogin;
            edit.OKCommand.Execute(null);
            await Until(() => edit.IsVerificationTextBoxVisible, "the code field");
            edit.VerificationCode = await LastCode(newLogin);
            edit.OKCommand.Execute(null);

            await Until(() => page.Login == newLogin, "the page to show the new e-mail");
            Assert.False(dialog.IsVisible);
        });
    }

    [AvaloniaFact]
    public async Task ChangeNicknameRefusesATakenOneThenShowsTheNewOne()
    {
        var other = await RegisterAsync();
        await RegisterAsync();
        await OnProfilePage(async page =>
        {
            var input = await OpenDialog<InputDialogViewModel>(() => page.EditNicknameCommand.Execute(null));
            Assert.Equal(LocalizationManager.GetValue("RegisterDialog.UsernameRules"), input.HintText);

            // OK before anything is typed is refused as an empty field is.
            input.OKCommand.Execute(null);
            await Until(() => input.IsErrorVisible, "the notice for the untouched field");
            // The untouched field is expected to show the same text as a taken nickname.
            Assert.Equal(LocalizationManager.GetValue("ProfileSettingsPage.NicknameExistsError"), input.ErrorText);

            input.ResultText = other.Nickname;
            input.OKCommand.Execute(null);
            // The taken check needs the server's reply, so the test waits for the buttons to
            // re-enable.
            await Until(() => !input.DisableAllButtons, "the server's reply");
            Assert.True(input.IsErrorVisible);
            Assert.Equal(LocalizationManager.GetValue("ProfileSettingsPage.NicknameExistsError"), input.ErrorText);

            var nickname = NewNickname();
            input.ResultText = nickname;
            input.OKCommand.Execute(null);
            await Until(() => page.NickName == nickname, "the page to show the new nickname");
        });
    }

    [AvaloniaFact]
    public async Task ChangePasswordNeedsTheOldOneThenTheNewOneLogsIn()
    {
        var user = await RegisterAsync();
        await OnProfilePage(async page =>
        {
            var dialog = await OpenDialog(() => page.EditPasswordCommand.Execute(null));
            var edit = ViewModelOf<EditPasswordDialogViewModel>(dialog);

            edit.OldPassword = "Wr0ngPassword";
            edit.NewPassword = NewPassword;
            edit.OKCommand.Execute(null);
            await Until(() => !edit.DisableAllButtons, "the server's reply");
            // A wrong old password keeps the dialog open with the server's error.
            Assert.True(edit.IsServerErrorVisible);
            Assert.True(dialog.IsVisible);

            edit.OldPassword = Password;
            edit.OKCommand.Execute(null);
            await Until(() => !dialog.IsVisible, "the dialog to close");

            // Signs out first so the login below is a fresh check of the stored password.
            await LogOutAsync();
            var result = await Resolve<IUserService>().TryLogInUserTaskAsync(
                new User { Login = user.Login, Password = CommonHelper.CreateMD5(NewPassword) });
            Assert.Equal(HttpStatusCode.OK, result.StatusCode);
        });
    }

    [AvaloniaFact]
    public async Task NewPictureIsStoredAndShown()
    {
        await RegisterAsync();
        var path = Path.Combine(Path.GetTempPath(), $"picture-{Guid.NewGuid():N}.png");
        // A 10×7 picture, so the page's image can be recognized by its pixel size. The GUID name
        // keeps runs from sharing a file.
        using (var bitmap = new WriteableBitmap(new PixelSize(10, 7), new Vector(96, 96), PixelFormat.Bgra8888, AlphaFormat.Premul))
            bitmap.Save(path);
        var (window, page) = ShowPage<ProfileSettingsPageViewModel>(new ProfileSettingsPageView());
        try
        {
            Picker.Install();
            Picker.Next = path;
            page.EditImageCommand.Execute(null);

            await Until(() => page.ProfileImage?.PixelSize == new PixelSize(10, 7), "the page to show the picture");
            // The server's copy must match the saved file byte for byte.
            Assert.Equal(File.ReadAllBytes(path), await Resolve<IUserService>().TryGetImageTaskAsync());
        }
        finally
        {
            // Cleared first so no pending pick reaches a later test.
            Picker.Next = null;
            window.Close();
            page.Dispose();
            File.Delete(path);
            await LogOutAsync();
        }
    }

    /// <summary>Shows the profile page, runs the job on it, then closes the page and signs out.</summary>
    private static async Task OnProfilePage(Func<ProfileSettingsPageViewModel, Task> job)
    {
        var (window, page) = ShowPage<ProfileSettingsPageViewModel>(new ProfileSettingsPageView());
        try
        {
            // The finally runs even when the job's asserts throw, so the page is closed and the
            // user signed out for the next test.
            await job(page);
        }
        finally
        {
            window.Close();
            page.Dispose();
            await LogOutAsync();
        }
    }
}
