using Hypocrite.Core.Interfaces.Presentation;

namespace GalnoNia.Interfaces.Home
{
    /// <summary>
    /// These interfaces have no members. They exist so the container can map each page to its view.
    /// </summary>
    public interface IProductsView : IView
    {
    }

    public interface IDocsView : IView
    {
    }

    public interface IAdditionsView : IView
    {
    }
}
