// Stands in for Hypocrite's Avalonia services: ViewModelResolverService and DialogService.
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Threading;
using Hypocrite.Core.Container;
using Hypocrite.Core.Events;
using Hypocrite.Core.Interfaces;
using Hypocrite.Mvvm;
using Prism.Events;
using Prism.Ioc;
using Prism.Services.Dialogs;

namespace Hypocrite.Services
{
    /// <summary>
    /// X.Views.HomeViews.ProductsPageView -> X.ViewModels.HomeViewModels.ProductsPageViewModel: each
    /// namespace part ending in "Views" ends in "ViewModels", and the name gets "Model" (or
    /// "ViewModel" when it does not end in "View"). Looked up in the registered assemblies, then in
    /// the view's own.
    /// </summary>
    public class ViewModelResolverService : IViewModelResolverService
    {
        private readonly List<Assembly> _assemblies = new();

        public void RegisterViewModelAssembly(Assembly assembly)
        {
            lock (_assemblies)
            {
                if (!_assemblies.Contains(assembly))
                    _assemblies.Add(assembly);
            }
        }

        public Type ResolveViewModelType(Type viewType)
        {
            var parts = (viewType.Namespace ?? "").Split('.', StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.EndsWith("Views", StringComparison.Ordinal) ? p[..^"Views".Length] + "ViewModels" : p);
            var name = viewType.Name.EndsWith("View", StringComparison.Ordinal) ? viewType.Name + "Model" : viewType.Name + "ViewModel";
            var fullName = string.Join(".", parts.Append(name));

            Assembly[] assemblies;
            lock (_assemblies)
                assemblies = _assemblies.Append(viewType.Assembly).Distinct().ToArray();

            return assemblies.Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
        }
    }

    /// <summary>
    /// Shows a dialog view in its own borderless, transparent window sized to the view and centred over
    /// its owner; publishes DialogOpenedEvent and DialogClosedEvent. The view model's CloseDialog
    /// closes it; closing it any other way gives ButtonResult.Cancel.
    /// </summary>
    public class DialogService : IDialogService
    {
        [Injection]
        private IEventAggregator EventAggregator { get; set; }

        [Injection]
        private IContainerProvider Container { get; set; }

        public void ShowDialog<TView, TViewModel, TValue>(Action<TViewModel> init, Action<DialogResult<TValue>> callback,
            Window owner = null) where TView : Control where TViewModel : class
        {
            var view = Container.Resolve<TView>();
            var viewModel = view.DataContext as TViewModel;
            init?.Invoke(viewModel);

            var window = new Window
            {
                Content = view,
                SystemDecorations = SystemDecorations.None,
                Background = Brushes.Transparent,
                TransparencyLevelHint = new[] { WindowTransparencyLevel.Transparent },
                SizeToContent = SizeToContent.WidthAndHeight,
                CanResize = false,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            var result = ButtonResult.Cancel;
            object value = null;
            var dialogViewModel = viewModel as DialogViewModelBase ?? view.DataContext as DialogViewModelBase;
            if (dialogViewModel != null)
            {
                dialogViewModel.CloseRequested = (r, v) =>
                {
                    result = r;
                    value = v;
                    if (Dispatcher.UIThread.CheckAccess())
                        window.Close();
                    else
                        Dispatcher.UIThread.Post(window.Close);
                };
                window.AddHandler(InputElement.KeyDownEvent, (_, e) => dialogViewModel.RaiseKeyDown(e), RoutingStrategies.Tunnel);
                // keys go to the focused element: move focus out of the owner so Escape/Enter reach the dialog
                window.Activated += (_, _) => KeyboardNavigationHandler.GetNext(window, NavigationDirection.Next)?.Focus();
            }

            window.Closed += (_, _) =>
            {
                if (dialogViewModel != null)
                    dialogViewModel.CloseRequested = null;
                EventAggregator?.GetEvent<DialogClosedEvent>().Publish();
                callback?.Invoke(new DialogResult<TValue> { Result = result, Value = value is TValue v ? v : default });
            };

            owner ??= (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
            EventAggregator?.GetEvent<DialogOpenedEvent>().Publish();
            if (owner is { IsVisible: true })
                window.ShowDialog(owner);
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                window.Show();
            }
        }
    }
}
