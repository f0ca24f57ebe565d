using System.Collections.Specialized;
using System.Net;
using Avalonia.Media.Imaging;
using Hypocrite.Core.Container;
using Hypocrite.Core.Interfaces;
using Hypocrite.Core.Logging.Interfaces;
using Prism.Commands;
using GalnoNia.Backend.Database.InternalServices.Interfaces;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.DataHolders;
using GalnoNia.Backend.Extensions;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.Backend.Services.Requests;
using GalnoNia.Native.Utils;

namespace GalnoNia.Backend.Database.Services
{
    /// <summary>
    /// Loads the adverts once and keeps them: texts as translation tags, images and logo loaded
    /// afterwards, and a command that opens the advert's link and logs the visit.
    /// </summary>
    public class AdvertisingService : IAdvertisingService
    {
        #region Fields

        [Injection]
        private IDatabaseService DatabaseService { get; set; }

        [Injection]
        private IAdditionalTranslationService AdditionalTranslationService { get; set; }

        [Injection]
        private ISpyLogService SpyLogService { get; set; }

        [Injection]
        private IWindowProgressService ProgressService { get; set; }

        [Injection]
        private IWebService WebService { get; set; }

        [Injection]
        private ILoggingService LoggingService { get; set; }

        private readonly SemaphoreSlim _readLock = new(1, 1);
        private IList<Advertising> _advertising;

        #endregion

        #region Methods

        public async Task<IList<Advertising>> ReadAdvertisingTaskAsync()
        {
            await _readLock.WaitAsync();
            try
            {
                if (_advertising != null)
                    return _advertising;

                var request = await DatabaseService.GetRequestTaskAsync(
                    new GetRequest(new NameValueCollection()), DatabaseMethods.AdvertisingGetAll);
                if (!request.IsExecutedNormally || request.StatusCode != HttpStatusCode.OK)
                    return new List<Advertising>();

                var ads = request.GetResults<Advertising>();
                var translations = await AdditionalTranslationService.ReadAdditionalTranslationsTaskAsync();

                foreach (var ad in ads)
                {
                    ad.DescriptionTag = translations.FirstOrDefault(x => x.Id == ad.DescriptionId)?.Tag;
                    ad.ButtonTextTag = translations.FirstOrDefault(x => x.Id == ad.ButtonTextId)?.Tag;
                    var current = ad;
                    ad.GoByLinkCommand = new DelegateCommand(() => OnGoByLink(current));

                    SetImagesAsync(ad);
                }

                _advertising = ads;
                return _advertising;
            }
            finally
            {
                _readLock.Release();
            }
        }

        private async void OnGoByLink(Advertising ad)
        {
            if (string.IsNullOrWhiteSpace(ad.ButtonLink))
                return;

            try
            {
                PlatformUtils.OpenLink(ad.ButtonLink);
                await SpyLogService.WriteAdvertisingOpenLogTaskAsync(ad);
            }
            catch (Exception e)
            {
                LoggingService.Error("Error while opening the advertising link " + ad.ButtonLink, e);
            }
        }

        private async void SetImagesAsync(Advertising ad)
        {
            ProgressService.AddWaiter();
            if (!string.IsNullOrWhiteSpace(ad.ImageLink))
                ad.Image = (await WebService.ExecuteRequestTaskAsync(new BitmapRequest(ad.ImageLink), false)).Result as Bitmap;
            if (!string.IsNullOrWhiteSpace(ad.LogoLink))
                ad.Logo = (await WebService.ExecuteRequestTaskAsync(new BitmapRequest(ad.LogoLink), false)).Result as Bitmap;
            ProgressService.RemoveWaiter();
        }

        #endregion
    }
}
