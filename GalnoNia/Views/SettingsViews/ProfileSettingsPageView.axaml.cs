using Avalonia.Controls;
using GalnoNia.Interfaces.Settings;

namespace GalnoNia.Views.SettingsViews;

public partial class ProfileSettingsPageView : UserControl, IProfileSettingsView
{
    public ProfileSettingsPageView()
    {
        // Loads the markup; Prism's AutoWireViewModel supplies the view model.
        InitializeComponent();
    }
}
