using Hypocrite.Core.Interfaces.Presentation;
using Prism.Ioc;
using GalnoNia.CommonDesktop.Views;
using GalnoNia.Native.Interfaces;
using GalnoNia.Native.Utils;
using GalnoNia.NativeConcrete.Services;

namespace GalnoNia.NativeConcrete.Utils;

/// <summary>
/// Supplies the macOS versions of the platform services and the main window.
/// </summary>
public class MacServiceFactory : ServiceFactory
{
    public override IManagementService GetManagementService()
    {
        return new MacManagementService();
    }

    public override void RegisterPlatformWindow(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterSingleton<IBaseWindow, MainWindowView>();
    }
}
