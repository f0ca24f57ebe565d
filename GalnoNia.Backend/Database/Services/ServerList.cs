using System.Collections.Specialized;
using System.Net;
using Avalonia.Media.Imaging;
using Hypocrite.Core.Interfaces;
using GalnoNia.Backend.Database.InternalServices.Interfaces;
using GalnoNia.Backend.Extensions;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.Backend.Services.Requests;

namespace GalnoNia.Backend.Database.Services
{
    /// <summary>
    /// A list read from the server once and then kept, as DocumentationService keeps its docs. A
    /// failed read gives an empty list and is tried again on the next call.
    /// </summary>
    internal class ServerList<T>
    {
        private readonly SemaphoreSlim _readLock = new(1, 1);
        private IList<T> _items;

        /// <summary>
        /// read gives the list, or null when the server did not answer it.
        /// </summary>
        public async Task<IList<T>> GetTaskAsync(Func<Task<IList<T>>> read)
        {
            await _readLock.WaitAsync();
            try
            {
                return (_items ??= await read()) ?? new List<T>();
            }
            finally
            {
                _readLock.Release();
            }
        }
    }

    /// <summary>
    /// Reads for the kept lists.
    /// </summary>
    internal static class ServerList
    {
        /// <summary>
        /// Every row of a server method; null unless the server answers with 200.
        /// </summary>
        public static async Task<IList<T>> ReadAllTaskAsync<T>(IDatabaseService databaseService, string method)
        {
            var request = await databaseService.GetRequestTaskAsync(new GetRequest(new NameValueCollection()), method);
            return request.IsExecutedNormally && request.StatusCode == HttpStatusCode.OK ? request.GetResults<T>() : null;
        }

        /// <summary>
        /// The picture at link (null when there is none), counted as a waiter of the progress mark.
        /// </summary>
        public static async Task<Bitmap> LoadImageTaskAsync(IWebService webService, IWindowProgressService progressService, string link)
        {
            if (string.IsNullOrWhiteSpace(link))
                return null;

            progressService.AddWaiter();
            var res = await webService.ExecuteRequestTaskAsync(new BitmapRequest(link), false);
            progressService.RemoveWaiter();
            return res.Result as Bitmap;
        }
    }
}
