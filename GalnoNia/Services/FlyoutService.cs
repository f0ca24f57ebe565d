using Avalonia.Controls;
using Hypocrite.Core.Container;
using Hypocrite.Localization;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services.Interfaces;
using System.Threading.Tasks;
using System.Windows.Input;

namespace GalnoNia.Services
{
    /// <summary>
    /// Builds the products' context menus; every item sends the product (or the product with the
    /// chosen access type) to the command it was given.
    /// </summary>
    public class FlyoutService : IFlyoutService
    {
        /// <summary>
        /// Filled by injection and used only by GetActivatedMenuFlyout.
        /// </summary>
        [Injection] private IAppLicenseService LicenseService { get; set; }

        public MenuFlyout GetInstalledMenuFlyout(Product product, ICommand removeCommand, ICommand openFolder)
        {
            var flyout = new MenuFlyout();
            flyout.Items.Add(CreateItem("FlyoutMenu.OpenFolder", openFolder, product));
            flyout.Items.Add(CreateItem("FlyoutMenu.RemoveApp", removeCommand, product));
            return flyout;
        }

        public MenuFlyout GetNotInstalledMenuFlyout(Product product, ICommand selectCommand)
        {
            var flyout = new MenuFlyout();
            flyout.Items.Add(CreateItem("FlyoutMenu.SelectInstalledApp", selectCommand, product));
            return flyout;
        }

        /// <summary>
        /// The flyout is returned only after the access types arrive. If GetAccessType throws, the
        /// caller gets the exception and no flyout.
        /// </summary>
        public async Task<MenuFlyout> GetActivatedMenuFlyout(Product product, ICommand addCommand, ICommand removeCommand, ICommand changeAccessTypeCommand)
        {
            var flyout = new MenuFlyout();
            flyout.Items.Add(CreateItem("FlyoutMenu.AddAnotherLicense", addCommand, product));
            flyout.Items.Add(CreateItem("FlyoutMenu.RemoveLicense", removeCommand, product));

            var changeItem = new MenuItem { Header = LocalizationManager.GetValue("FlyoutMenu.ChangeAccessType") };
            var accessTypes = await LicenseService.GetAccessType(product);
            // One sub-item per access type. Its parameter is a boxed value tuple, so the command
            // must unpack exactly (Product, AccessType).
            foreach (var accessType in accessTypes)
            {
                // ActivationPageViewModel's command takes the pair as (Product, AccessType)?.
                changeItem.Items.Add(new MenuItem
                {
                    Header = accessType.Name,
                    Command = changeAccessTypeCommand,
                    CommandParameter = (product, accessType)
                });
            }

            // With no access types the submenu is still shown, but disabled rather than empty.
            changeItem.IsEnabled = accessTypes.Count > 0;
            flyout.Items.Add(changeItem);
            return flyout;
        }

        /// <summary>
        /// Headers are localised strings read at build time. A language change does not update a
        /// flyout that already exists.
        /// </summary>
        private static MenuItem CreateItem(string key, ICommand command, Product product)
        {
            return new MenuItem
            {
                Header = LocalizationManager.GetValue(key),
                Command = command,
                CommandParameter = product
            };
        }
    }
}
