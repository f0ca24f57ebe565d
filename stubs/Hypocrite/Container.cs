// Stands in for Hypocrite's container: registrations, resolving, constructor and [Injection] property injection.
using System.Diagnostics;
using System.Reflection;
using Hypocrite.Core.Container.Interfaces;
using Prism.Ioc;

namespace Hypocrite.Core.Container
{
    /// <summary>Marks a property (any setter, also private, also in a base class) the container fills.</summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public sealed class InjectionAttribute : Attribute
    {
    }

    /// <summary>
    /// The application's container. Registered types resolve as registered; an unregistered concrete
    /// class is made anew on each resolve. A new object is built with its longest constructor whose
    /// parameters can all be resolved, then its [Injection] properties are filled. An instance given
    /// to RegisterInstance has its [Injection] properties filled on its first resolve.
    /// </summary>
    public class LightContainer : IContainerRegistry, IContainerProvider, ILightContainer
    {
        private sealed class Registration
        {
            public Type Implementation;
            public bool Singleton;
            public bool HasInstance;
            public object Instance;
            public bool Injected;
        }

        private const BindingFlags DeclaredInstance =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private readonly Dictionary<Type, Registration> _registrations = new();
        private readonly object _sync = new();

        public IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom =>
            Add(typeof(TFrom), new Registration { Implementation = typeof(TTo) });

        public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom =>
            Add(typeof(TFrom), new Registration { Implementation = typeof(TTo), Singleton = true });

        public IContainerRegistry RegisterInstance<T>(T instance) =>
            Add(typeof(T), new Registration { Singleton = true, HasInstance = true, Instance = instance });

        public bool IsRegistered(Type type)
        {
            lock (_sync)
                return _registrations.ContainsKey(type);
        }

        public T Resolve<T>() => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            lock (_sync)
            {
                if (_registrations.TryGetValue(type, out var registration))
                {
                    if (registration.HasInstance)
                    {
                        if (!registration.Injected)
                        {
                            registration.Injected = true;
                            if (registration.Instance != null)
                                InjectProperties(registration.Instance);
                        }

                        return registration.Instance;
                    }

                    return Build(registration.Implementation, registration.Singleton ? registration : null);
                }

                if (IsConstructible(type))
                    return Build(type, null);

                throw new InvalidOperationException($"Type '{type.FullName}' is not registered and cannot be created.");
            }
        }

        private IContainerRegistry Add(Type service, Registration registration)
        {
            lock (_sync)
                _registrations[service] = registration;
            return this;
        }

        private object Build(Type type, Registration singleton)
        {
            var instance = Construct(type);
            if (singleton != null)
            {
                // Stored before injection, so two singletons that inject each other both resolve.
                singleton.Instance = instance;
                singleton.HasInstance = true;
                singleton.Injected = true;
            }

            InjectProperties(instance);
            return instance;
        }

        private object Construct(Type type)
        {
            foreach (var ctor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = ctor.GetParameters();
                if (!parameters.All(p => CanResolve(p.ParameterType) || p.HasDefaultValue))
                    continue;

                var args = parameters
                    .Select(p => CanResolve(p.ParameterType) ? Resolve(p.ParameterType) : p.DefaultValue)
                    .ToArray();
                return ctor.Invoke(args);
            }

            return Activator.CreateInstance(type, nonPublic: true);
        }

        private void InjectProperties(object instance)
        {
            for (var type = instance.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var property in type.GetProperties(DeclaredInstance))
                {
                    if (!property.IsDefined(typeof(InjectionAttribute), false))
                        continue;

                    if (!CanResolve(property.PropertyType))
                    {
                        Trace.WriteLine($"Injection skipped: '{property.PropertyType.FullName}' for {type.FullName}.{property.Name} is not registered.");
                        continue;
                    }

                    var value = Resolve(property.PropertyType);
                    if (property.SetMethod != null)
                        property.SetValue(instance, value);
                    else
                        type.GetField($"<{property.Name}>k__BackingField", DeclaredInstance)?.SetValue(instance, value);
                }
            }
        }

        private bool CanResolve(Type type) => _registrations.ContainsKey(type) || IsConstructible(type);

        /// <summary>Concrete classes of the program and its libraries; not framework types like string.</summary>
        private static bool IsConstructible(Type type) =>
            type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && !typeof(Delegate).IsAssignableFrom(type)
            && !(type.Namespace ?? "").StartsWith("System", StringComparison.Ordinal)
            && type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Length > 0;
    }
}

namespace Hypocrite.Core.Container.Interfaces
{
    /// <summary>The container as the program's models see it.</summary>
    public interface ILightContainer
    {
        object Resolve(Type type);
    }
}

namespace Hypocrite.Core.Container.Extensions
{
    using Hypocrite.Core.Container.Interfaces;

    public static class LightContainerExtensions
    {
        public static T Resolve<T>(this ILightContainer container) => (T)container.Resolve(typeof(T));
    }
}
