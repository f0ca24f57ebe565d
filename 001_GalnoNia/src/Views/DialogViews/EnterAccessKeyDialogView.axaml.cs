using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalnoNia.Views.DialogViews;

public class EnterAccessKeyDialogView : UserControl
{
    public EnterAccessKeyDialogView()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Passing false skips loading the markup, leaving the view empty.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
