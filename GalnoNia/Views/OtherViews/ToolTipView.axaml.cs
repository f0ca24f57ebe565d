using Avalonia.Controls;

namespace GalnoNia.Views.OtherViews;

public partial class ToolTipView : UserControl
{
    public ToolTipView()
    {
        // Loads the matching XAML; without this call, the control stays empty.
        InitializeComponent();
    }
}
