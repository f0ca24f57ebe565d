/*
 * Avalonia user-control code-behind whose constructor builds the control from its markup.
 */
namespace GalnoNia.Views.DialogViews;

using Avalonia.Controls;

public partial class EditPasswordDialogView : UserControl
{
    public EditPasswordDialogView()
    {
        // Loads the paired AXAML markup; named controls exist only afterwards.
        this.InitializeComponent();
    }
}
