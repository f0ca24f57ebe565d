// Stands in for Hypocrite's service and presentation interfaces.
using System.Reflection;

namespace Hypocrite.Core.Interfaces
{
    /// <summary>Counts running jobs; done when none is left. Publishes WindowProgressChangedEvent on each change.</summary>
    public interface IWindowProgressService
    {
        bool IsDone { get; }

        void AddWaiter();

        void RemoveWaiter();
    }

    /// <summary>Finds the view model type of a view: X.Views[.SubViews].FooView -> X.ViewModels[.SubViewModels].FooViewModel.</summary>
    public interface IViewModelResolverService
    {
        void RegisterViewModelAssembly(Assembly assembly);

        Type ResolveViewModelType(Type viewType);
    }
}

namespace Hypocrite.Core.Interfaces.Presentation
{
    /// <summary>A view that a view model talks to.</summary>
    public interface IView
    {
    }

    /// <summary>The window shown while the program starts.</summary>
    public interface IPreviewWindow
    {
        /// <summary>Called when start-up work is done; the window closes itself.</summary>
        void CallPreviewDoneEvent();
    }

    /// <summary>The program's main window.</summary>
    public interface IBaseWindow
    {
    }
}
