using Avalonia.Controls;

namespace GalnoNia.Views.DialogViews;

public partial class RegisterDialogView : UserControl
{
    public RegisterDialogView()
    {
        // Loads the markup; Prism's AutoWireViewModel supplies the view model.
        InitializeComponent();
    }
}
