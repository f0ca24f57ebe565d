using Avalonia.Headless.XUnit;
using Hypocrite.Core.Interfaces.Presentation;
using Prism.Ioc;
using Prism.Regions;
using GalnoNia.ViewModels;
using GalnoNia.Views;
using Xunit;

namespace GalnoNia.Tests.Start;

public class StartTests
{
    /// <summary>Issue 8: loading window, then the main window with its three tabs filled.</summary>
    [AvaloniaFact]
    public async Task StartShowsMainPageWithItsThreeRegionsFilled()
    {
        var window = await AppStart.MainWindowAsync();
        var regions = TestApp.Container.Resolve<IRegionManager>().Regions;

        // The regions fill after the window is shown, so they are polled.
        Assert.True(await TestApp.Until(() =>
            regions["HomeRegion"].Views.OfType<HomePageView>().Any()
            && regions["SettingsRegion"].Views.OfType<SettingsPageView>().Any()
            && regions["ActivationRegion"].Views.OfType<ActivationPageView>().Any()), "the regions did not fill");
        Assert.IsType<MainPageView>(window.Content);
        var loading = (LoadingWindowView)TestApp.Container.Resolve<IPreviewWindow>();
        // A precision of 1 compares the two values rounded to one decimal place.
        Assert.Equal(90, ((LoadingWindowViewModel)loading.DataContext).ProgressValue, 1);
    }
}
