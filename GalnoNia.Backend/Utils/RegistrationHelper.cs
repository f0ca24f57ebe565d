/*
 * Wires the backend services into the Prism container and then starts them in a fixed order.
 * RegisterBackendServices must run first, because InitBackendServices resolves every interface it
 * registers. Initialization loads settings and security and prepares the user service. It also
 * computes the connection URL. Only if an internet check succeeds does it go on to the
 * network-bound loads. An optional callback receives (current, total) before each step so a splash
 * screen can show progress.
 */
using Hypocrite.Core.Logging.Interfaces;
using HashComputer.Backend.Services;
using Prism.Ioc;
using System;
using System.Threading.Tasks;
using GalnoNia.Backend.Database.InternalServices.Interfaces;
using GalnoNia.Backend.Database.InternalServices;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.Database.Services;
using GalnoNia.Backend.Services;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.Backend.Services.Requests;

namespace GalnoNia.Backend.Utils
{
    public static class RegistrationHelper
    {
        /// <summary>
        /// Inits and loads all database services
        /// </summary>
        /// <param name="container">Provide container from avalonia app</param>
        /// <returns></returns>
        public static async Task InitBackendServices(IContainerProvider container, Action<int, int> progressChanged = default)
        {
            // current is reported before it is incremented, so the callback sees 0 through 9 with
            // total 10, each value sent just before its step starts.
            int current = 0;
            int total = 10;

            progressChanged?.Invoke(current++, total);
            // Settings are loaded first; the services resolved after this point may read them
            // during their own initialization.
            await container.Resolve<ISettingsService>().InitTaskAsync();

            progressChanged?.Invoke(current++, total);
            await container.Resolve<ISecurityService>().InitTaskAsync();
            // InitOnReady is called synchronously here, while the asynchronous InitTaskAsync on
            // the same singleton waits until connectivity is confirmed below.
            container.Resolve<IUserService>().InitOnReady();

            // The connection URL is calculated from the database service before
            // CheckInternetConnection runs.
            CheckConnectionRequest.CalcConnectionUrl(container.Resolve<IDatabaseService>());

            progressChanged?.Invoke(current++, total);
            // Without a connection the method returns after reporting 0, 1 and 2, and every step
            // inside this block is skipped.
            if (await container.Resolve<IWebService>().CheckInternetConnection())
            {
                // Runs before the user service and the data loaders, so it precedes every request
                // they make.
                await container.Resolve<IWebService>().ExecuteRequestTaskAsync(new SslBreakRequest(), false);

                progressChanged?.Invoke(current++, total);
                await container.Resolve<IUserService>().InitTaskAsync();

                progressChanged?.Invoke(current++, total);
                await container.Resolve<IAdditionalAppService>().ReadAdditionalAppsTaskAsync();

                progressChanged?.Invoke(current++, total);
                await container.Resolve<IAdditionalTranslationService>().ReadAdditionalTranslationsTaskAsync();

                progressChanged?.Invoke(current++, total);
                await container.Resolve<IAdvertisingService>().ReadAdvertisingTaskAsync();

                progressChanged?.Invoke(current++, total);
                await container.Resolve<IAppService>().ReadAppsTaskAsync();

                progressChanged?.Invoke(current++, total);
                await container.Resolve<IDocumentationService>().ReadDocumentationsTaskAsync();

                progressChanged?.Invoke(current++, total);
                // The last awaited step; because progress is reported before each step, no call is
                // made after it finishes.
                await container.Resolve<ISpyLogService>().WriteAppEnterLogTaskAsync(null);
            }
        }

        /// <summary>
        /// Regstries all database services
        /// </summary>
        /// <param name="containerRegistry">Provide container registry from avalonia app</param>
        public static void RegisterBackendServices(IContainerRegistry containerRegistry)
        {
            // Singletons give one shared instance per container, so state set up in
            // InitBackendServices is what every later consumer sees.
            containerRegistry.RegisterSingleton<ISecurityService, SecurityService>();
            containerRegistry.RegisterSingleton<IWebService, WebService>();
            containerRegistry.RegisterSingleton<IDatabaseService, DatabaseService>();
            containerRegistry.RegisterSingleton<ISettingsService, SettingsService>();

            containerRegistry.RegisterSingleton<IAdditionalAppService, AdditionalAppService>();
            containerRegistry.RegisterSingleton<IAccessTypeService, AccessTypeService>();
            containerRegistry.RegisterSingleton<IAdditionalTranslationService, AdditionalTranslationService>();
            containerRegistry.RegisterSingleton<IAdvertisingService, AdvertisingService>();
            containerRegistry.RegisterSingleton<IAppLicenseService, AppLicenseService>();
            containerRegistry.RegisterSingleton<IAppService, AppService>();
            containerRegistry.RegisterSingleton<IDocumentationService, DocumentationService>();
            containerRegistry.RegisterSingleton<ISpyLogService, SpyLogService>();
            containerRegistry.RegisterSingleton<IUserService, UserService>();

            // The only transient registration: each Resolve of DownloadService produces a new
            // instance, keyed by the concrete type rather than an interface.
            containerRegistry.Register<DownloadService, DownloadService>();
            containerRegistry.RegisterSingleton<IComputerService, ComputerService>();
        }
    }
}
