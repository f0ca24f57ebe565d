using Avalonia.Controls;
using GalnoNia.Interfaces.Home;

namespace GalnoNia.Views.HomeViews;

public partial class AdditionsPageView : UserControl, IAdditionsView
{
    public AdditionsPageView()
    {
        // Loads the markup; Prism's AutoWireViewModel supplies the view model.
        InitializeComponent();
    }
}
