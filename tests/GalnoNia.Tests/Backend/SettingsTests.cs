using Avalonia.Headless.XUnit;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.DataHolders;
using GalnoNia.Backend.Services;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.Native.Utils;
using Xunit;

namespace GalnoNia.Tests.Backend;

public class SettingsTests
{
    [AvaloniaFact]
    public async Task SavedSettingsAreReadBackFromTheFile()
    {
        await TestApp.StartAsync();
        var settings = TestApp.Resolve<ISettingsService>();
        var language = settings.GetAppLanguage();
        var theme = settings.GetAppTheme();
        // These fields are compared after reading back; PathToFolder comes from the second
        // argument to AddProduct.
        var product = new Product { Id = 991, Name = "Saved", TitleName = "Saved app", ExecPath = "/saved", IsVisible = "t" };
        using var entries = Backend.KeepProductEntries();
        try
        {
            settings.SetAppLanguage(AppStaticData.AvailableLanguages.Single(x => x.Name == "ja"));
            settings.SetAppTheme(Theme.Dark);
            settings.AddProduct(product, "/opt/saved");
            // Saved so that the fresh instance below reads these values from the file, not from
            // memory.
            settings.SaveSettings();

            var read = TestApp.Resolve<SettingsService>(); // a fresh instance reading the same file
            await read.InitTaskAsync();

            Assert.Equal("ja", read.GetAppLanguage().Name);
            Assert.Equal(Theme.Dark, read.GetAppTheme());
            var entry = read.GetJsonProduct(product);
            Assert.Equal(("Saved", "Saved app", "/saved", "/opt/saved"), (entry.Name, entry.TitleName, entry.ExecPath, entry.PathToFolder));

            // A file that names only some settings keeps the defaults for the rest.
            File.WriteAllText(Path.Combine(PlatformUtils.GetApplicationDataFolder(), "SoftHubSettings", "SoftHubStaticSettings.shs"), """{ "AppLanguage": "ja" }""");
            // Reading again replaces the values loaded earlier with those in the rewritten file.
            await read.InitTaskAsync();
            Assert.Equal(("ja", Theme.System), (read.GetAppLanguage().Name, read.GetAppTheme()));
        }
        finally
        {
            settings.SetAppLanguage(language);
            settings.SetAppTheme(theme);
        }
    }
}
