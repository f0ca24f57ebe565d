/*
 * Avalonia user control whose constructor only loads its paired XAML layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalnoNia.Views.DialogViews;

public partial class EnterAccessKeyDialogView : UserControl
{
    public EnterAccessKeyDialogView()
    {
        // Must run before use so controls declared in the XAML exist.
        this.InitializeComponent();
    }
}
