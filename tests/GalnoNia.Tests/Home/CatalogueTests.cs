using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using Hypocrite.Localization;
using Prism.Ioc;
using Prism.Regions;
using GalnoNia.Tests.Start;
using GalnoNia.ViewModels.HomeViewModels;
using GalnoNia.Views.HomeViews;
using Xunit;

namespace GalnoNia.Tests.Home;

/// <summary>
/// Adverts, docs and add-ons as the Home tab shows them. Links open through PlatformUtils.OpenLink,
/// which runs xdg-open on Linux: the tests put a recording xdg-open first on PATH, so no browser starts.
/// </summary>
public class CatalogueTests
{
    [AvaloniaFact]
    public async Task DocsTabListsEntriesWithLanguageAndOpensTheirLinks()
    {
        // Index 1 is the docs tab; finally goes back to tab 0 so later tests start on the products
        // tab.
        var docs = (DocsPageViewModel)(await AppStart.HomeTabAsync<DocsPageView>(1)).DataContext;
        try
        {
            // The entries and their images arrive in separate asynchronous steps, so both are
            // polled.
            Assert.True(await TestApp.Until(() => docs.Docs.Count == 3 && docs.Docs.All(d => d.ProgLang?.Image != null)), "no docs");
            Assert.All(docs.Docs, d => Assert.True(d.ProgLang.Name != null && d.App?.TitleName != null));
            Assert.Equal(docs.Docs[0].DocsLink, await OpenedLinkAsync(() => docs.GoByLinkCommand.Execute(docs.Docs[0])));
        }
        finally { await AppStart.HomeTabAsync<ProductsPageView>(0); }
    }

    [AvaloniaFact]
    public async Task AddOnsTabListsEntriesWithImageAndOpensTheirLinks()
    {
        var addOns = (AdditionsPageViewModel)(await AppStart.HomeTabAsync<AdditionsPageView>(2)).DataContext;
        try
        {
            Assert.True(await TestApp.Until(() => addOns.Additions.Count == 2 && addOns.Additions.All(a => a.Image != null)), "no add-ons");
            Assert.Equal(addOns.Additions[1].DownloadLink, await OpenedLinkAsync(() => addOns.GoByLinkCommand.Execute(addOns.Additions[1])));
        }
        finally { await AppStart.HomeTabAsync<ProductsPageView>(0); }
    }

    [AvaloniaFact]
    public async Task CarouselShowsAdvertsMovesAndItsButtonOpensTheLinkAndWritesTheLog()
    {
        await AppStart.MainWindowAsync();
        var region = TestApp.Container.Resolve<IRegionManager>().Regions["HomeUpperRegion"];
        CarouselPageView view = null;
        Assert.True(await TestApp.Until(() => (view = region.Views.OfType<CarouselPageView>().FirstOrDefault()) != null), "no carousel");
        var carousel = (CarouselPageViewModel)view.DataContext;
        var slides = view.GetVisualDescendants().OfType<Carousel>().Single();

        Assert.True(await TestApp.Until(() => carousel.Advertising.Count == 3 && carousel.Advertising.All(a => a.Image != null && a.Logo != null)), "no adverts");
        // If a tag has no translation, the ?? makes both sides equal and the assertion fails.
        Assert.All(carousel.Advertising, a => Assert.NotEqual(a.DescriptionTag, LocalizationManager.GetValue(a.DescriptionTag) ?? a.DescriptionTag));
        Assert.All(carousel.Advertising, a => Assert.NotEqual(a.ButtonTextTag, LocalizationManager.GetValue(a.ButtonTextTag) ?? a.ButtonTextTag));
        // Moves wrap around; the view also moves right by itself every 7 seconds.
        Assert.True(await TestApp.Until(() => !carousel.AreMoveButtonsDisabled && slides.SelectedIndex >= 0, 10), "no slide shown");
        var shown = slides.SelectedIndex;
        carousel.MoveLeftCommand.Execute(null);
        // The move buttons stay disabled while a move runs; the next move waits until they are
        // enabled again.
        Assert.True(carousel.AreMoveButtonsDisabled);
        // One step left with wrap-around over three slides, so from slide 0 it lands on slide 2.
        Assert.Equal((shown + 2) % 3, slides.SelectedIndex);
        Assert.True(await TestApp.Until(() => !carousel.AreMoveButtonsDisabled, 5), "the move did not end");
        carousel.MoveRightCommand.Execute(null);
        Assert.Equal(shown, slides.SelectedIndex);
        Assert.True(await TestApp.Until(() => !carousel.AreMoveButtonsDisabled, 5), "the move did not end");

        var ad = carousel.Advertising[1];
        Assert.Equal(ad.ButtonLink, await OpenedLinkAsync(() => ad.GoByLinkCommand.Execute(null)));
        // Log lines are split on ", ", so the exact field advertisingId=<id> must appear in some
        // line.
        Assert.True(await TestApp.Until(() => TestServer.Logs.Any(l => l.Split(", ").Contains($"advertisingId={ad.Id}")), 5), "no advert log");
    }

    /// <summary>The link the action hands to xdg-open (a recording stand-in first on PATH).</summary>
    private static async Task<string> OpenedLinkAsync(Action click)
    {
        // A new temporary folder for each call, deleted in finally.
        var bin = Directory.CreateTempSubdirectory("galnonia-open").FullName;
        var record = Path.Combine(bin, "opened.txt");
        // The script writes its first argument and a newline; the wait below looks for that
        // newline, so a partly written file is not read.
        File.WriteAllText(Path.Combine(bin, "xdg-open"), $"#!/bin/sh\necho \"$1\" > \"{record}\"\n");
        // Without the execute bit, the shell would skip this script and run the system xdg-open.
        File.SetUnixFileMode(Path.Combine(bin, "xdg-open"), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        var path = Environment.GetEnvironmentVariable("PATH");
        // Put in front of PATH so this xdg-open is found first; the old PATH is restored in
        // finally.
        Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
        try
        {
            click();
            Assert.True(await TestApp.Until(() => File.Exists(record) && File.ReadAllText(record).EndsWith('\n'), 5), "no link opened");
            return File.ReadAllText(record).Trim();
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
            Directory.Delete(bin, true);
        }
    }
}
