using Avalonia.Controls;
using Hypocrite.Core.Interfaces.Presentation;
using Prism.Ioc;
using Prism.Modularity;
using GalnoNia.Interfaces;
using GalnoNia.Interfaces.Home;
using GalnoNia.Interfaces.Settings;
using GalnoNia.Views;
using GalnoNia.Views.DialogViews;
using GalnoNia.Views.HomeViews;
using GalnoNia.Views.SettingsViews;

namespace GalnoNia.Modules
{
    /// <summary>
    /// Registers the pages for region navigation by their interfaces and the dialogs, and puts the
    /// main page into the main window.
    /// </summary>
    public class MainModule : IModule
    {
        /// <summary>
        /// Prism's Register is transient, so each resolve builds a new view. Pages are keyed by
        /// their interfaces for region navigation.
        /// </summary>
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

            // The dialog service builds each dialog view through the container.
            containerRegistry.Register<ConfirmDialogView, ConfirmDialogView>();
            containerRegistry.Register<EditEmailDialogView, EditEmailDialogView>();
            containerRegistry.Register<EditPasswordDialogView, EditPasswordDialogView>();
            containerRegistry.Register<EnterAccessKeyDialogView, EnterAccessKeyDialogView>();
            containerRegistry.Register<EnterKeyDialogView, EnterKeyDialogView>();
            containerRegistry.Register<InputDialogView, InputDialogView>();
            containerRegistry.Register<LoginDialogView, LoginDialogView>();
            containerRegistry.Register<MessageDialogView, MessageDialogView>();
            containerRegistry.Register<ParentManageDialogView, ParentManageDialogView>();
            containerRegistry.Register<RegisterDialogView, RegisterDialogView>();
            containerRegistry.Register<ResetPasswordDialogView, ResetPasswordDialogView>();
            containerRegistry.Register<SparkleDownloadProgressView, SparkleDownloadProgressView>();
        }

        /// <summary>
        /// If the resolved IBaseWindow is not an Avalonia Window, nothing is placed and no error is
        /// raised. IBaseWindow must already be registered when this module initialises.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
            if (containerProvider.Resolve<IBaseWindow>() is Window window)
            {
                // IMainView is transient, so this creates the one MainPageView the window shows.
                window.Content = containerProvider.Resolve<IMainView>();
            }
        }
    }
}
