using Avalonia;
using Avalonia.Controls;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.Utils;
using Xunit;

namespace GalnoNia.Tests.Settings;

/// <summary>
/// Shows pages in their own window and makes throwaway accounts on the server stand-in, and
/// reads the codes it mails.
/// </summary>
internal static class Harness
{
    /// <summary>Waits until the background work (async void handlers) gives the expected state.</summary>
    public static async Task Until(Func<bool> condition, string what)
        => Assert.True(await TestApp.Until(condition, 15), "Timed out waiting for " + what);

    /// <summary>Shows a page view in its own window, so its view model gets OnViewReady/OnViewAttached.</summary>
    public static (Window Window, T ViewModel) ShowPage<T>(Control view)
    {
        var window = new Window { Content = view, Width = 1000, Height = 700 };
        window.Show();
        return (window, Assert.IsType<T>(view.DataContext));
    }

    public static async Task<string> LastCode(string login)
        => Assert.IsType<string>(await TestServer.LastCodeAsync(login));

    public static string NewLogin() => $"u{Guid.NewGuid():N}@example.org";

    public static string NewNickname() => "n" + Guid.NewGuid().ToString("N")[..12];

    public const string Password = "Passw0rdA";

    /// <summary>Registers a fresh account through the backend (which leaves it signed in).</summary>
    public static async Task<User> RegisterAsync()
    {
        await TestApp.StartAsync();
        var users = TestApp.Resolve<IUserService>();
        var user = new User { Login = NewLogin(), Nickname = NewNickname(), Password = CommonHelper.CreateMD5(Password) };
        Assert.Equal(System.Net.HttpStatusCode.OK, (await users.TryVerifyEmailTaskAsync(user.Login, false)).StatusCode);
        var result = await users.TryRegisterUserTaskAsync(user, await LastCode(user.Login));
        Assert.Equal(System.Net.HttpStatusCode.OK, result.StatusCode);
        return user;
    }

    public static Task LogOutAsync() => TestApp.Resolve<IUserService>().LogOutUserTaskAsync();
}
