/*
 * Declares an async read of the list of documentation entries.
 */
using GalnoNia.Backend.Database.Models;

namespace GalnoNia.Backend.Database.Services.Interfaces;

public interface IDocumentationService
{
    Task<IList<Documentation>> ReadDocumentationsTaskAsync();
}
