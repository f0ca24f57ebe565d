/*
 * Avalonia user control whose constructor builds its layout from the paired XAML markup.
 */
using Avalonia.Controls;

namespace GalnoNia.Views.DialogViews;

public partial class SparkleDownloadProgressView : UserControl
{
    public SparkleDownloadProgressView()
    {
        InitializeComponent();
    }
}
