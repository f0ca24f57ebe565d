/*
 * Avalonia user control whose code-behind only loads its XAML-defined layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalnoNia.Views.DialogViews;

public partial class EditEmailDialogView : UserControl
{
    public EditEmailDialogView()
    {
        InitializeComponent();
    }
}
