/*
 * Avalonia user control whose constructor loads its XAML-defined layout.
 */
using Avalonia.Controls;
using Prism.Mvvm;

namespace GalnoNia.Views.DialogViews;

public partial class ParentManageDialogView : UserControl
{
    public ParentManageDialogView()
    {
        // Must run first so named controls exist before use.
        InitializeComponent();
    }
}
