/*
 * Sets up the desktop application: at startup it names the main thread, loads localization for
 * this assembly and the backend assembly, picks a working directory per operating system, loads
 * the XAML markup and then hands over to the base class. Registration fills the container with
 * logging, window, theme and backend services, plus a management service and platform window from
 * a per-platform factory. The log folder is created before the file logger is registered. The
 * shell is built only after this assembly is known to the view-model resolver, and the main module
 * is added to the module catalog.
 */
using Avalonia;
using Avalonia.Markup.Xaml;
using Hypocrite.Core.Interfaces;
using Hypocrite.Core.Interfaces.Presentation;
using Hypocrite.Core.Logging.Interfaces;
using Hypocrite.Core.Logging.Services;
using Hypocrite.Core.Services;
using Hypocrite.Core.Utils.Settings;
using Hypocrite.Localization;
using Hypocrite.Services;
using Hypocrite.Mvvm;
using Prism.Ioc;
using Prism.Modularity;
using System;
using System.IO;
using GalnoNia.Backend.DataHolders;
using GalnoNia.Backend.Services;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.Backend.Utils;
using GalnoNia.Views;
using GalnoNia.Modules;
using GalnoNia.Native.Interfaces;
using GalnoNia.Native.Utils;
using GalnoNia.NativeConcrete.Utils;
using GalnoNia.Native.DataHolders;
using GalnoNia.Services;

namespace GalnoNia
{
    public class App : ApplicationBase
    {
        /// <summary>
        /// Computed once when the type is first used, so the log path is fixed for the whole run.
        /// </summary>
        private static readonly string logFileFolder = Path.Combine(PlatformUtils.GetApplicationDataFolder(), Constants.SOFTHUB_SETTINGS_FOLDER);
        private static readonly string logFileName = "SoftHub.log";

        public override void Initialize()
        {
            System.Threading.Thread.CurrentThread.Name = "MainThread";
            // The executing assembly is given the list of available languages; the backend
            // assembly is registered with null instead.
            LocalizationManager.InitializeExternal(System.Reflection.Assembly.GetExecutingAssembly(), AppStaticData.AvailableLanguages);
            LocalizationManager.InitializeExternal(System.Reflection.Assembly.Load("GalnoNia.Backend"), null);

            if(PlatformUtils.IsLinux())
            {
                // When running as a snap package, resources and native libraries are taken from the snap's
                // folder; otherwise the standard install folder is used.
                
                if(Directory.Exists(Constants.SOFTHUB_CURRDIR_LINUX_SNAP))
                {
                    // Static flag that the rest of the program can read to know a snap install is
                    // in use.
                    PlatformUtils.IsRunningInsideSnap = true;
                    Environment.CurrentDirectory = Constants.SOFTHUB_CURRDIR_LINUX_SNAP;                    
                }
                else
                {
                    Environment.CurrentDirectory = Constants.SOFTHUB_CURRDIR_LINUX;
                }
            }
            else if(PlatformUtils.IsOSX())
            {
                // Windows is not handled here, so the working directory stays whatever the process
                // started with.
                Environment.CurrentDirectory = Constants.SOFTHUB_CURRDIR_OSX;
            }            
        
            AvaloniaXamlLoader.Load(this);
            
            // Runs after the working directory is set, so anything the base initialization loads
            // by relative path resolves against that folder.
            base.Initialize();
        }

        protected override AvaloniaObject CreateShell()
        {
            // Done before the base call so this assembly is already known to the resolver when the
            // shell is created.
            Container.Resolve<IViewModelResolverService>().RegisterViewModelAssembly(System.Reflection.Assembly.GetExecutingAssembly());            
            return base.CreateShell();
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            base.RegisterTypes(containerRegistry);

            // Must run before the logger below is created, so its file path points into an
            // existing folder.
            CheckForLogPathExistance();
                        
            containerRegistry.RegisterInstance<ILoggingService>(new Log4netLoggingService(Path.Combine(logFileFolder, logFileName)));               

            containerRegistry.RegisterSingleton<IViewModelResolverService, ViewModelResolverService>();
            containerRegistry.RegisterSingleton<IWindowProgressService, WindowProgressService>();
            containerRegistry.RegisterSingleton<IPreviewWindow, LoadingWindowView>();            

            containerRegistry.RegisterInstance<BaseWindowSettings> (new BaseWindowSettings { 
                ProductName = "SoftHub", 
                LogoImage = "avares://GalnoNia/Resources/logo.png",
                SmoothAppear = true, 
                WindowProgressVisibility = Hypocrite.Core.Utils.Visibility.Collapsed
            });

            // The switcher starts on the light theme; each theme maps to its markup resource and
            // is applied through the resource dictionary named here.
            containerRegistry.RegisterInstance<IThemeSwitcherService<Theme>>(new ThemeSwitcherService<Theme>(Theme.Light){
                NameOfDictionary = "ThemeHolder",
                ThemeSources = new System.Collections.Generic.Dictionary<Theme, string> {
                    {Theme.Dark, "avares://GalnoNia/Resources/Themes/DarkTheme.axaml"},
                    {Theme.Light, "avares://GalnoNia/Resources/Themes/LightTheme.axaml"}
                }
            });   
            containerRegistry.RegisterSingleton<IThemeSwitcherWrapperService, ThemeSwitcherWrapperService>();

            RegistrationHelper.RegisterBackendServices(containerRegistry);

            RegisterAppServices(containerRegistry);

            PrepareJitting();                        
        }
        
        private void RegisterAppServices(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IFlyoutService, FlyoutService>();
            containerRegistry.RegisterSingleton<SoftHubUpdater, SoftHubUpdater>();
            
            // Stays null for any platform type not matched in the switch.
            ServiceFactory serviceFactory = null;
            
            switch(PlatformUtils.GetPlatformType ())
            {
                // Each architecture uses the factory of its system.
                case PlatformType.Windows:
                // Windows and Windows32 share one case body, and so do the Linux and macOS variant
                // pairs below.
                case PlatformType.Windows32:
                    serviceFactory = new WinServiceFactory();
                    break;
                
                case PlatformType.Linux:
                case PlatformType.LinuxArm64:
                    serviceFactory = new LinuxServiceFactory();
                    break;
                
                case PlatformType.MacOS:
                case PlatformType.MacOSArm64:
                    serviceFactory = new MacServiceFactory();
                    break;
            }

            // With no factory, neither a management service nor a platform window gets registered.
            if(serviceFactory != null)
            {
                containerRegistry.RegisterInstance<IManagementService>(serviceFactory.GetManagementService());
                serviceFactory.RegisterPlatformWindow(containerRegistry);                
            }
        }

        private void PrepareJitting()
        {
        }

        protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            base.ConfigureModuleCatalog(moduleCatalog);
            // WhenAvailable lets Prism initialize the main module at startup without waiting for
            // an explicit load request.
            moduleCatalog.AddModule<MainModule>(InitializationMode.WhenAvailable);            
        }

        private void CheckForLogPathExistance()
        {
            // The existence check means a folder left by an earlier run is reused as it is.
            if(!Directory.Exists(logFileFolder))
            {
                Directory.CreateDirectory(logFileFolder);
            }
        }
    }
}
