using Hypocrite.Core.Container;
using GalnoNia.Backend.Database.InternalServices.Interfaces;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.DataHolders;

namespace GalnoNia.Backend.Database.Services
{
    /// <summary>
    /// Loads the access types once and keeps them.
    /// </summary>
    public class AccessTypeService : IAccessTypeService
    {
        [Injection]
        private IDatabaseService DatabaseService { get; set; }

        /// <summary>
        /// Shared by every caller, so the server is asked once and later calls get the kept list.
        /// </summary>
        private readonly ServerList<AccessType> _accessTypes = new();

        public Task<IList<AccessType>> ReadAccessTypesTaskAsync()
            => _accessTypes.GetTaskAsync(() => ServerList.ReadAllTaskAsync<AccessType>(DatabaseService, DatabaseMethods.AccessTypeGetAll));
    }
}
