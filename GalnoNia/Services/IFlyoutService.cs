/*
 * Contract for building a product's context menu flyout for each of three states, wired to
 * commands the caller supplies.
 */
using Avalonia.Controls;
using GalnoNia.Backend.Database.Models;
using System.Threading.Tasks;
using System.Windows.Input;

namespace GalnoNia.Services
{
    public interface IFlyoutService
    {
        MenuFlyout GetInstalledMenuFlyout(Product product, ICommand removeCommand, ICommand openFolder);

        MenuFlyout GetNotInstalledMenuFlyout(Product product, ICommand selectCommand);

        /// <summary>
        /// Unlike the other two builders, this one is asynchronous and must be awaited.
        /// </summary>
        Task<MenuFlyout> GetActivatedMenuFlyout(Product product, ICommand addCommand, ICommand removeCommand, ICommand changeAccessTypeCommand);
    }
}
