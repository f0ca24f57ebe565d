/*
 * Avalonia user control whose constructor loads its layout from paired XAML markup.
 */
using Avalonia.Controls;

namespace GalnoNia.Views.DialogViews;

public partial class LoginDialogView : UserControl
{
    public LoginDialogView()
    {
        // Loads the markup; named child controls are unavailable before this call.
        InitializeComponent();
    }
}
