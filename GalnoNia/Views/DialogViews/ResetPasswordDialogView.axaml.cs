/*
 * Code-behind for an Avalonia user control whose constructor only loads its XAML layout.
 */
using Avalonia.Controls;

namespace GalnoNia.Views.DialogViews;

public partial class ResetPasswordDialogView : UserControl
{
    public ResetPasswordDialogView()
    {
        InitializeComponent();
    }
}
