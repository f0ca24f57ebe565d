/*
 * Declares an async read of the list of additional apps.
 */
using GalnoNia.Backend.Database.Models;

namespace GalnoNia.Backend.Database.Services.Interfaces;

public interface IAdditionalAppService
{
    Task<IList<AdditionalApp>> ReadAdditionalAppsTaskAsync();
}
