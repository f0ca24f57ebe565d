using Hypocrite.Core.Container;
using GalnoNia.Backend.Database.InternalServices.Interfaces;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.DataHolders;

namespace GalnoNia.Backend.Database.Services
{
    /// <summary>
    /// Loads the server-side translations (tags with texts in four languages) once and keeps them.
    /// </summary>
    public class AdditionalTranslationService : IAdditionalTranslationService
    {
        [Injection]
        private IDatabaseService DatabaseService { get; set; }

        /// <summary>
        /// AppService and AdvertisingService map their description and button Ids to tags through
        /// this list, so an Id missing here leaves their tag null.
        /// </summary>
        private readonly ServerList<AdditionalTranslation> _translations = new();

        public Task<IList<AdditionalTranslation>> ReadAdditionalTranslationsTaskAsync()
            => _translations.GetTaskAsync(() => ServerList.ReadAllTaskAsync<AdditionalTranslation>(DatabaseService, DatabaseMethods.AdditionalTranslationGetAll));
    }
}
