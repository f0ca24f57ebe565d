using System.Reflection;
using Hypocrite.Core.Container;
using Hypocrite.Core.Interfaces;
using GalnoNia.Backend.Database.InternalServices.Interfaces;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.DataHolders;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.Native.DataHolders;
using GalnoNia.Native.Utils;

namespace GalnoNia.Backend.Database.Services
{
    /// <summary>
    /// Loads the product catalogue once and keeps it: each product with the platforms it supports,
    /// its description tag and, afterwards, its image.
    /// </summary>
    public class AppService : IAppService
    {
        #region Fields

        [Injection]
        private IDatabaseService DatabaseService { get; set; }

        [Injection]
        private IAdditionalTranslationService AdditionalTranslationService { get; set; }

        [Injection]
        private IWindowProgressService ProgressService { get; set; }

        [Injection]
        private IWebService WebService { get; set; }

        private readonly ServerList<Product> _apps = new();

        #endregion

        #region Methods

        /// <summary>
        /// The program's own catalogue entry: the product named as the running program's assembly
        /// (GalnoNia); null when the catalogue has none.
        /// </summary>
        public async Task<Product> GetSoftHubProduct()
        {
            // With no entry assembly, ownName is null and string.Equals then matches only a
            // product whose Name is null.
            var ownName = Assembly.GetEntryAssembly()?.GetName().Name;
            var apps = await ReadAppsTaskAsync();
            // Case is ignored, so "galnonia" matches "GalnoNia".
            return apps.FirstOrDefault(x => string.Equals(x.Name, ownName, StringComparison.OrdinalIgnoreCase));
        }

        public Task<IList<Product>> ReadAppsTaskAsync() => _apps.GetTaskAsync(async () =>
        {
            var apps = await ServerList.ReadAllTaskAsync<Product>(DatabaseService, DatabaseMethods.AppGetAll);
            // The two reads run one after the other, not together.
            var supportedOs = await ServerList.ReadAllTaskAsync<SupportedAppOs>(DatabaseService, DatabaseMethods.SupportedAppOsGetAll);
            // Both lists are needed; a null from either read makes the whole catalogue null.
            if (apps == null || supportedOs == null)
                return null;

            var translations = await AdditionalTranslationService.ReadAdditionalTranslationsTaskAsync();
            var platform = PlatformUtils.GetPlatformType();
            foreach (var app in apps)
            {
                // OsId holds the PlatformType value.
                app.SupportedOs = supportedOs.Where(x => x.AppId == app.Id).Select(x => (PlatformType)x.OsId).ToList();
                // Checked against the running platform, so this flag can differ between machines
                // for the same catalogue.
                app.IsSupportedOnThePlatform = app.SupportedOs.Contains(platform);
                app.SmallDescriptionTag = translations.FirstOrDefault(x => x.Id == app.SmallDescriptionId)?.Tag;
                // Not awaited, so the catalogue is returned before the images arrive.
                SetImageAsync(app);
            }

            return apps;
        });

        private async void SetImageAsync(Product app)
            => app.Image = await ServerList.LoadImageTaskAsync(WebService, ProgressService, app.ImageLink);

        #endregion
    }
}
