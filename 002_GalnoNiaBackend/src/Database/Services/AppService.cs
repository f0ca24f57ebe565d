using System.Collections.Specialized;
using System.Net;
using System.Reflection;
using Hypocrite.Core.Container;
using Hypocrite.Core.Interfaces;
using GalnoNia.Backend.Database.InternalServices.Interfaces;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.DataHolders;
using GalnoNia.Backend.Extensions;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.Backend.Services.Requests;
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

        private readonly SemaphoreSlim _readLock = new(1, 1);
        private IList<Product> _apps;

        #endregion

        #region Methods

        /// <summary>
        /// The program's own catalogue entry: the product named as the running program's assembly
        /// (GalnoNia); null when the catalogue has none.
        /// </summary>
        public async Task<Product> GetSoftHubProduct()
        {
            var ownName = Assembly.GetEntryAssembly()?.GetName().Name;
            var apps = await ReadAppsTaskAsync();
            return apps.FirstOrDefault(x => string.Equals(x.Name, ownName, StringComparison.OrdinalIgnoreCase));
        }

        public async Task<IList<Product>> ReadAppsTaskAsync()
        {
            await _readLock.WaitAsync();
            try
            {
                if (_apps != null)
                    return _apps;

                var request = await DatabaseService.GetRequestTaskAsync(
                    new GetRequest(new NameValueCollection()), DatabaseMethods.AppGetAll);
                var reqOs = await DatabaseService.GetRequestTaskAsync(
                    new GetRequest(new NameValueCollection()), DatabaseMethods.SupportedAppOsGetAll);
                if (!request.IsExecutedNormally || request.StatusCode != HttpStatusCode.OK ||
                    !reqOs.IsExecutedNormally || reqOs.StatusCode != HttpStatusCode.OK)
                    return new List<Product>();

                var apps = request.GetResults<Product>();
                var supportedOs = reqOs.GetResults<SupportedAppOs>();
                var translations = await AdditionalTranslationService.ReadAdditionalTranslationsTaskAsync();
                var platform = PlatformUtils.GetPlatformType();

                foreach (var app in apps)
                {
                    // OsId holds the PlatformType value.
                    app.SupportedOs = supportedOs.Where(x => x.AppId == app.Id).Select(x => (PlatformType)x.OsId).ToList();
                    app.IsSupportedOnThePlatform = app.SupportedOs.Contains(platform);
                    app.SmallDescriptionTag = translations.FirstOrDefault(x => x.Id == app.SmallDescriptionId)?.Tag;

                    SetImageAsync(app);
                }

                _apps = apps;
                return _apps;
            }
            finally
            {
                _readLock.Release();
            }
        }

        private async void SetImageAsync(Product app)
        {
            if (string.IsNullOrWhiteSpace(app.ImageLink))
                return;

            ProgressService.AddWaiter();
            var res = await WebService.ExecuteRequestTaskAsync(new BitmapRequest(app.ImageLink), false);
            app.Image = res.Result as Avalonia.Media.Imaging.Bitmap;
            ProgressService.RemoveWaiter();
        }

        #endregion
    }
}
