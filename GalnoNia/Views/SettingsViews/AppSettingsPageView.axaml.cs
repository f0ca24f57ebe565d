/*
 * Avalonia user control behind the app settings page, also typed as IAppSettingsView.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using GalnoNia.Interfaces.Settings;
using GalnoNia.ViewModels.SettingsViewModels;

namespace GalnoNia.Views.SettingsViews;

public partial class AppSettingsPageView : UserControl, IAppSettingsView
{
    public AppSettingsPageView()
    {
        // Loads the paired XAML; its named controls exist only after this call.
        InitializeComponent();
    }
}
