using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalnoNia.Views.DialogViews;

public class EditEmailDialogView : UserControl
{
    public EditEmailDialogView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Passing false skips loading the markup, so the dialog stays empty.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
