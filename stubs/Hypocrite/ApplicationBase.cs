// Stands in for Hypocrite's application base: container, modules, view model wiring, preview then main window.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using Hypocrite.Core.Container;
using Hypocrite.Core.Container.Interfaces;
using Hypocrite.Core.Events;
using Hypocrite.Core.Interfaces;
using Hypocrite.Core.Interfaces.Presentation;
using Hypocrite.Core.Utils.Settings;
using Hypocrite.Services;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Hypocrite.Mvvm
{
    /// <summary>
    /// Initialize builds the container (with IContainerProvider, IContainerRegistry, ILightContainer,
    /// IEventAggregator, IRegionManager, IDialogService, IViewModelResolverService), calls RegisterTypes
    /// and ConfigureModuleCatalog, then each module's RegisterTypes and OnInitialized. At framework
    /// start the shell from CreateShell becomes the desktop main window: the IPreviewWindow when one is
    /// registered; on PreviewDoneEvent the IBaseWindow becomes the main window and is shown (before
    /// the preview window closes).
    /// </summary>
    public abstract class ApplicationBase : Application
    {
        private LightContainer _container;

        public IContainerProvider Container => _container;

        public override void Initialize()
        {
            base.Initialize();

            _container = new LightContainer();
            _container.RegisterInstance<IContainerProvider>(_container);
            _container.RegisterInstance<IContainerRegistry>(_container);
            _container.RegisterInstance<ILightContainer>(_container);
            _container.RegisterSingleton<IEventAggregator, EventAggregator>();
            _container.RegisterSingleton<IRegionManager, RegionManager>();
            _container.RegisterSingleton<IDialogService, DialogService>();
            _container.RegisterSingleton<IViewModelResolverService, ViewModelResolverService>();

            ViewModelLocator.ViewModelFactory = CreateViewModel;

            RegisterTypes(_container);

            var catalog = new ModuleCatalog();
            ConfigureModuleCatalog(catalog);
            var modules = catalog.Modules
                .Select(m => (IModule)_container.Resolve(m.Type))
                .ToList();
            foreach (var module in modules)
                module.RegisterTypes(_container);
            foreach (var module in modules)
                module.OnInitialized(_container);
        }

        protected virtual void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
        }

        /// <summary>The first window: the IPreviewWindow if registered, else the IBaseWindow.</summary>
        protected virtual AvaloniaObject CreateShell() =>
            _container.IsRegistered(typeof(IPreviewWindow))
                ? _container.Resolve<IPreviewWindow>() as AvaloniaObject
                : _container.Resolve<IBaseWindow>() as AvaloniaObject;

        public override void OnFrameworkInitializationCompleted()
        {
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                var previewDone = _container.Resolve<IEventAggregator>().GetEvent<PreviewDoneEvent>();
                Action onPreviewDone = null;
                onPreviewDone = () =>
                {
                    previewDone.Unsubscribe(onPreviewDone);
                    if (Dispatcher.UIThread.CheckAccess())
                        ShowBaseWindow(desktop);
                    else
                        Dispatcher.UIThread.Invoke(() => ShowBaseWindow(desktop));
                };
                previewDone.Subscribe(onPreviewDone);

                var shell = CreateShell();
                if (shell is not IPreviewWindow)
                    previewDone.Unsubscribe(onPreviewDone);
                if (shell is Window window)
                    desktop.MainWindow = window;
            }

            base.OnFrameworkInitializationCompleted();
        }

        private void ShowBaseWindow(IClassicDesktopStyleApplicationLifetime desktop)
        {
            if (_container.Resolve<IBaseWindow>() is not Window window)
                return;

            desktop.MainWindow = window;
            var settings = _container.Resolve<BaseWindowSettings>();
            if (settings?.SmoothAppear == true)
            {
                // Fades in over 300 ms, by the clock, however often the timer ticks.
                window.Opacity = 0;
                var clock = System.Diagnostics.Stopwatch.StartNew();
                var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(15) };
                timer.Tick += (_, _) =>
                {
                    window.Opacity = Math.Min(1, clock.ElapsedMilliseconds / 300.0);
                    if (window.Opacity >= 1)
                        timer.Stop();
                };
                timer.Start();
            }

            window.Show();
        }

        /// <summary>ViewModelLocator's factory: the view model type by the resolver's naming rule, made by the container.</summary>
        private object CreateViewModel(object view)
        {
            var viewModelType = _container.Resolve<IViewModelResolverService>().ResolveViewModelType(view.GetType());
            if (viewModelType == null)
                return null;

            var viewModel = _container.Resolve(viewModelType);
            if (viewModel is ViewModelBase viewModelBase && view is Control control)
                viewModelBase.SetView(control);
            return viewModel;
        }
    }
}
