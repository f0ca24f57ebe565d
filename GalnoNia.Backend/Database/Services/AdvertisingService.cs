using Hypocrite.Core.Container;
using Hypocrite.Core.Interfaces;
using Prism.Commands;
using GalnoNia.Backend.Database.InternalServices.Interfaces;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.DataHolders;
using GalnoNia.Backend.Services.Interfaces;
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

        private readonly ServerList<Advertising> _advertising = new();

        #endregion

        #region Methods

        public Task<IList<Advertising>> ReadAdvertisingTaskAsync() => _advertising.GetTaskAsync(async () =>
        {
            var ads = await ServerList.ReadAllTaskAsync<Advertising>(DatabaseService, DatabaseMethods.AdvertisingGetAll);
            // A null read returns before the translations are requested.
            if (ads == null)
                return null;

            var translations = await AdditionalTranslationService.ReadAdditionalTranslationsTaskAsync();
            foreach (var ad in ads)
            {
                // An Id with no matching translation leaves the tag null rather than failing.
                ad.DescriptionTag = translations.FirstOrDefault(x => x.Id == ad.DescriptionId)?.Tag;
                ad.ButtonTextTag = translations.FirstOrDefault(x => x.Id == ad.ButtonTextId)?.Tag;
                var current = ad;
                // Each command is bound to the advert it was built for.
                ad.GoByLinkCommand = new DelegateCommand(() => OnGoByLink(current));

                SetImagesAsync(ad);
            }

            return ads;
        });

        /// <summary>
        /// async void as a command handler: the link opens first, then the visit is logged, and a
        /// failing log write does not reach the command.
        /// </summary>
        private async void OnGoByLink(Advertising ad)
        {
            PlatformUtils.OpenLink(ad.ButtonLink);
            await SpyLogService.WriteAdvertisingOpenLogTaskAsync(ad);
        }

        /// <summary>
        /// The image loads first, then the logo; if the image load throws, the logo is never
        /// loaded.
        /// </summary>
        private async void SetImagesAsync(Advertising ad)
        {
            ad.Image = await ServerList.LoadImageTaskAsync(WebService, ProgressService, ad.ImageLink);
            ad.Logo = await ServerList.LoadImageTaskAsync(WebService, ProgressService, ad.LogoLink);
        }

        #endregion
    }
}
