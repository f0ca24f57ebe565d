/*
 * Declares an async read of the list of additional translations.
 */
using GalnoNia.Backend.Database.Models;

namespace GalnoNia.Backend.Database.Services.Interfaces;

public interface IAdditionalTranslationService
{
    Task<IList<AdditionalTranslation>> ReadAdditionalTranslationsTaskAsync();
}
