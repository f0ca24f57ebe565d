/*
 * Keeps the home page's two regions filled. The upper region gets the carousel view, and the lower
 * region switches between the products, docs and additions views as SelectedTabIndex changes. The
 * constructor's subscription drives that switch, and OnViewReady applies the current tab once, so
 * the lower region is filled before any change.
 */
using System;
using System.Linq;
using Hypocrite.Core.Extensions;
using Hypocrite.Core.Mvvm.Attributes;
using Hypocrite.Extensions;
using Hypocrite.Mvvm;
using GalnoNia.Interfaces.Home;

namespace GalnoNia.ViewModels
{
    public class HomePageViewModel : ViewModelBase, IDisposable
    {
        private IDisposable _selectedTabIndexSubscription;
        
        [Notify] public int SelectedTabIndex { get; set; }

        public HomePageViewModel()
        {
            _selectedTabIndexSubscription = this
                .WhenPropertyChanged(x => x.SelectedTabIndex)
                .Subscribe(ChangeRegionContent);
        }

        public override void OnViewReady()
        {
            base.OnViewReady();
            
            if (Avalonia.Controls.Design.IsDesignMode)
                return;
            
            // Navigates the carousel only while the region holds no views, so repeated view-ready
            // calls do not add it again.
            if (RegionManager.Regions["HomeUpperRegion"].Views.Count() == 0)
            {
                RegionManager.RequestNavigate<ICarouselView>("HomeUpperRegion");
            }

            ChangeRegionContent(SelectedTabIndex);
        }

        private void ChangeRegionContent(int num)
        {
            // Indexes other than 0, 1 and 2 leave the lower region unchanged.
            switch (num)
            {
                case 0:
                    RegionManager.RequestNavigate<IProductsView>("HomeLowerRegion");
                    break;
                case 1:
                    RegionManager.RequestNavigate<IDocsView>("HomeLowerRegion");
                    break;
                case 2:
                    RegionManager.RequestNavigate<IAdditionsView>("HomeLowerRegion");
                    break;
            }
        }

        public void Dispose()
        {
            _selectedTabIndexSubscription?.Dispose();
        }
    }
}
