/*
 * Shows the current user's nickname, login and picture, or guest values when nobody is logged in.
 * It also offers commands to edit the login, nickname, password and picture, to register, and to
 * log in and out. Most commands open a dialog and call Refresh when the dialog returns OK. A
 * current-user-changed event, subscribed on attach and removed in Dispose, also triggers Refresh.
 * Refresh re-reads the security service's current user and reloads the picture from the user
 * service. When no picture data comes back, it falls back to a guest bitmap loaded once in the
 * constructor.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Platform.Storage;
using Hypocrite.Core.Interfaces;
using Hypocrite.Core.Interfaces.Presentation;
using Hypocrite.Core.Mvvm.Attributes;
using Hypocrite.Localization;
using Hypocrite.Mvvm;
using Prism.Commands;
using Prism.Ioc;
using Prism.Services.Dialogs;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.Services.Events;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.Backend.Utils;
using GalnoNia.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Input;
using Hypocrite.Core.Container;

namespace GalnoNia.ViewModels.SettingsViewModels;

public class ProfileSettingsPageViewModel : ViewModelBase, IDisposable
{
    /// <summary>
    /// Loaded once from the app's resources and shared by every guest display, which is why
    /// UpdateProfileImage never disposes it.
    /// </summary>
    private readonly Bitmap _guestProfileImage;

    [Injection]
    private ISettingsService SettingsService { get; set; }

    [Injection]
    private ISecurityService SecurityService { get; set; }

    [Injection]
    private IUserService UserService { get; set; }

    [Injection]
    private IWindowProgressService ProgressService { get; set; }


    [Notify]
    public bool IsLoggedIn { get; set; }

    [Notify]
    public Bitmap ProfileImage { get; set; }

    [Notify]
    public string NickName { get; set; }

    [Notify]
    public string Login { get; set; }

    [Notify]
    public ICommand EditImageCommand { get; set; }

    [Notify]
    public ICommand EditLoginCommand { get; set; }

    [Notify]
    public ICommand EditNicknameCommand { get; set; }

    [Notify]
    public ICommand EditPasswordCommand { get; set; }

    [Notify]
    public ICommand RegisterCommand { get; set; }

    [Notify]
    public ICommand LogInCommand { get; set; }

    [Notify]
    public ICommand LogOutCommand { get; set; }

    public ProfileSettingsPageViewModel()
    {
        _guestProfileImage = new Bitmap(AssetLoader.Open(new Uri("avares://GalnoNia/Resources/Images/DefaultUserImage2.png")));

        EditLoginCommand = new DelegateCommand(OnEditLoginCommand);
        EditNicknameCommand = new DelegateCommand(OnEditNicknameCommand);
        EditPasswordCommand = new DelegateCommand(OnEditPasswordCommand);
        EditImageCommand = new DelegateCommand(OnEditImageCommand);
        RegisterCommand = new DelegateCommand(OnRegisterCommand);
        LogInCommand = new DelegateCommand(OnLogInCommand);
        LogOutCommand = new DelegateCommand(OnLogOutCommand);
    }

    public override void OnViewReady()
    {
        base.OnViewReady();
        Refresh();
    }

    public override void OnViewAttached()
    {
        base.OnViewAttached();
        EventAggregator?.GetEvent<CurrentUserChangedEvent>().Subscribe(OnCurrentUserChanged);
    }

    private void OnCurrentUserChanged(User a)
    {
        Refresh();
    }

    private void Refresh()
    {
        // The logged-in state depends only on whether the security service has a current user.
        // Guests get the localized guest text and a fixed login text.
        IsLoggedIn = SecurityService.CurrentUser != null;
        NickName = IsLoggedIn ? SecurityService.CurrentUser?.Nickname : LocalizationManager.GetValue("ProfileSettingsPage.Guest");
        Login = IsLoggedIn ? SecurityService.CurrentUser?.Login : "SoftHub";
        // The picture load is not awaited, so Refresh returns before the picture changes.
        UpdateProfileImage();
    }

    private async void UpdateProfileImage()
    {
        var data = await UserService?.TryGetImageTaskAsync();
        var oldImage = ProfileImage;

        // Null or zero-length data from the user service falls back to the guest picture.
        if (data != null && data.Length > 0)
        {
            // The stream is handed to the Bitmap and is not disposed here.
            var stream = new MemoryStream(data);
            stream.Seek(0, SeekOrigin.Begin);
            ProfileImage = new Bitmap(stream);
        }
        else
        {
            ProfileImage = _guestProfileImage;
        }

        // The replaced picture is released, unless it is the shared guest picture.
        if (oldImage != _guestProfileImage)
            oldImage?.Dispose();
    }

    private void OnEditLoginCommand()
    {
        // The page refreshes only when the email dialog returns OK. Any other result leaves the
        // shown values as they are.
        DialogService.ShowEditEmailDialog(result =>
        {
            if (result.Result == ButtonResult.OK)
            {
                Refresh();
            }
        });
    }

    private void OnEditNicknameCommand()
    {
        // The async validator returns a pair of an accepted flag and the error text for the
        // dialog. A name that fails the local format check is rejected before any server call and
        // shows the same text as a taken nickname.
        DialogService.ShowInputDialog(LocalizationManager.GetValue("ProfileSettingsPage.ChangeNicknameTitle"),
            LocalizationManager.GetValue("ProfileSettingsPage.ChangeNicknameMessage"),
            LocalizationManager.GetValue("RegisterDialog.UsernameRules"),
            result =>
            {
                if (result != null && result.Result == ButtonResult.OK)
                {
                    Refresh();
                }
            },
            50,
            async name =>
            {
                if (!CommonHelper.ValidateLoginAndUsername(name))
                {
                    return (false, LocalizationManager.GetValue("ProfileSettingsPage.NicknameExistsError"));
                }

                var authResult = await UserService.TryChangeUsernameTaskAsync(name);

                // A 500 status gets the server-error text, any other non-OK status is reported as
                // a taken nickname, and OK returns (true, "") to accept the name.
                if (authResult.StatusCode == HttpStatusCode.InternalServerError)
                {
                    return (false, LocalizationManager.GetValue("RegisterDialog.ServerError"));
                }

                return authResult.StatusCode != HttpStatusCode.OK ? 
                    (false, LocalizationManager.GetValue("ProfileSettingsPage.NicknameExistsError")) : (true, "");
            });
    }

    private void OnEditPasswordCommand()
    {
        DialogService.ShowEditPasswordDialog(result =>
        {
            if (result.Result == ButtonResult.OK)
            {
                Refresh();
            }
        });
    }

    private async void OnEditImageCommand()
    {
        // The file picker comes from the storage provider of the base window resolved from the
        // container as an Avalonia Window.
        var window = Container.Resolve<IBaseWindow>() as Window;

        var files = await window.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            AllowMultiple = false,
            FileTypeFilter = new List<FilePickerFileType>
            {
                FilePickerFileTypes.ImageAll
            }
        });

        // A cancelled picker returns no files, and only exactly one picked file goes on to the
        // upload.
        if (files.Count != 1)
        {
            return;
        }

        // The local path of the picked file URI is decoded and keeps a Windows drive letter
        // without a leading slash.
        string path = files[0].Path.LocalPath;

        var result = await UserService.TrySetImageTaskAsync(path);

        // On OK the picture is reloaded from the server. Otherwise the status code name is
        // appended to the description, for example the description followed by "BadRequest".
        if (result.StatusCode == HttpStatusCode.OK)
        {
            UpdateProfileImage();
        }
        else
        {
            DialogService.ShowMessageDialog(LocalizationManager.GetValue("ProfileSettingsPage.InvalidImage"),
                $"{LocalizationManager.GetValue("ProfileSettingsPage.InvalidImageDesc")}{result.StatusCode}");
        }
    }

    private void OnRegisterCommand()
    {
        DialogService.ShowRegisterDialog(result =>
        {
            if (result != null && result.Result == ButtonResult.OK)
            {
                Refresh();
            }
        });
    }

    private void OnLogInCommand()
    {
        DialogService.ShowLoginDialog(result =>
        {
            if (result != null && result.Result == ButtonResult.OK)
            {
                Refresh();
            }
            else if (result != null)
            {
                // An Abort result from the login dialog opens the reset-password dialog. Other
                // non-OK results do nothing.
                if (result.Result == ButtonResult.Abort)
                {
                    DialogService.ShowResetPasswordDialog(a =>
                    {
                        if (a != null && a.Result == ButtonResult.OK)
                        {
                            Refresh();
                        }
                    });
                }
            }
        });
    }

    private void OnLogOutCommand()
    {
        DialogService.ShowConfirmDialog(LocalizationManager.GetValue("ConfirmDialog.ConfirmAccountExit"), true,
            result =>
            {
                // Only a Yes answer logs out, and a null result or any other button leaves the
                // session as it is.
                if (result != null && result.Result == ButtonResult.Yes)
                {
                    LogOut();
                }
            });
    }

    private async void LogOut()
    {
        // The window's progress indicator shows a waiter for the duration of the logout call.
        ProgressService.AddWaiter();
        await UserService.LogOutUserTaskAsync();
        ProgressService.RemoveWaiter();
        // The page switches to guest values before the cached access types are cleared.
        Refresh();
        SettingsService.ResetCachedAccessTypes();
    }

    public void Dispose()
    {
        // Only the current-user subscription made in OnViewAttached is removed.
        EventAggregator.GetEvent<CurrentUserChangedEvent>().Unsubscribe(OnCurrentUserChanged);
    }
}
