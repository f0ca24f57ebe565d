// Stands in for Hypocrite's view model bases: ViewModelBase and DialogViewModelBase.
using Avalonia.Controls;
using Avalonia.Input;
using Hypocrite.Core.Container;
using Hypocrite.Core.Mvvm;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Hypocrite.Mvvm
{
    /// <summary>
    /// A view model made for a view by ViewModelLocator.AutoWireViewModel. OnViewAttached runs each
    /// time the view is attached to a visual tree, OnViewReady once, when the view is first loaded
    /// (a window: opened), OnNavigatedFrom when region navigation replaces the view.
    /// </summary>
    public class ViewModelBase : BindableObject, INavigationAware
    {
        private object _view;
        private bool _ready;

        [Injection]
        public IContainerProvider Container { get; private set; }

        [Injection]
        public IRegionManager RegionManager { get; private set; }

        [Injection]
        public IEventAggregator EventAggregator { get; private set; }

        [Injection]
        public IDialogService DialogService { get; private set; }

        public T GetView<T>() where T : class => _view as T;

        public virtual void OnViewReady()
        {
        }

        public virtual void OnViewAttached()
        {
        }

        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        internal void SetView(Control view)
        {
            _view = view;
            view.AttachedToVisualTree += (_, _) => OnViewAttached();
            view.Loaded += (_, _) => Ready();
            if (view is Window window)
                window.Opened += (_, _) => Ready();
        }

        private void Ready()
        {
            if (_ready)
                return;
            _ready = true;
            OnViewReady();
        }
    }

    /// <summary>The view model of a dialog shown by the dialog service.</summary>
    public class DialogViewModelBase : ViewModelBase
    {
        /// <summary>Set by the dialog service while the dialog is shown.</summary>
        internal Action<ButtonResult, object> CloseRequested { get; set; }

        /// <summary>Closes the dialog; the caller's callback gets result and value.</summary>
        protected void CloseDialog(ButtonResult result, object value = null)
        {
            var close = CloseRequested;
            CloseRequested = null;
            close?.Invoke(result, value);
        }

        /// <summary>Key presses in the dialog window.</summary>
        protected virtual void OnKeyDown(KeyEventArgs keyArgs)
        {
        }

        internal void RaiseKeyDown(KeyEventArgs keyArgs) => OnKeyDown(keyArgs);
    }
}
