using Hypocrite.Core.Interfaces.Presentation;

namespace GalnoNia.Interfaces.Settings
{
    /// <summary>
    /// These interfaces have no members. They exist so the container can map each page to its view.
    /// </summary>
    public interface IProfileSettingsView : IView
    {
    }

    public interface IAppSettingsView : IView
    {
    }
}
