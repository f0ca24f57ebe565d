// Stands in for Prism.Regions: named regions shown in ContentControls, and navigation between views.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using Prism.Ioc;

namespace Prism.Regions
{
    public interface IRegion
    {
        /// <summary>Every view navigated to in this region, in order.</summary>
        IEnumerable<object> Views { get; }
    }

    public interface IRegionCollection
    {
        /// <summary>The region of that name; one not yet known is made empty.</summary>
        IRegion this[string regionName] { get; }
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        /// <summary>
        /// Shows in the region the view of viewType already among its Views, or else a new one from
        /// the container. A region with no control yet shows it once its control registers.
        /// </summary>
        void RequestNavigate(string regionName, Type viewType);
    }

    /// <summary>What a view (or its view model) learns when navigation leaves it.</summary>
    public class NavigationContext
    {
    }

    /// <summary>Implemented by a view model that wants to know when its view is replaced.</summary>
    public interface INavigationAware
    {
        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    /// <summary>A view or view model with KeepAlive true is not told when it is replaced.</summary>
    public interface IRegionMemberLifetime
    {
        bool KeepAlive { get; }
    }

    public class RegionManager : IRegionManager, IRegionCollection
    {
        public static readonly AttachedProperty<string> RegionNameProperty =
            AvaloniaProperty.RegisterAttached<RegionManager, ContentControl, string>("RegionName");

        public static readonly AttachedProperty<IRegionManager> RegionManagerProperty =
            AvaloniaProperty.RegisterAttached<RegionManager, ContentControl, IRegionManager>("RegionManager");

        static RegionManager()
        {
            RegionNameProperty.Changed.AddClassHandler<ContentControl>((c, _) => TryRegister(c));
            RegionManagerProperty.Changed.AddClassHandler<ContentControl>((c, _) => TryRegister(c));
        }

        public static string GetRegionName(ContentControl control) => control.GetValue(RegionNameProperty);

        public static void SetRegionName(ContentControl control, string value) => control.SetValue(RegionNameProperty, value);

        public static IRegionManager GetRegionManager(ContentControl control) => control.GetValue(RegionManagerProperty);

        public static void SetRegionManager(ContentControl control, IRegionManager value) => control.SetValue(RegionManagerProperty, value);

        private static void TryRegister(ContentControl control)
        {
            var name = GetRegionName(control);
            if (!string.IsNullOrEmpty(name) && GetRegionManager(control) is RegionManager manager)
                manager.GetRegion(name).Attach(control);
        }

        private readonly IContainerProvider _container;
        private readonly Dictionary<string, Region> _regions = new();

        public RegionManager(IContainerProvider container)
        {
            _container = container;
        }

        public IRegionCollection Regions => this;

        IRegion IRegionCollection.this[string regionName] => GetRegion(regionName);

        public void RequestNavigate(string regionName, Type viewType)
        {
            if (!Dispatcher.UIThread.CheckAccess())
            {
                Dispatcher.UIThread.Post(() => RequestNavigate(regionName, viewType));
                return;
            }

            GetRegion(regionName).Navigate(viewType, _container);
        }

        private Region GetRegion(string name)
        {
            lock (_regions)
            {
                if (!_regions.TryGetValue(name, out var region))
                    _regions.Add(name, region = new Region());
                return region;
            }
        }

        private sealed class Region : IRegion
        {
            private readonly List<object> _views = new();
            private object _active;
            private ContentControl _control;

            public IEnumerable<object> Views => _views.ToArray();

            public void Attach(ContentControl control)
            {
                if (ReferenceEquals(_control, control))
                    return;
                if (_control != null && ReferenceEquals(_control.Content, _active))
                    _control.Content = null;
                _control = control;
                if (_active != null)
                    control.Content = _active;
            }

            public void Navigate(Type viewType, IContainerProvider container)
            {
                var view = _views.FirstOrDefault(viewType.IsInstanceOfType);
                if (view == null)
                {
                    view = container.Resolve(viewType);
                    _views.Add(view);
                }

                if (ReferenceEquals(view, _active))
                    return;

                var old = _active;
                _active = view;
                if (_control != null)
                    _control.Content = view;

                if (old != null)
                    NotifyNavigatedFrom(old);
            }

            private static void NotifyNavigatedFrom(object view)
            {
                var viewModel = (view as StyledElement)?.DataContext;
                if (view is IRegionMemberLifetime { KeepAlive: true } || viewModel is IRegionMemberLifetime { KeepAlive: true })
                    return;

                var context = new NavigationContext();
                (viewModel as INavigationAware)?.OnNavigatedFrom(context);
                if (!ReferenceEquals(view, viewModel))
                    (view as INavigationAware)?.OnNavigatedFrom(context);
            }
        }
    }
}
