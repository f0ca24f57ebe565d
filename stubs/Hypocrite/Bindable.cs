// Stands in for Hypocrite's bindable base: BindableObject, [Notify], and its extensions
// (RaiseAndSetIfChanged, WhenPropertyChanged, AddRange in Hypocrite.Core.Extensions and Hypocrite.Core.Mvvm).
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Hypocrite.Core.Mvvm;

namespace Hypocrite.Core.Mvvm
{
    public class BindableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The event invoker; PropertyChanged.Fody calls it for woven properties.</summary>
        protected void RaisePropertyChanged(string propertyName) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        internal void RaisePropertyChangedFromExtension(string propertyName) => RaisePropertyChanged(propertyName);
    }

    /// <summary>AddRange for the models' collections (the view models get it from Hypocrite.Core.Extensions).</summary>
    public static class ObservableCollectionExtensions
    {
        public static void AddRange<T>(this System.Collections.ObjectModel.ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }
    }
}

namespace Hypocrite.Core.Mvvm.Attributes
{
    /// <summary>Marks a property that raises PropertyChanged when set (auto-properties are woven by PropertyChanged.Fody).</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NotifyAttribute : Attribute
    {
    }
}

namespace Hypocrite.Core.Extensions
{
    public static class BindableExtensions
    {
        /// <summary>Sets field and raises PropertyChanged, only when the value really changes.</summary>
        public static T RaiseAndSetIfChanged<TObj, T>(this TObj source, ref T field, T value,
            [CallerMemberName] string propertyName = null) where TObj : BindableObject
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return field;

            field = value;
            source.RaisePropertyChangedFromExtension(propertyName);
            return value;
        }

        /// <summary>Changes of one property: Subscribe(action) calls action with each new value until disposed.</summary>
        public static PropertyChanges<TProp> WhenPropertyChanged<TObj, TProp>(this TObj source,
            Expression<Func<TObj, TProp>> property) where TObj : INotifyPropertyChanged
        {
            if (property.Body is not MemberExpression member)
                throw new ArgumentException("Expected a property access like x => x.Name.", nameof(property));

            var getter = property.Compile();
            return new PropertyChanges<TProp>(source, member.Member.Name, () => getter(source));
        }

        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }
    }

    public sealed class PropertyChanges<TProp>
    {
        private readonly INotifyPropertyChanged _source;
        private readonly string _name;
        private readonly Func<TProp> _read;

        internal PropertyChanges(INotifyPropertyChanged source, string name, Func<TProp> read)
        {
            _source = source;
            _name = name;
            _read = read;
        }

        public IDisposable Subscribe(Action<TProp> onChanged)
        {
            PropertyChangedEventHandler handler = (_, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == _name)
                    onChanged(_read());
            };
            _source.PropertyChanged += handler;
            return new Unsubscriber(() => _source.PropertyChanged -= handler);
        }

        private sealed class Unsubscriber(Action dispose) : IDisposable
        {
            private Action _dispose = dispose;

            public void Dispose() => Interlocked.Exchange(ref _dispose, null)?.Invoke();
        }
    }
}
