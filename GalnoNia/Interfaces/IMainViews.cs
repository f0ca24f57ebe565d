using Hypocrite.Core.Interfaces.Presentation;

namespace GalnoNia.Interfaces
{
    /// <summary>
    /// The main page with the Home, Settings and Activation regions.
    /// </summary>
    public interface IMainView : IView
    {
    }

    public interface IHomeView : IView
    {
    }

    public interface ISettingsView : IView
    {
    }

    public interface IActivationView : IView
    {
    }
}
