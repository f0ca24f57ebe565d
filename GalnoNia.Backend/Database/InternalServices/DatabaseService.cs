/*
 * Builds and sends backend API requests. Each of the three public send methods does the same three
 * steps: it fills in default parameters, sets the URL from the method name when none is set, and
 * passes the request to the injected web service, returning its result. The injected security
 * service supplies the identifier and version values added to each request.
 */
using Hypocrite.Core.Container;
using GalnoNia.Backend.Database.InternalServices.Interfaces;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.Backend.Services.Requests;
using GalnoNia.Backend.Utils;
using GalnoNia.Native.Utils;

namespace GalnoNia.Backend.Database.InternalServices;

internal class DatabaseService : IDatabaseService
{
    [Injection] ISecurityService SecurityService { get; set; }
    [Injection] IWebService WebService { get; set; }

    public async Task<RequestResult> GetRequestTaskAsync(GetRequest request, string method)
    {
        PrepareDataRequest(request.KeyValuePairs);
        CommonPrepare(request, method);

        return await WebService.ExecuteRequestTaskAsync(request);
    }

    public async Task<RequestResult> PostRequestTaskAsync(PostRequest request, string method)
    {
        PrepareDataRequest(request.KeyValuePairs);
        CommonPrepare(request, method);

        return await WebService.ExecuteRequestTaskAsync(request);
    }

    public async Task<RequestResult> PutRequestTaskAsync(PutRequest request, string method)
    {
        PrepareDataRequest(request.KeyValuePairs);
        CommonPrepare(request, method);

        return await WebService.ExecuteRequestTaskAsync(request);
    }

    private void CommonPrepare(DatabaseRequest request, string method)
    {
        // A URL already set on the request is kept, so a caller can target another endpoint. Only
        // a null URL is built, from the API base plus the method name, joined directly with no
        // separator added.
        if (request.Url == null)
        {
            request.Url = Constants.API_URL + method;
        }
    }

    /// <summary>
    /// Adds four defaults under the keys "default", "userHash", "appId" and "appVersion". The
    /// "default" value comes from Cryptography.SecretKey, and appId falls back to "-1".
    /// </summary>
    public void PrepareDataRequest(System.Collections.Specialized.NameValueCollection collection)
    {
        AddIfDoesNotExists(collection, "default", Cryptography.SecretKey);
        AddIfDoesNotExists(collection, "userHash", SecurityService.GetIdentifier());
        AddIfDoesNotExists(collection, "appId", "-1");
        AddIfDoesNotExists(collection, "appVersion", SecurityService.GetSoftHubVersion());
    }

    private void AddIfDoesNotExists(System.Collections.Specialized.NameValueCollection collection, string key,
        string value)
    {
        // The key check is needed because NameValueCollection.Add on an existing key appends a
        // second value instead of replacing it. Values the caller already set stay as they are.
        if (!collection.AllKeys.Contains(key))
        {
            collection.Add(key, value);
        }
    }
}
