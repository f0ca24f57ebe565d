/*
 * Avalonia user control whose constructor only loads its markup.
 */
using Avalonia.Controls;

namespace GalnoNia.Views.DialogViews;

public partial class ConfirmDialogView : UserControl
{
    public ConfirmDialogView()
    {
        // Builds the child controls declared in the paired XAML.
        InitializeComponent();
    }

}
