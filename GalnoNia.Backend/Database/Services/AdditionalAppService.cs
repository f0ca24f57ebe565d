using Hypocrite.Core.Container;
using Hypocrite.Core.Interfaces;
using GalnoNia.Backend.Database.InternalServices.Interfaces;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.DataHolders;
using GalnoNia.Backend.Services.Interfaces;

namespace GalnoNia.Backend.Database.Services
{
    /// <summary>
    /// Loads the add-ons once and keeps them; their images arrive afterwards.
    /// </summary>
    public class AdditionalAppService : IAdditionalAppService
    {
        [Injection]
        private IDatabaseService DatabaseService { get; set; }

        [Injection]
        private IWindowProgressService ProgressService { get; set; }

        [Injection]
        private IWebService WebService { get; set; }

        private readonly ServerList<AdditionalApp> _apps = new();

        public Task<IList<AdditionalApp>> ReadAdditionalAppsTaskAsync() => _apps.GetTaskAsync(async () =>
        {
            var apps = await ServerList.ReadAllTaskAsync<AdditionalApp>(DatabaseService, DatabaseMethods.AdditionalAppGetAll);
            // A null read skips the loop through the empty fallback and is still returned as null.
            foreach (var app in apps ?? [])
                SetImageAsync(app);
            return apps;
        });

        /// <summary>
        /// async void: the list is returned before the images arrive, and a failed image load never
        /// reaches the caller of ReadAdditionalAppsTaskAsync.
        /// </summary>
        private async void SetImageAsync(AdditionalApp app)
            => app.Image = await ServerList.LoadImageTaskAsync(WebService, ProgressService, app.ImageLink);
    }
}
