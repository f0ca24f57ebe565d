using Avalonia;
using Avalonia.Headless.XUnit;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Styling;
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
            // System takes the platform's variant (light under the headless platform). It comes first:
            // a new page starts at Dark, so choosing Dark first would change nothing.
            page.SelectedTheme = Theme.System;
            var platformDark = Application.Current!.PlatformSettings?.GetColorValues().ThemeVariant == PlatformThemeVariant.Dark;
            Assert.Equal(ThemeVariant.Default, Application.Current.RequestedThemeVariant);
            Assert.Equal(platformDark ? Dark : Light, PrimaryColour());
            Assert.Equal(Theme.System, (await RestartedSettings()).GetAppTheme());

            page.SelectedTheme = Theme.Dark;
            Assert.Equal(Dark, PrimaryColour());
            Assert.Equal(Theme.Dark, (await RestartedSettings()).GetAppTheme());
        }
        finally
        {
            page.SelectedTheme = before;
            page.Dispose();
        }
    }

    private static readonly Color Light = Color.Parse("#FFFFFF"), Dark = Color.Parse("#1B1C1F");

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
