// Stands in for Prism.Services.Dialogs: the dialog result types and the dialog service interface.
using Avalonia.Controls;

namespace Prism.Services.Dialogs
{
    public enum ButtonResult
    {
        OK,
        Cancel,
        Yes,
        No,
        Abort
    }

    public class DialogResult<T>
    {
        public ButtonResult Result { get; set; }

        public T Value { get; set; }
    }

    public interface IDialogService
    {
        /// <summary>
        /// Resolves TView from the container (its XAML auto-wires the view model), calls init with the view's DataContext
        /// as TViewModel, shows the view in its own borderless window over owner (the desktop main
        /// window when null) and, when the view model closes the dialog (or the window is closed,
        /// which counts as Cancel), calls callback with the result and value.
        /// </summary>
        void ShowDialog<TView, TViewModel, TValue>(Action<TViewModel> init, Action<DialogResult<TValue>> callback,
            Window owner = null) where TView : Control where TViewModel : class;
    }
}
