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
    /// Loads the access types once and keeps them. A failed load gives an empty list and is tried
    /// again on the next call.
    /// </summary>
    public class AccessTypeService : IAccessTypeService
    {
        #region Fields

        [Injection]
        private IDatabaseService DatabaseService { get; set; }

        private readonly SemaphoreSlim _readLock = new(1, 1);
        private IList<AccessType> _accessTypes;

        #endregion

        #region Methods

        public async Task<IList<AccessType>> ReadAccessTypesTaskAsync()
        {
            await _readLock.WaitAsync();
            try
            {
                if (_accessTypes != null)
                    return _accessTypes;

                var request = await DatabaseService.GetRequestTaskAsync(
                    new GetRequest(new NameValueCollection()), DatabaseMethods.AccessTypeGetAll);
                if (!request.IsExecutedNormally || request.StatusCode != HttpStatusCode.OK)
                    return new List<AccessType>();

                _accessTypes = request.GetResults<AccessType>();
                return _accessTypes;
            }
            finally
            {
                _readLock.Release();
            }
        }

        #endregion
    }
}
