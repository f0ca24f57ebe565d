/*
 * Declares async reads of the GetSoftHubProduct product and of the full product list.
 */
using GalnoNia.Backend.Database.Models;

namespace GalnoNia.Backend.Database.Services.Interfaces;

public interface IAppService
{
    Task<Product> GetSoftHubProduct();
    Task<IList<Product>> ReadAppsTaskAsync();
}
