// Stands in for Prism.Ioc: the container interfaces (the container itself is Hypocrite's LightContainer).
namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        /// <summary>A new TTo on every resolve of TFrom.</summary>
        IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom;

        /// <summary>One TTo, made on the first resolve of TFrom.</summary>
        IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

        /// <summary>The given instance for every resolve of T.</summary>
        IContainerRegistry RegisterInstance<T>(T instance);
    }

    public interface IContainerProvider
    {
        object Resolve(Type type);

        T Resolve<T>();
    }
}
