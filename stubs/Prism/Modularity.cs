// Stands in for Prism.Modularity: modules and the module catalog.
using Prism.Ioc;

namespace Prism.Modularity
{
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);

        void OnInitialized(IContainerProvider containerProvider);
    }

    public enum InitializationMode
    {
        /// <summary>Initialized at start.</summary>
        WhenAvailable
    }

    public interface IModuleCatalog
    {
        IModuleCatalog AddModule<T>(InitializationMode mode = InitializationMode.WhenAvailable) where T : IModule;
    }

    /// <summary>Keeps the added modules in order; the application initializes them.</summary>
    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<(Type Type, InitializationMode Mode)> _modules = new();

        public IReadOnlyList<(Type Type, InitializationMode Mode)> Modules => _modules;

        public IModuleCatalog AddModule<T>(InitializationMode mode = InitializationMode.WhenAvailable) where T : IModule
        {
            _modules.Add((typeof(T), mode));
            return this;
        }
    }
}
