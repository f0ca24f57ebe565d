using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Input;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Prism.Events;
using Prism.Ioc;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Services.Events;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.Backend.Utils;
using GalnoNia.Native.Utils;
using GalnoNia.Tests.Start;
using GalnoNia.ViewModels.DialogViewModels;
using GalnoNia.ViewModels.HomeViewModels;
using GalnoNia.Views.HomeViews;
using Xunit;
using static GalnoNia.Tests.Backend.Backend;

namespace GalnoNia.Tests.Home;

/// <summary>
/// The product jobs, through the products page the started program shows (its view model and model,
/// the buttons its bindings show) against the server stand-in. Each test leaves the demo uninstalled.
/// </summary>
public class ProductsTests
{
    /// <summary>
    /// Set by OpenPageAsync, which every test calls first. Vm and Demo read through it, so they
    /// fail before that call.
    /// </summary>
    private ProductsPageView _view;
    private ProductsPageViewModel Vm => (ProductsPageViewModel)_view.DataContext;
    /// <summary>
    /// Single throws if the list holds no demo or more than one.
    /// </summary>
    private Product Demo => Vm.Products.Single(p => p.Name == "GalnoNiaDemo");
    private static ISettingsService Settings => TestApp.Container.Resolve<ISettingsService>();

    [AvaloniaFact]
    public async Task ListShowsVisibleProductsWithButtonsByActivationAndPlatform()
    {
        await OpenPageAsync();
        var studio = Vm.Products.Single(p => p.Name == "GalnoNiaStudio");

        Assert.Equal(["GalnoNiaDemo", "GalnoNiaStudio"], Vm.Products.Select(p => p.Name).Order());
        Assert.All(Vm.Products, p => Assert.True(p.Image != null && p.TitleName != null && p.SmallDescriptionTag != null));
        // The demo needs no licence and runs here; the studio needs one, which the licence server refuses.
        Assert.True(Demo.IsSupportedOnThePlatform);
        Assert.True(Button(Demo, Vm.InstallAppCommand) is { IsVisible: true, IsEnabled: true });
        Assert.True(Button(studio, Vm.InstallAppCommand) is { IsVisible: true, IsEnabled: false });
        Assert.False(Button(studio, Vm.OpenContextMenuCommand).IsEnabled);
    }

    [AvaloniaFact]
    public async Task InstallDownloadsIntoProductFolderAndShowsInstalled()
    {
        await OpenPageAsync();
        Picker.Next = null; // the user closes the folder picker: nothing happens
        Vm.InstallAppCommand.Execute(Demo);
        // After the picker is closed, the buttons must come back enabled and nothing may be
        // installed.
        Assert.True(await TestApp.Until(() => !Demo.IsDownloading && !Demo.DisableButtons), "buttons stay disabled");
        Assert.False(Demo.IsProductInstalled);

        var progress = new List<int>();
        // Records each progress value raised during the install. It is removed before the asserts
        // so events from the cleanup add nothing.
        PropertyChangedEventHandler record = (_, e) => { if (e.PropertyName == nameof(Product.DownloadProgress)) progress.Add(Demo.DownloadProgress); };
        Demo.PropertyChanged += record;
        var folder = await InstallDemoAsync();
        Demo.PropertyChanged -= record;
        try
        {
            Assert.Equal("1.0.0", ReadSetting(folder, "version"));
            Assert.True(File.Exists(Path.Combine(folder, "readme.txt")));
            Assert.Contains(folder, File.ReadAllText(SettingsFile));
            // Only the peak is checked: at least one raised value must reach 100.
            Assert.Contains(progress, p => p >= 100);
            Assert.NotNull(Demo.DownloadDiff);
            Assert.False(Button(Demo, Vm.InstallAppCommand).IsVisible);
            Assert.True(Button(Demo, Vm.StartAppCommand) is { IsVisible: true, IsEnabled: true });
        }
        finally { await RemoveDemoAsync(); }
    }

    [AvaloniaFact]
    public async Task CancelDuringDownloadStopsAndCleansTheFolder()
    {
        await OpenPageAsync();
        // Yes at once, before the first file.
        await CancelInstallAsync(confirm => confirm.YesCommand.Execute(null));

        // Yes during the last file: a served build of one file of many chunks, Yes at its first chunk.
        using (ServeFile("Products/demo/current.txt", "one"))
        using (ServeFile(Path.Combine("Products/demo/one", CommonHelper.GetPlatformFolderName(), "big.bin"), new string('x', 1 << 20)))
            await CancelInstallAsync(confirm =>
            {
                // Declared as null first so the lambda can unsubscribe itself.
                PropertyChangedEventHandler yes = null;
                yes = (_, e) =>
                {
                    // Only the first progress change answers. The handler is removed before Yes so
                    // later chunks don't confirm again.
                    if (e.PropertyName != nameof(Product.DownloadProgress)) return;
                    Demo.PropertyChanged -= yes;
                    confirm.YesCommand.Execute(null);
                };
                Demo.PropertyChanged += yes;
            });
    }

    /// <summary>Installs the demo, opens the cancel's confirm dialog and hands it to answer, then checks nothing stays.</summary>
    private async Task CancelInstallAsync(Action<ConfirmDialogViewModel> answer)
    {
        var parent = TestApp.NewFolder();
        // Reset right after Execute so later pickers in the test get null.
        Picker.Next = parent;
        Vm.InstallAppCommand.Execute(Demo);
        Picker.Next = null;
        // The install goes into a subfolder named after the product, under the picked folder.
        var folder = Path.Combine(parent, Demo.Name);
        // Checked with no wait: when Execute returns, the download has begun and the folder
        // exists.
        Assert.True(Demo.IsDownloading && Directory.Exists(folder));

        try
        {
            answer(await TestApp.OpenDialog<ConfirmDialogViewModel>(() => Vm.CancelDownloadCommand.Execute(Demo)));

            Assert.True(await TestApp.Until(() => !Demo.IsDownloading), "the install did not end");
            Assert.False(Directory.Exists(folder));
            Assert.False(Demo.IsProductInstalled);
            // The ?. covers a missing entry; a null or empty path both count as unlinked.
            Assert.True(string.IsNullOrEmpty(Settings.GetJsonProduct(Demo)?.PathToFolder));
        }
        finally { await RemoveDemoAsync(); }
    }

    [AvaloniaFact]
    public async Task StartRunsTheExecutableAndStopEndsIt()
    {
        await OpenPageAsync();
        var folder = await InstallDemoAsync();
        try
        {
            Vm.StartAppCommand.Execute(Demo);
            // Ours must also find a process, so IsRunning alone cannot pass.
            Assert.True(await TestApp.Until(() => Demo.IsRunning && Ours(folder).Length > 0, 10), "the demo did not run");
            Assert.True(Button(Demo, Vm.StopAppCommand) is { IsVisible: true, IsEnabled: true });
            Assert.False(Button(Demo, Vm.StartAppCommand).IsVisible);

            Vm.StopAppCommand.Execute(Demo);
            Assert.True(await TestApp.Until(() => !Demo.IsRunning && Ours(folder).Length == 0, 10), "the demo did not stop");
            Assert.True(Button(Demo, Vm.StartAppCommand).IsVisible);
        }
        finally
        {
            // Kills whatever an early failed assert left running, so the remove can delete the
            // folder.
            foreach (var process in Ours(folder))
                process.Kill();
            await RemoveDemoAsync();
        }
    }

    [AvaloniaFact]
    public async Task UpdateIsOfferedForNewerVersionAndDownloadsOnlyChangedFiles()
    {
        await OpenPageAsync();
        var current = Path.Combine(TestServer.Data, "Products/demo/current.txt");
        var folder = await InstallDemoAsync();
        try
        {
            var readme = File.GetLastWriteTimeUtc(Path.Combine(folder, "readme.txt"));
            // current.txt names the build the server offers. It is restored to v1 in finally, or
            // later installs would get v2.
            File.WriteAllText(current, "v2");
            // The list reloads when the connection comes back (or at the next start).
            TestApp.Container.Resolve<IEventAggregator>().GetEvent<InternetConnectionChangedEvent>().Publish(true);
            Assert.True(await TestApp.Until(() => Demo.IsUpdateAvailable), "no update offered");
            Assert.True(Button(Demo, Vm.UpdateAppCommand) is { IsVisible: true, IsEnabled: true });
            Assert.False(Button(Demo, Vm.StartAppCommand).IsVisible);

            Vm.UpdateAppCommand.Execute(Demo);
            Assert.True(await TestApp.Until(() => !Demo.IsDownloading && !Demo.IsUpdateAvailable, 30), "the update did not end");
            Assert.Equal("2.0.0", ReadSetting(folder, "version"));
            Assert.True(File.Exists(Path.Combine(folder, "data/whats-new.txt")));
            // An unchanged write time shows the unchanged readme was not downloaded again.
            Assert.Equal(readme, File.GetLastWriteTimeUtc(Path.Combine(folder, "readme.txt")));
            Assert.True(Button(Demo, Vm.StartAppCommand) is { IsVisible: true, IsEnabled: true });
        }
        finally
        {
            File.WriteAllText(current, "v1");
            await RemoveDemoAsync();
        }
    }

    [AvaloniaFact]
    public async Task RemoveAsksAndOnYesDeletesFilesAndEntry()
    {
        await OpenPageAsync();
        var folder = await InstallDemoAsync();
        try
        {
            var dialog = await TestApp.OpenDialog(() => Vm.RemoveAppCommand.Execute(Demo));
            // No must leave both the files and the entry in place.
            TestApp.ViewModelOf<ConfirmDialogViewModel>(dialog).NoCommand.Execute(null);
            Assert.True(await TestApp.Until(() => !dialog.IsVisible), "the dialog stayed open");
            Assert.True(Directory.Exists(folder) && Demo.IsProductInstalled);

            (await TestApp.OpenDialog<ConfirmDialogViewModel>(() => Vm.RemoveAppCommand.Execute(Demo))).YesCommand.Execute(null);
            Assert.True(await TestApp.Until(() => !Demo.IsProductInstalled), "still installed");
            Assert.False(Directory.Exists(folder));
            Assert.True(string.IsNullOrEmpty(Settings.GetJsonProduct(Demo)?.PathToFolder));
            Assert.DoesNotContain(folder, File.ReadAllText(SettingsFile));
            Assert.True(Button(Demo, Vm.InstallAppCommand).IsVisible);
        }
        finally { await RemoveDemoAsync(); }
    }

    [AvaloniaFact]
    public async Task LinkExistingInstallTakesItsExecutableAndRejectsOtherFiles()
    {
        await OpenPageAsync();
        // The folder name differs from Demo.Name, so the link must keep the picked folder rather
        // than build one from the product name.
        var folder = Path.Combine(TestApp.NewFolder(), "My Demo");
        Directory.CreateDirectory(folder);
        foreach (var file in new[] { "galnonia-demo", "readme.txt" })
            File.Copy(Path.Combine(TestServer.Data, "Products/demo/v1", CommonHelper.GetPlatformFolderName(), file), Path.Combine(folder, file));
        try
        {
            // Picking a file other than the executable shows a message naming it, and nothing is
            // saved.
            Picker.Next = Path.Combine(folder, "readme.txt");
            var message = await TestApp.OpenDialog<MessageDialogViewModel>(() => Vm.SelectInstalledAppCommand.Execute(Demo));
            Assert.Contains("galnonia-demo", message.Message);
            message.OKCommand.Execute(null);
            Assert.True(string.IsNullOrEmpty(Settings.GetJsonProduct(Demo)?.PathToFolder));

            Picker.Next = Path.Combine(folder, "galnonia-demo");
            Vm.SelectInstalledAppCommand.Execute(Demo);
            Assert.True(await TestApp.Until(() => Demo.IsProductInstalled), "not linked");
            Assert.Equal(folder, Settings.GetJsonProduct(Demo).PathToFolder);
        }
        finally
        {
            Picker.Next = null;
            await RemoveDemoAsync();
        }
    }

    private static string SettingsFile =>
        Path.Combine(PlatformUtils.GetApplicationDataFolder(), "SoftHubSettings", "SoftHubStaticSettings.shs");

    private async Task OpenPageAsync()
    {
        _view = await AppStart.HomeTabAsync<ProductsPageView>(0);
        Assert.True(await TestApp.Until(() => Vm.Products.Count > 0), "no products");
    }

    /// <summary>The product's button bound to the command, as laid out in the list.</summary>
    private Button Button(Product product, ICommand command)
    {
        // Runs queued UI jobs and lays out so the bound IsVisible/IsEnabled values and the list
        // containers are current. The ! assumes the product's item is realized.
        Dispatcher.UIThread.RunJobs();
        TopLevel.GetTopLevel(_view)!.UpdateLayout();
        return _view.GetVisualDescendants().OfType<ListBox>().Single().ContainerFromItem(product)!
            .GetVisualDescendants().OfType<Button>().Single(b => b.Command == command);
    }

    private async Task<string> InstallDemoAsync()
    {
        Picker.Next = TestApp.NewFolder();
        Vm.InstallAppCommand.Execute(Demo);
        var folder = Path.Combine(Picker.Next, Demo.Name);
        Picker.Next = null;
        Assert.True(await TestApp.Until(() => !Demo.IsDownloading && Demo.IsProductInstalled, 30), "not installed");
        return folder;
    }

    /// <summary>Cleans up through the program's remove (confirmed), whatever the test left.</summary>
    private async Task RemoveDemoAsync()
    {
        // Removes only when an entry holds a path; either way it waits for the list to settle.
        if (!string.IsNullOrEmpty(Settings.GetJsonProduct(Demo)?.PathToFolder))
            (await TestApp.OpenDialog<ConfirmDialogViewModel>(() => Vm.RemoveAppCommand.Execute(Demo))).YesCommand.Execute(null);
        // The remove ends when the list is reloaded and the buttons are enabled again.
        await TestApp.Until(() => !Demo.IsProductInstalled && !Demo.DisableButtons);
    }

    /// <summary>
    /// Lines are key=value, e.g. "version=1.0.0" gives "1.0.0". Single throws if the key is absent
    /// or repeated.
    /// </summary>
    private static string ReadSetting(string folder, string key) =>
        File.ReadAllLines(Path.Combine(folder, "data/settings.txt")).Single(l => l.StartsWith(key + "=")).Split('=')[1];

    /// <summary>The demo processes started from this folder (not those of other runs).</summary>
    private static Process[] Ours(string folder) => Process.GetProcessesByName("galnonia-demo").Where(p =>
    {
        // /proc/<pid>/cmdline holds the process's arguments, so it contains the folder only for
        // processes started from it. A process that exits between listing and reading throws, and
        // is not counted.
        try { return File.ReadAllText($"/proc/{p.Id}/cmdline").Contains(folder); }
        catch (IOException) { return false; }
    }).ToArray();
}
