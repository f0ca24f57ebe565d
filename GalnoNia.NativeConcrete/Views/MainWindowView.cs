using Avalonia;
using Avalonia.Controls;
using Hypocrite.Core.Container;
using Hypocrite.Core.Interfaces.Presentation;
using Hypocrite.Core.Utils.Settings;

namespace GalnoNia.CommonDesktop.Views;

/// <summary>
/// The program's main window. It has no content of its own: the main module puts the main page
/// into it.
/// </summary>
public class MainWindowView : Window, IBaseWindow
{
    private BaseWindowSettings _windowSettings;

    public MainWindowView()
    {
        Width = 1280;
        Height = 800;
        MinWidth = 1000;
        MinHeight = 650;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
    }

    /// <summary>
    /// The title follows the product name of the registered window settings.
    /// </summary>
    [Injection]
    public BaseWindowSettings WindowSettings
    {
        get => _windowSettings;
        set
        {
            _windowSettings = value;
            Title = value?.ProductName;
        }
    }
}
