/*
 * Resolves a service from the Prism container of an ApplicationBase; returns default when the
 * application is another type or has no container.
 */
using Avalonia;
using Hypocrite.Mvvm;
using Prism.Ioc;

namespace GalnoNia.Extensions;

public static class ApplicationExtensions
{
    public static T? Resolve<T>(this Application application)
    {
        var provider = (application as ApplicationBase)?.Container;
        if (provider is null)
        {
            return default;
        }

        return provider.Resolve<T>();
    }
}
