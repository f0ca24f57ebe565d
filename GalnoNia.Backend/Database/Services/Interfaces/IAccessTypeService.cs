/*
 * Declares an async read of the list of access types.
 */
using GalnoNia.Backend.Database.Models;

namespace GalnoNia.Backend.Database.Services.Interfaces;

public interface IAccessTypeService
{
    Task<IList<AccessType>> ReadAccessTypesTaskAsync();
}
