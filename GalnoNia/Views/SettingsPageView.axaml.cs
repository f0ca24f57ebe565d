/*
 * Avalonia settings page control that builds its markup-defined layout when constructed.
 */
using Avalonia.Controls;
using GalnoNia.Interfaces;

namespace GalnoNia.Views
{
    public partial class SettingsPageView : UserControl, ISettingsView
    {
        public SettingsPageView()
        {
            InitializeComponent();
        }
    }
}
