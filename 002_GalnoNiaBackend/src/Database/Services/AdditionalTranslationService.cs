using System.Collections.Specialized;
using System.Net;
using Hypocrite.Core.Container;
using GalnoNia.Backend.Database.InternalServices.Interfaces;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.DataHolders;
using GalnoNia.Backend.Extensions;
using GalnoNia.Backend.Services.Requests;

namespace GalnoNia.Backend.Database.Services
{
    /// <summary>
    /// Loads the server-side translations (tags with texts in four languages) once and keeps them.
    /// A failed load gives an empty list and is tried again on the next call.
    /// </summary>
    public class AdditionalTranslationService : IAdditionalTranslationService
    {
        #region Fields

        [Injection]
        private IDatabaseService DatabaseService { get; set; }

        private readonly SemaphoreSlim _readLock = new(1, 1);
        private IList<AdditionalTranslation> _translations;

        #endregion

        #region Methods

        public async Task<IList<AdditionalTranslation>> ReadAdditionalTranslationsTaskAsync()
        {
            await _readLock.WaitAsync();
            try
            {
                if (_translations != null)
                    return _translations;

                var request = await DatabaseService.GetRequestTaskAsync(
                    new GetRequest(new NameValueCollection()), DatabaseMethods.AdditionalTranslationGetAll);
                if (!request.IsExecutedNormally || request.StatusCode != HttpStatusCode.OK)
                    return new List<AdditionalTranslation>();

                _translations = request.GetResults<AdditionalTranslation>();
                return _translations;
            }
            finally
            {
                _readLock.Release();
            }
        }

        #endregion
    }
}
