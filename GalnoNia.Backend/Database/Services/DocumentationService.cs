/*
 * Loads documentation entries and programming languages through the database service, caches the
 * entries, and links each one to its app and language. ReadDocumentationsTaskAsync requests both
 * lists. On the first call where both succeed, it stores the entries in _docs and lets PostPrepare
 * resolve App and ProgLang from AppService's apps and the fetched languages. PostPrepare then
 * starts SetImageAsync for each entry that has a language; this fetches the language icon through
 * WebService while ProgressService counts it as a waiter.
 */
using System;
using Hypocrite.Core.Container;
using GalnoNia.Backend.Database.InternalServices.Interfaces;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.DataHolders;
using GalnoNia.Backend.Extensions;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.Backend.Services.Requests;
using Hypocrite.Core.Interfaces;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

namespace GalnoNia.Backend.Database.Services
{
    public class DocumentationService : IDocumentationService
    {
        #region Fields

        [Injection]
        private IDatabaseService DatabaseService { get; set; }

        [Injection]
        private IAppService AppService { get; set; }

        [Injection]
        private IWindowProgressService ProgressService { get; set; }

        [Injection]
        private IWebService WebService { get; set; }
        private IList<Documentation> _docs;

        #endregion

        #region Methods

        public async Task<IList<Documentation>> ReadDocumentationsTaskAsync()
        {
            var request = await DatabaseService.GetRequestTaskAsync(
                new GetRequest(new NameValueCollection()), DatabaseMethods.DocumentationGetAll);
            var reqPl = await DatabaseService.GetRequestTaskAsync(
                new GetRequest(new NameValueCollection()), DatabaseMethods.ProgrammingLanguageGetAll);

            // Both requests run on every call, and once _docs is set it is returned whatever their
            // outcome. If a request fails before anything is cached, a new empty list is returned
            // and _docs stays null, so a later call tries again.
            if (!request.IsExecutedNormally || _docs != null || !reqPl.IsExecutedNormally)
                return _docs ?? new List<Documentation>();

            _docs = request.GetResults<Documentation>();
            await PostPrepare(reqPl.GetResults<ProgrammingLanguage>());
            return _docs;
        }

        private async Task PostPrepare(IList<ProgrammingLanguage> languages)
        {
            var apps = await AppService.ReadAppsTaskAsync();
            foreach (var doc in _docs)
            {
                doc.App = apps.FirstOrDefault(x => x.Id == doc.AppId);
                doc.ProgLang = languages.FirstOrDefault(x => x.Id == doc.ProgLangId);

                // This call is not awaited, so entries are returned before their icons arrive.
                // Each icon is set on the shared language object later; an entry whose language is
                // not in the list has no icon to fetch.
                if (doc.ProgLang != null)
                    SetImageAsync(doc);
            }
        }

        private async void SetImageAsync(Documentation d)
        {
            ProgressService.AddWaiter();
            // The language is read once here, and the bitmap is assigned to that object; the value
            // is null when the result is not a Bitmap.
            var pl = d.ProgLang;
            var res = await WebService.ExecuteRequestTaskAsync(new BitmapRequest(d.ProgLang.ImageLink), false);
            pl.Image = res.Result as Avalonia.Media.Imaging.Bitmap;
            ProgressService.RemoveWaiter();
        }
        #endregion
    }
}
