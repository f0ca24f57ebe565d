/*
 * Contract for a carousel view with awaitable sideways movement and an advertising list to show.
 */
using Hypocrite.Core.Interfaces.Presentation;
using GalnoNia.Backend.Database.Models;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace GalnoNia.Interfaces.Home
{
    public interface ICarouselView : IView
    {
        /// <summary>
        /// The returned task lets callers await the movement; toRight picks the direction.
        /// </summary>
        Task Move(bool toRight);

        void SetUpAdvertising(ObservableCollection<Advertising> advertisings);
    }
}
