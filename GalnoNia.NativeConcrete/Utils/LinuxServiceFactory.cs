using Hypocrite.Core.Interfaces.Presentation;
using Prism.Ioc;
using GalnoNia.CommonDesktop.Views;
using GalnoNia.Native.Interfaces;
using GalnoNia.Native.Utils;
using GalnoNia.NativeConcrete.Services;

namespace GalnoNia.NativeConcrete.Utils;

/// <summary>
/// Supplies the Linux versions of the platform services and the main window.
/// </summary>
public class LinuxServiceFactory : ServiceFactory
{
    public override IManagementService GetManagementService()
    {
        return new LinuxManagementService();
    }

    public override void RegisterPlatformWindow(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterSingleton<IBaseWindow, MainWindowView>();
    }
}
