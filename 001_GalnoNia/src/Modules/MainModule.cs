using Avalonia.Controls;
using Hypocrite.Core.Interfaces.Presentation;
using Prism.Ioc;
using Prism.Modularity;
using GalnoNia.Interfaces;
using GalnoNia.Interfaces.Home;
using GalnoNia.Interfaces.Settings;
using GalnoNia.Views;
using GalnoNia.Views.HomeViews;
using GalnoNia.Views.SettingsViews;

namespace GalnoNia.Modules
{
    /// <summary>
    /// Registers the pages for region navigation by their interfaces and puts the main page into
    /// the main window.
    /// </summary>
    public class MainModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<IMainView, MainPageView>();
            containerRegistry.Register<IHomeView, HomePageView>();
            containerRegistry.Register<ISettingsView, SettingsPageView>();
            containerRegistry.Register<IActivationView, ActivationPageView>();

            containerRegistry.Register<ICarouselView, CarouselPageView>();
            containerRegistry.Register<IProductsView, ProductsPageView>();
            containerRegistry.Register<IDocsView, DocsPageView>();
            containerRegistry.Register<IAdditionsView, AdditionsPageView>();

            containerRegistry.Register<IProfileSettingsView, ProfileSettingsPageView>();
            containerRegistry.Register<IAppSettingsView, AppSettingsPageView>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            if (containerProvider.Resolve<IBaseWindow>() is Window window)
            {
                window.Content = containerProvider.Resolve<IMainView>();
            }
        }
    }
}
