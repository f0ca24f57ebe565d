// Stands in for Prism.Mvvm: ViewModelLocator.AutoWireViewModel.
using Avalonia;
using Avalonia.Controls;

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        public static readonly AttachedProperty<bool> AutoWireViewModelProperty =
            AvaloniaProperty.RegisterAttached<Control, bool>("AutoWireViewModel", typeof(ViewModelLocator));

        /// <summary>
        /// Makes the view model of a view (null for none). Set by the application (Hypocrite's
        /// ApplicationBase); while it is null, AutoWireViewModel does nothing.
        /// </summary>
        public static Func<object, object> ViewModelFactory { get; set; }

        static ViewModelLocator()
        {
            AutoWireViewModelProperty.Changed.AddClassHandler<Control>((view, e) =>
            {
                if (e.NewValue is true && ViewModelFactory is { } factory && !Design.IsDesignMode)
                {
                    var viewModel = factory(view);
                    if (viewModel != null)
                        view.DataContext = viewModel;
                }
            });
        }

        public static bool GetAutoWireViewModel(Control view) => view.GetValue(AutoWireViewModelProperty);

        public static void SetAutoWireViewModel(Control view, bool value) => view.SetValue(AutoWireViewModelProperty, value);
    }
}
