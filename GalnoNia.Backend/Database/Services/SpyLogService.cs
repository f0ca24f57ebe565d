/*
 * Records usage events by building a Log with a LogType and the id of the related app,
 * advertisement, documentation entry or additional app, then posting it. Each public method fills
 * only the fields for its own event and hands the Log to SendLog. SendLog stamps the user
 * identifier from SecurityService, turns the object into a name-value collection with JsonHelper,
 * and posts it to DatabaseMethods.LogUpdate.
 */
using System.Threading.Tasks;
using Hypocrite.Core.Container;
using GalnoNia.Backend.Database.InternalServices.Interfaces;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.DataHolders;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.Backend.Services.Requests;
using GalnoNia.Backend.Utils;

namespace GalnoNia.Backend.Database.Services
{
    public class SpyLogService : ISpyLogService
    {
        #region Fields
        [Injection]
        private ISecurityService SecurityService { get; set; }

        [Injection]
        private IDatabaseService DatabaseService { get; set; }

        #endregion

        #region Methods
        public async Task WriteAdditionalAppDownloadLogTaskAsync(AdditionalApp app)
        {
            var log = new Log()
            {
                LogType = LogType.AdditionalApp,
                AdditionalAppId = app.Id
            };

            await SendLog(log);
        }

        public async Task WriteAdvertisingOpenLogTaskAsync(Advertising ad)
        {
            var log = new Log()
            {
                LogType = LogType.Advertising,
                AdvertisingId = ad.Id
            };

            await SendLog(log);
        }

        /// <summary>
        /// This writer accepts a null app and logs AppId -1 for it; AppVersion is always the string
        /// "-".
        /// </summary>
        public async Task WriteAppEnterLogTaskAsync(Product app)
        {
            var log = new Log()
            {
                LogType = LogType.AppStart,
                AppId = app?.Id ?? -1,
                AppVersion = "-"
            };

            await SendLog(log);
        }

        public async Task WriteDocsOpenLogTaskAsync(Documentation docs)
        {
            var log = new Log()
            {
                LogType = LogType.Docs,
                DocsId = docs.Id,
            };

            await SendLog(log);
        }

        private async Task SendLog(Log log)
        {
            // UserHash is set here, just before serialization, so none of the public writers fill
            // it themselves.
            log.UserHash = SecurityService.GetIdentifier();
            var data = JsonHelper.GenerateCollectionFromObjectWithLowFirst(log);
            await DatabaseService.PostRequestTaskAsync(new PostRequest(data), DatabaseMethods.LogUpdate);
        }
        #endregion
    }
}
