using Avalonia.Headless.XUnit;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.Services;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.Backend.Utils;
using HashComputer.Backend.Entities;
using Hypocrite.Core.Interfaces;
using Newtonsoft.Json;
using Xunit;

namespace GalnoNia.Tests.Backend;

public class DownloadTests
{
    private static string Served(string product, string version) =>
        Path.Combine(TestServer.Data, "Products", product, version, CommonHelper.GetPlatformFolderName());

    private static ComputedHashJson HashFile(string dir) =>
        JsonConvert.DeserializeObject<ComputedHashJson>(File.ReadAllText(Path.Combine(dir, "computed_hash.json")));

    /// <summary>Every served file is in dir with the same bytes, and computed_hash.json lists exactly those.</summary>
    internal static void AssertHoldsServedFiles(string served, string dir, ComputedHashJson hashes)
    {
        var files = Directory.GetFiles(served, "*", SearchOption.AllDirectories);
        foreach (var file in files)
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(dir, Path.GetRelativePath(served, file))));
        Assert.Equal(files.Select(f => Path.GetRelativePath(served, f)).Order(), hashes.ComputedHashes.Keys.Order());
    }

    /// <summary>
    /// Install as ProductsPageModel does (into folder/Name), the update check at v1 and at v2, and the
    /// update itself: only changed files are fetched again, so the client's hashes match the server's.
    /// </summary>
    [AvaloniaFact]
    public async Task InstalledProductHoldsServedFilesAndUpdatesWhenANewerOneIsServed()
    {
        await TestApp.StartAsync();
        var demo = (await TestApp.Resolve<IAppService>().ReadAppsTaskAsync()).Single(x => x.Name == "GalnoNiaDemo");
        var folder = TestApp.NewFolder();
        var dir = $"{folder}/{demo.Name}";
        var download = TestApp.Resolve<DownloadService>();
        using var entries = Backend.KeepProductEntries();
        try
        {
            Directory.CreateDirectory(dir);
            await Backend.DownloadAsync(demo, false, true, dir, dir);

            AssertHoldsServedFiles(Served("demo", "v1"), dir, HashFile(dir));
            Assert.Equal("1.0.0", HashFile(dir).Version);
            Assert.False(File.Exists($"{dir}/tmp_computed_hash.json"));
            Assert.Equal(dir, TestApp.Resolve<ISettingsService>().GetJsonProduct(demo).PathToFolder);
            Assert.False(await download.IsUpdateAvailable(demo, dir));

            using (Backend.ServeFile("Products/demo/current.txt", "v2"))
            {
                Assert.True(await download.IsUpdateAvailable(demo, dir));

                var unchanged = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                File.SetLastWriteTimeUtc($"{dir}/readme.txt", unchanged);
                await Backend.DownloadAsync(demo, true, true, dir, dir);

                AssertHoldsServedFiles(Served("demo", "v2"), dir, HashFile(dir));
                Assert.Equal(unchanged, File.GetLastWriteTimeUtc($"{dir}/readme.txt"));
                Assert.False(await download.IsUpdateAvailable(demo, dir));
            }
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// A file the server no longer has when it is fetched (deleted at the first progress report, after
    /// the hash file was read): the install is not saved as done.
    /// </summary>
    [AvaloniaFact]
    public async Task AFileThatFailsToDownloadLeavesTheProductUninstalled()
    {
        await TestApp.StartAsync();
        var served = Path.Combine("Products", "lost", "v1", CommonHelper.GetPlatformFolderName(), "lost.txt");
        var product = new Product { Id = 992, Name = "Lost", DownloadLink = TestServer.Url + "/api/products/lost" };
        var folder = TestApp.NewFolder();
        using var entries = Backend.KeepProductEntries();
        using var file = Backend.ServeFile(served, "gone before it is fetched");
        try
        {
            await TestApp.Resolve<DownloadService>().DownloadApp(product, false, true, folder, folder,
                _ => File.Delete(Path.Combine(TestServer.Data, served)), CancellationToken.None);
            TestApp.Resolve<IWindowProgressService>().RemoveWaiter();

            Assert.Null(TestApp.Resolve<ISettingsService>().GetJsonProduct(product));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// A computed_hash.json naming paths outside the folder. The catalogue routes serve a Data file
    /// whatever the query, so a DownloadLink ending in "?p=" makes the server answer every download
    /// of this product (its hash file and each file) with advertising.json, here holding that hash file.
    /// </summary>
    [AvaloniaFact]
    public async Task FilesNamedOutsideTheInstallFolderAreSkipped()
    {
        await TestApp.StartAsync();
        var product = new Product { Id = 990, Name = "Outside", DownloadLink = TestServer.Url + "/api/advertising/getAll?p=" };
        var folder = TestApp.NewFolder();
        var dir = $"{folder}/install";
        using var entries = Backend.KeepProductEntries();
        using var served = Backend.ServeFile("advertising.json", """
            { "Version": "1", "TotalSize": 3, "ComputedHashes": { "inside.txt": "A", "../evil.txt": "B", "data/../../evil2.txt": "C" } }
            """);
        try
        {
            Directory.CreateDirectory(dir);
            await Backend.DownloadAsync(product, false, true, dir, dir);

            Assert.True(File.Exists($"{dir}/inside.txt"));
            Assert.Equal(["install"], Directory.GetFileSystemEntries(folder).Select(Path.GetFileName));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
