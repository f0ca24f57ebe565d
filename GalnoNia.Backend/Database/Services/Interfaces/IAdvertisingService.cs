/*
 * Declares an async read of the list of advertising entries.
 */
using GalnoNia.Backend.Database.Models;

namespace GalnoNia.Backend.Database.Services.Interfaces;

public interface IAdvertisingService
{
    Task<IList<Advertising>> ReadAdvertisingTaskAsync();
}
