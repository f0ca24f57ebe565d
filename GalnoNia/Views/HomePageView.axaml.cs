/*
 * Avalonia user control serving as the home view through IHomeView.
 */
using Avalonia.Controls;
using GalnoNia.Interfaces;

namespace GalnoNia.Views;

public partial class HomePageView : UserControl, IHomeView
{
    public HomePageView()
    {
        // Loads the paired XAML layout before the control is used.
        InitializeComponent();
    }
}
