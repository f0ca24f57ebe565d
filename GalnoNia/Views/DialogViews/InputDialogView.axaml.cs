/*
 * Avalonia user control code-behind whose constructor only loads its XAML markup, adding no
 * behaviour of its own.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Styling;
using Hypocrite.Localization;
using Prism.Mvvm;
using GalnoNia.Views.OtherViews;

// ReSharper disable All

namespace GalnoNia.Views.DialogViews;

public partial class InputDialogView : UserControl
{
    public InputDialogView()
    {
        // Loads the markup; named child controls are unavailable until this call has run.
        this.InitializeComponent();
    }
}
