using Avalonia.Controls;
using GalnoNia.Interfaces.Home;

namespace GalnoNia.Views.HomeViews;

public partial class DocsPageView : UserControl, IDocsView
{
    public DocsPageView()
    {
        // Loads the markup; Prism's AutoWireViewModel supplies the view model.
        InitializeComponent();
    }
}
