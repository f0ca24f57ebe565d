using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Platform;
using Avalonia.Platform.Storage;
using Hypocrite.Core.Interfaces.Presentation;
using Hypocrite.Core.Interfaces;
using Prism.Ioc;
using Prism.Regions;
using GalnoNia.ViewModels;
using GalnoNia.Views;
using Xunit;

using static GalnoNia.Tests.TestApp;

namespace GalnoNia.Tests.Start;

/// <summary>
/// Starts the program's own App as it starts on a desktop (App.CreateShell, then ApplicationBase on
/// the loading window's PreviewDoneEvent), once per run; and the test aids around it.
/// </summary>
public static class AppStart
{
    private static (Application App, Window Window) _started;

    /// <summary>
    /// The loading window runs the backend start and closes itself; then the main window shows. Once
    /// per App (the headless test framework makes a new App for each test unless told otherwise).
    /// </summary>
    public static async Task<Window> MainWindowAsync()
    {
        if (_started.App == Application.Current)
            return _started.Window;

        Picker.Install();
        Container.Resolve<IViewModelResolverService>().RegisterViewModelAssembly(typeof(App).Assembly);
        var loading = (Window)Container.Resolve<IPreviewWindow>();
        loading.Show();
        Assert.True(await Until(() => !loading.IsVisible, 60), "the loading window did not finish");

        var window = (Window)Container.Resolve<IBaseWindow>();
        window.Show();
        _started = (Application.Current, window);
        return window;
    }

    /// <summary>Clicks the Home tab's catalogue tab (Apps 0, Docs 1, Add-ons 2) and gives the page it shows.</summary>
    public static async Task<T> HomeTabAsync<T>(int index) where T : Control
    {
        await MainWindowAsync();
        var regions = Container.Resolve<IRegionManager>().Regions;
        Assert.True(await Until(() => regions["HomeRegion"].Views.OfType<HomePageView>().Any()), "no home page");
        ((HomePageViewModel)regions["HomeRegion"].Views.OfType<HomePageView>().Single().DataContext).SelectedTabIndex = index;
        T page = null;
        Assert.True(await Until(() => TopLevel.GetTopLevel(page = regions["HomeLowerRegion"].Views.OfType<T>().FirstOrDefault()) != null),
            "tab not shown");
        return page;
    }
}

/// <summary>
/// The system pickers, which the headless platform lacks: the next folder or file picker returns
/// <see cref="Next"/> (nothing when null), as if the user picked it.
/// </summary>
public static class Picker
{
    public static string Next { get; set; }

    /// <summary>Binds a storage provider factory (Avalonia's hook for custom pickers; its locator is internal).</summary>
    internal static void Install()
    {
        var locator = typeof(AvaloniaLocator).GetProperty("CurrentMutable", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)!.GetValue(null);
        var binding = locator!.GetType().GetMethod("Bind")!.MakeGenericMethod(typeof(IStorageProviderFactory)).Invoke(locator, null);
        binding!.GetType().GetMethod("ToConstant")!.MakeGenericMethod(typeof(IStorageProviderFactory)).Invoke(binding,
            [Proxy.Make<IStorageProviderFactory>(_ => Proxy.Make<IStorageProvider>(Pick))]);
    }

    private static object Pick(string method) => method switch
    {
        "OpenFolderPickerAsync" => Task.FromResult<IReadOnlyList<IStorageFolder>>(Picked<IStorageFolder>()),
        "OpenFilePickerAsync" => Task.FromResult<IReadOnlyList<IStorageFile>>(Picked<IStorageFile>()),
        "get_CanPickFolder" or "get_CanOpen" => true,
        _ => null
    };

    private static T[] Picked<T>() where T : class =>
        Next == null ? [] : [Proxy.Make<T>(m => m == "get_Path" ? new Uri(Next) : null)];
}

/// <summary>An interface whose members answer by name.</summary>
public class Proxy : DispatchProxy
{
    private Func<string, object> _answer;

    public static T Make<T>(Func<string, object> answer) where T : class
    {
        var proxy = Create<T, Proxy>();
        ((Proxy)(object)proxy)._answer = answer;
        return proxy;
    }

    protected override object Invoke(MethodInfo method, object[] args) => _answer(method.Name);
}
