/*
 * Avalonia user control acting as IProductsView; its layout comes entirely from the paired markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Threading;
using GalnoNia.Interfaces.Home;
using GalnoNia.ViewModels.HomeViewModels;

namespace GalnoNia.Views.HomeViews;

public partial class ProductsPageView : UserControl, IProductsView {
    public ProductsPageView() {
        // Loads the markup-declared controls; named elements exist only after this call.
        InitializeComponent();
    }
}
