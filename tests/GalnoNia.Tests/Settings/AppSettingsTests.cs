using Avalonia;
using Avalonia.Headless.XUnit;
using Avalonia.Media;
using GalnoNia.Backend.DataHolders;
using GalnoNia.Backend.Services;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.ViewModels.SettingsViewModels;
using Hypocrite.Localization;
using Xunit;
using static GalnoNia.Tests.Settings.Harness;
using static GalnoNia.Tests.TestApp;

namespace GalnoNia.Tests.Settings;

/// <summary>Language and theme chosen on the app settings page apply at once and come back after a restart.</summary>
public class AppSettingsTests
{
    [AvaloniaFact]
    public async Task ChosenLanguageChangesStringsAtOnceAndIsSaved()
    {
        await StartAsync();
        var before = Resolve<ISettingsService>().GetAppLanguage();
        var page = Resolve<AppSettingsPageViewModel>();
        try
        {
            page.SelectedLanguage = AppStaticData.AvailableLanguages.First(l => l.Name == "ja");
            Assert.Equal("ゲスト", LocalizationManager.GetValue("ProfileSettingsPage.Guest"));
            Assert.Equal("ja", (await RestartedSettings()).GetAppLanguage().Name);

            page.SelectedLanguage = AppStaticData.AvailableLanguages.First(l => l.Name == "en");
            Assert.Equal("Guest", LocalizationManager.GetValue("ProfileSettingsPage.Guest"));
            Assert.Equal("en", (await RestartedSettings()).GetAppLanguage().Name);
        }
        finally
        {
            page.SelectedLanguage = before;
            page.Dispose();
        }
    }

    [AvaloniaFact]
    public async Task ChosenThemeChangesColoursAndIsSaved()
    {
        await StartAsync();
        var before = Resolve<ISettingsService>().GetAppTheme();
        var page = Resolve<AppSettingsPageViewModel>();
        try
        {
            page.SelectedTheme = Theme.Light;
            Assert.Equal(Color.Parse("#FFFFFF"), PrimaryColour());
            Assert.Equal(Theme.Light, (await RestartedSettings()).GetAppTheme());

            page.SelectedTheme = Theme.Dark;
            Assert.Equal(Color.Parse("#1B1C1F"), PrimaryColour());
            Assert.Equal(Theme.Dark, (await RestartedSettings()).GetAppTheme());
        }
        finally
        {
            page.SelectedTheme = before;
            page.Dispose();
        }
    }

    private static Color PrimaryColour()
    {
        var app = Application.Current!;
        Assert.True(app.TryGetResource("PrimaryBrush", app.ActualThemeVariant, out var brush));
        return ((ISolidColorBrush)brush!).Color;
    }

    /// <summary>A settings service as a new start makes it: it reads the saved file.</summary>
    private static async Task<SettingsService> RestartedSettings()
    {
        var settings = Resolve<SettingsService>();
        await settings.InitTaskAsync();
        return settings;
    }
}
