// Stands in for Hypocrite's core services: WindowProgressService and (I)ThemeSwitcherService<T>.
using Avalonia;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Threading;
using Hypocrite.Core.Container;
using Hypocrite.Core.Events;
using Hypocrite.Core.Interfaces;
using Prism.Events;

namespace Hypocrite.Core.Services
{
    public interface IThemeSwitcherService<T>
    {
        T CurrentTheme { get; }

        void ChangeTheme(T theme);
    }

    /// <summary>Thread-safe count of running jobs; publishes WindowProgressChangedEvent(IsDone) on each change.</summary>
    public class WindowProgressService : IWindowProgressService
    {
        private readonly object _sync = new();
        private int _waiters;

        [Injection]
        private IEventAggregator EventAggregator { get; set; }

        public bool IsDone
        {
            get
            {
                lock (_sync)
                    return _waiters == 0;
            }
        }

        public void AddWaiter()
        {
            lock (_sync)
                _waiters++;
            Publish();
        }

        /// <summary>A remove with no waiter left keeps the count at zero.</summary>
        public void RemoveWaiter()
        {
            lock (_sync)
            {
                if (_waiters > 0)
                    _waiters--;
            }

            Publish();
        }

        // Published outside the lock (a subscriber may wait for the UI thread); it carries the state
        // at the time of publishing.
        private void Publish() => EventAggregator?.GetEvent<WindowProgressChangedEvent>().Publish(IsDone);
    }

    /// <summary>
    /// Swaps the application's theme dictionary: ChangeTheme removes from Application.Current.Resources
    /// the merged dictionary holding the key NameOfDictionary and merges ThemeSources[theme] instead.
    /// A theme with no source is ignored.
    /// </summary>
    public class ThemeSwitcherService<T> : IThemeSwitcherService<T>
    {
        public ThemeSwitcherService(T initialTheme)
        {
            CurrentTheme = initialTheme;
        }

        public string NameOfDictionary { get; set; }

        public Dictionary<T, string> ThemeSources { get; set; } = new();

        public T CurrentTheme { get; private set; }

        public void ChangeTheme(T theme)
        {
            if (ThemeSources == null || !ThemeSources.TryGetValue(theme, out var source) || string.IsNullOrEmpty(source))
                return;

            CurrentTheme = theme;
            if (Application.Current is not { } application)
                return;

            if (Dispatcher.UIThread.CheckAccess())
                Apply(application, source);
            else
                Dispatcher.UIThread.Post(() => Apply(application, source));
        }

        private void Apply(Application application, string source)
        {
            var merged = application.Resources.MergedDictionaries;
            var old = merged.FirstOrDefault(d => d.TryGetResource(NameOfDictionary, null, out _));
            if (old != null)
                merged.Remove(old);

            var uri = new Uri(source);
            merged.Add(new ResourceInclude(uri) { Source = uri });
        }
    }
}
