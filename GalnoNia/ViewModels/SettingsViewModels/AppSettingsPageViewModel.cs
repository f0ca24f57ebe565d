/*
 * Binds language and theme pickers to the settings service. Each selection change is observed
 * through a subscription made in the constructor, then stored and saved at once. A language change
 * also rebuilds the theme list from every Theme enum value. On view ready the stored language is
 * selected first, then the matching stored theme is picked from the theme list.
 */
using Hypocrite.Core.Container;
using Hypocrite.Core.Extensions;
using Hypocrite.Core.Localization;
using Hypocrite.Core.Mvvm.Attributes;
using Hypocrite.Mvvm;
using GalnoNia.Backend.DataHolders;
using GalnoNia.Backend.Services.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GalnoNia.ViewModels.SettingsViewModels;

public class AppSettingsPageViewModel : ViewModelBase, IDisposable
{
    private IDisposable? _selectedLanguageSubscription;
    private IDisposable? _selectedThemeSubscription;

    [Injection]
    private ISettingsService SettingsService { get; set; }

    /// <summary>
    /// The language list comes from static app data, not from the settings service.
    /// </summary>
    public IEnumerable<Language> AvailableLanguages => AppStaticData.AvailableLanguages;

    [Notify]
    public IEnumerable<Theme> AvailableThemes { get; set; }

    [Notify]
    public Language SelectedLanguage { get; set; }

    [Notify]
    public Theme SelectedTheme { get; set; }

    public AppSettingsPageViewModel()
    {
        _selectedLanguageSubscription = this.WhenPropertyChanged(x => x.SelectedLanguage)
            .Subscribe(OnSelectedLanguageChanged);

        _selectedThemeSubscription = this.WhenPropertyChanged(x => x.SelectedTheme)
            .Subscribe(OnSelectedThemeChanged);
    }

    public override void OnViewReady()
    {
        base.OnViewReady();

        SelectedLanguage = SettingsService.GetAppLanguage();
        // The theme list is filled by OnSelectedLanguageChanged, so the language is set first.
        // Raising SelectedTheme again lets the picker reselect after its items changed.
        SelectedTheme = AvailableThemes.FirstOrDefault(x => x == SettingsService.GetAppTheme());

        RaisePropertyChanged(nameof(SelectedTheme));
    }

    private void OnSelectedLanguageChanged(Language language)
    {
        SettingsService.SetAppLanguage(language);
        SettingsService.SaveSettings();

        // A new sequence is assigned on every language change, so the theme items are re-read
        // after the language switches.
        AvailableThemes = Enum.GetValues(typeof(Theme)).Cast<Theme>();
    }

    private void OnSelectedThemeChanged(Theme theme)
    {
        SettingsService.SetAppTheme(theme);
        SettingsService.SaveSettings();
    }

    public void Dispose()
    {
        // Disposing the subscriptions stops further saves on selection changes.
        _selectedLanguageSubscription?.Dispose();
        _selectedThemeSubscription?.Dispose();
    }
}
