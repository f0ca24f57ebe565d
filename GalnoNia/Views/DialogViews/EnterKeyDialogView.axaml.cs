/*
 * Avalonia user control code-behind whose constructor only loads the control's XAML-defined layout
 * via InitializeComponent.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Prism.Mvvm;

namespace GalnoNia.Views.DialogViews;

public partial class EnterKeyDialogView : UserControl
{
    public EnterKeyDialogView()
    {
        InitializeComponent();
    }
}
