using Avalonia.Headless.XUnit;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.Services;
using GalnoNia.Backend.Utils;
using GalnoNia.Native.DataHolders;
using Xunit;

namespace GalnoNia.Tests.Backend;

public class CatalogueTests
{
    [AvaloniaFact]
    public async Task ProductsComeWithPlatformFlagAndDescriptionTag()
    {
        await TestApp.StartAsync();

        var products = await TestApp.Resolve<IAppService>().ReadAppsTaskAsync();

        var demo = products.Single(x => x.Name == "GalnoNiaDemo");
        Assert.True(demo.IsSupportedOnThePlatform);
        Assert.Equal(new[] { PlatformType.Linux, PlatformType.LinuxArm64 }, demo.SupportedOs);
        Assert.Equal("Server.Product.Demo.Description", demo.SmallDescriptionTag);
        Assert.Equal("Server.Product.Studio.Description", products.Single(x => x.Name == "GalnoNiaStudio").SmallDescriptionTag);
    }

    [AvaloniaFact]
    public async Task ActivationIsOnlySkippedForProductsThatNeedNone()
    {
        await TestApp.StartAsync();
        var products = await TestApp.Resolve<IAppService>().ReadAppsTaskAsync();
        var licence = TestApp.Resolve<IAppLicenseService>();
        var studio = products.Single(x => x.Name == "GalnoNiaStudio");

        Assert.False(await licence.TryActivateApp(studio, "AAAA-BBBB-CCCC"));
        Assert.Equal(IsAppActivatedResult.NotActivated, await licence.IsAppActivated(studio, AppLicenseService.ACCESS_TYPE_NONE));
        Assert.Equal(IsAppActivatedResult.NoNeedToActivate,
            await licence.IsAppActivated(products.Single(x => x.Name == "GalnoNiaDemo"), AppLicenseService.ACCESS_TYPE_NONE));
    }

    /// <summary>
    /// The server answers 500 while apps.json cannot be read (a dangling link); the catalogue is then
    /// empty, not kept, and read again on the next call — here with the demo listed for Windows only.
    /// </summary>
    [AvaloniaFact]
    public async Task AFailedCatalogueReadGivesAnEmptyListAndIsReadAgain()
    {
        await TestApp.StartAsync();
        var apps = Path.Combine(TestServer.Data, "apps.json");
        var saved = apps + ".saved";
        var appService = TestApp.Resolve<AppService>(); // a fresh instance, joined as the container joins the singleton
        File.Move(apps, saved);
        try
        {
            File.CreateSymbolicLink(apps, Path.Combine(TestServer.Data, "missing.json"));
            Assert.Empty(await appService.ReadAppsTaskAsync());

            File.Delete(apps);
            File.Copy(saved, apps);
            using (Backend.ServeFile("supportedAppOs.json", """[{ "Id": 1, "AppId": 2, "OsId": 1 }]"""))
            {
                var demo = (await appService.ReadAppsTaskAsync()).Single(x => x.Name == "GalnoNiaDemo");
                Assert.False(demo.IsSupportedOnThePlatform);
            }
        }
        finally
        {
            File.Delete(apps);
            File.Move(saved, apps);
        }
    }

    [AvaloniaFact]
    public async Task ADocWithAnUnknownLanguageLoadsWithoutAnIcon()
    {
        await TestApp.StartAsync();
        using var served = Backend.ServeFile("documentation.json", """
            [{ "Id": 1, "AppId": 2, "ProgLangId": 1, "DocsLink": "a" }, { "Id": 9, "AppId": 2, "ProgLangId": 99, "DocsLink": "b" }]
            """);

        var docs = await TestApp.Resolve<DocumentationService>().ReadDocumentationsTaskAsync(); // a fresh instance

        Assert.Null(docs.Single(x => x.Id == 9).ProgLang);
        Assert.True(await TestApp.Until(() => docs.Single(x => x.Id == 1).ProgLang.Image != null), "no icon");
    }

    /// <summary>
    /// The connection state flips on the pool thread that ran the check; the UI thread, busy here,
    /// hears of it later instead of being waited for while the connection lock is held.
    /// </summary>
    [AvaloniaFact]
    public async Task AConnectionCheckOnAPoolThreadDoesNotWaitForTheUiThread()
    {
        await TestApp.StartAsync();
        var web = TestApp.Resolve<WebService>(); // a fresh instance, offline until checked

        var check = Task.Run(web.CheckInternetConnection);

        Assert.True(check.Wait(TimeSpan.FromSeconds(10)), "the check waited for the UI thread");
        Assert.True(web.HasInternetConnection);
    }

    [Fact]
    public void GenericTypesAreParsedFromJson()
    {
        Assert.Equal([1, 2], JsonHelper.SmartParse<List<int>>("[1, 2]"));
    }

    [Fact]
    public void QueryStringSkipsNullValues()
    {
        var url = CommonHelper.GetUriWithQueryString("http://host/api/x",
            new Dictionary<string, string> { ["a"] = null, ["b"] = "2", ["c"] = null, ["d"] = "1" });

        Assert.Equal("http://host/api/x?b=2&d=1", url);
    }
}
