/*
 * Avalonia user control whose constructor builds its XAML-defined content through
 * InitializeComponent.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalnoNia.Views.DialogViews;

public partial class MessageDialogView : UserControl
{
    public MessageDialogView()
    {
        InitializeComponent();
    }
}
