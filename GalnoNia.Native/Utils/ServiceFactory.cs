/*
 * Abstract per-platform factory that supplies the management service and registers the platform
 * window with Prism.
 */
using Prism.Ioc;
using GalnoNia.Native.Interfaces;

namespace GalnoNia.Native.Utils;

public abstract class ServiceFactory
{
  public abstract IManagementService GetManagementService();
  public abstract void RegisterPlatformWindow(IContainerRegistry containerRegistry);
}
