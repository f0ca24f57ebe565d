using System.Reflection;
using Avalonia.Headless.XUnit;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.Services;
using GalnoNia.Backend.Utils;
using Xunit;

namespace GalnoNia.Tests.Backend;

public class SelfUpdateTests
{
    /// <summary>
    /// The server serves build 9.0.0 of the program's own entry; the install folder holds 8.0.0's
    /// computed_hash.json. Downloaded as SoftHubUpdater.TryUpdateSoftHub does (into temp_softhub_update,
    /// without checking real files), up to where it would start the updater and end the program.
    /// </summary>
    [AvaloniaFact]
    public async Task NewerOwnBuildIsOfferedAndDownloadedIntoTheUpdateFolder()
    {
        await TestApp.StartAsync();
        // GetSoftHubProduct names the entry assembly's product: the program's when it runs, not testhost.
        var testHost = Assembly.GetEntryAssembly();
        Assembly.SetEntryAssembly(typeof(App).Assembly);
        var own = await TestApp.Resolve<IAppService>().GetSoftHubProduct();
        Assembly.SetEntryAssembly(testHost);
        Assert.Equal("GalnoNia", own?.Name);
        var build = Path.Combine(TestServer.Data, "Products/galnonia/v9");
        var served = Path.Combine(build, CommonHelper.GetPlatformFolderName());
        var install = TestApp.NewFolder();
        var update = install + "/temp_softhub_update";
        var download = TestApp.Resolve<DownloadService>();
        using var entries = Backend.KeepProductEntries();
        try
        {
            Directory.CreateDirectory(served + "/updater__");
            File.WriteAllText(build + "/version.txt", "9.0.0");
            File.WriteAllText(served + "/updater__/GalnoNia.Updater", "#!/bin/sh\necho updated > updater-ran.txt\n");
            File.WriteAllText(served + "/GalnoNia", "build 9");
            File.WriteAllText(install + "/computed_hash.json", """{ "Version": "8.0.0", "TotalSize": 0, "ComputedHashes": {} }""");

            Assert.True(await download.IsUpdateAvailable(own, install));

            await Backend.DownloadAsync(own, true, false, install, update);

            DownloadTests.AssertHoldsServedFiles(served, update, Newtonsoft.Json.JsonConvert
                .DeserializeObject<HashComputer.Backend.Entities.ComputedHashJson>(File.ReadAllText(install + "/computed_hash.json")));
            Assert.False(await download.IsUpdateAvailable(own, install));
        }
        finally
        {
            // While v9 is served, a main page shown by another test would update the program and end it.
            Directory.Delete(build, true);
            Directory.Delete(install, true);
        }
    }
}
