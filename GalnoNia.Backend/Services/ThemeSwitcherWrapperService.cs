using Avalonia;
using Avalonia.Platform;
using Avalonia.Styling;
using Hypocrite.Core.Container;
using Hypocrite.Core.Services;
using GalnoNia.Backend.DataHolders;
using GalnoNia.Backend.Services.Interfaces;

namespace GalnoNia.Backend.Services;

public class ThemeSwitcherWrapperService : IThemeSwitcherWrapperService
{
    /// <summary>
    /// Ensures the platform handler is attached only once, however often ChangeTheme runs.
    /// </summary>
    private bool _followsPlatform;

    [Injection]
    private IThemeSwitcherService<Theme> ThemeSwitcherService { get; set; }

    public Theme CurrentTheme { get; private set; } = Theme.System;

    public void ChangeTheme(Theme theme)
    {
        CurrentTheme = theme;

        var application = Application.Current;
        if (application != null)
        {
            application.RequestedThemeVariant = theme switch
            {
                Theme.Dark => ThemeVariant.Dark,
                Theme.Light => ThemeVariant.Light,
                _ => ThemeVariant.Default
            };

            // Theme.System has no dictionary of its own: it follows the platform, now and on
            // each later change of the platform's colours.
            if (!_followsPlatform && application.PlatformSettings != null)
            {
                application.PlatformSettings.ColorValuesChanged += OnPlatformColorValuesChanged;
                _followsPlatform = true;
            }
        }

        // System is resolved from the platform. Anything but Dark, including missing platform
        // settings, gives Light.
        ThemeSwitcherService.ChangeTheme(theme == Theme.System ? GetPlatformTheme() : theme);
    }

    private void OnPlatformColorValuesChanged(object sender, PlatformColorValues e)
    {
        // An explicit Light or Dark choice ignores platform changes.
        if (CurrentTheme == Theme.System)
            ChangeTheme(Theme.System);
    }

    private static Theme GetPlatformTheme()
    {
        var variant = Application.Current?.PlatformSettings?.GetColorValues().ThemeVariant;
        return variant == PlatformThemeVariant.Dark ? Theme.Dark : Theme.Light;
    }
}
