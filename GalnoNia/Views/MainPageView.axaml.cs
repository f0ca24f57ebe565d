/*
 * Code-behind for the main page user control, which the app can use through IMainView.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using GalnoNia.Interfaces;
using Prism.Regions;
using Prism.Ioc;

namespace GalnoNia.Views;

public partial class MainPageView : UserControl, IMainView
{
    public MainPageView()
    {
        // Loads the paired AXAML markup that defines this control's content.
        InitializeComponent();
    }
}
