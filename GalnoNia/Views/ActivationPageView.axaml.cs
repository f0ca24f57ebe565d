using Avalonia.Controls;
using Prism.Mvvm;
using GalnoNia.Interfaces;

namespace GalnoNia.Views;

public partial class ActivationPageView : UserControl, IActivationView
{
    /// <summary>
    /// Prism's AutoWireViewModel in the XAML attaches the view model.
    /// </summary>
    public ActivationPageView()
    {
        // Loads the XAML; without it the page stays empty.
        InitializeComponent();
    }
}
