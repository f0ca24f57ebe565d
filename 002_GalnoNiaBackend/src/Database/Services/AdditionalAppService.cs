using System.Collections.Specialized;
using System.Net;
using Hypocrite.Core.Container;
using Hypocrite.Core.Interfaces;
using GalnoNia.Backend.Database.InternalServices.Interfaces;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.DataHolders;
using GalnoNia.Backend.Extensions;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.Backend.Services.Requests;

namespace GalnoNia.Backend.Database.Services
{
    /// <summary>
    /// Loads the add-ons once and keeps them; their images arrive afterwards.
    /// </summary>
    public class AdditionalAppService : IAdditionalAppService
    {
        #region Fields

        [Injection]
        private IDatabaseService DatabaseService { get; set; }

        [Injection]
        private IWindowProgressService ProgressService { get; set; }

        [Injection]
        private IWebService WebService { get; set; }

        private readonly SemaphoreSlim _readLock = new(1, 1);
        private IList<AdditionalApp> _apps;

        #endregion

        #region Methods

        public async Task<IList<AdditionalApp>> ReadAdditionalAppsTaskAsync()
        {
            await _readLock.WaitAsync();
            try
            {
                if (_apps != null)
                    return _apps;

                var request = await DatabaseService.GetRequestTaskAsync(
                    new GetRequest(new NameValueCollection()), DatabaseMethods.AdditionalAppGetAll);
                if (!request.IsExecutedNormally || request.StatusCode != HttpStatusCode.OK)
                    return new List<AdditionalApp>();

                _apps = request.GetResults<AdditionalApp>();
                foreach (var app in _apps)
                    SetImageAsync(app);

                return _apps;
            }
            finally
            {
                _readLock.Release();
            }
        }

        private async void SetImageAsync(AdditionalApp app)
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
