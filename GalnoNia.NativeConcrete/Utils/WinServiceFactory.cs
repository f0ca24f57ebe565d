/*
 * Supplies the Windows implementations behind ServiceFactory: WinManagementService for machine
 * identity, and MainWindowView registered as the one shared IBaseWindow.
 */
using Hypocrite.Core.Interfaces.Presentation;
using Prism.Ioc;
using GalnoNia.CommonDesktop.Views;
using GalnoNia.Native.Interfaces;
using GalnoNia.Native.Utils;
using GalnoNia.NativeConcrete.Services;

namespace GalnoNia.NativeConcrete.Utils;

public class WinServiceFactory : ServiceFactory
{
    public override IManagementService GetManagementService()
    {
        return new WinManagementService();
    }

    public override void RegisterPlatformWindow(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterSingleton<IBaseWindow, MainWindowView>();
    }
}
