using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Services;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.Backend.Services.Models;
using GalnoNia.Backend.Utils;
using Hypocrite.Core.Interfaces;

namespace GalnoNia.Tests.Backend;

/// <summary>
/// The App's container with the backend started once per App (RegistrationHelper.InitBackendServices),
/// and small aids to leave what a test changed as it was found.
/// </summary>
internal static class Backend
{
    /// <summary>Downloads as the program does: a new DownloadService, then the progress waiter it leaves is removed.</summary>
    public static async Task DownloadAsync(Product product, bool isUpdate, bool checkRealFiles, string dir, string outDir)
    {
        await TestApp.Resolve<DownloadService>().DownloadApp(product, isUpdate, checkRealFiles, dir, outDir, null, CancellationToken.None);
        TestApp.Resolve<IWindowProgressService>().RemoveWaiter();
    }

    /// <summary>Keeps the settings' product entries; dispose puts them back and saves.</summary>
    public static IDisposable KeepProductEntries()
    {
        var settings = TestApp.Resolve<ISettingsService>();
        var kept = settings.GetJsonProducts().ToList();
        return new Restore(() =>
        {
            var products = settings.GetJsonProducts();
            products.Clear();
            products.AddRange(kept);
            settings.SaveSettings();
        });
    }

    /// <summary>Writes a server data file; dispose puts back its old content (or deletes it).</summary>
    public static IDisposable ServeFile(string relativePath, string content)
    {
        var path = Path.Combine(TestServer.Data, relativePath);
        var old = File.Exists(path) ? File.ReadAllText(path) : null;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, content);
        return new Restore(() =>
        {
            if (old == null) File.Delete(path);
            else File.WriteAllText(path, old);
        });
    }

    private sealed class Restore(Action undo) : IDisposable
    {
        public void Dispose() => undo();
    }
}
