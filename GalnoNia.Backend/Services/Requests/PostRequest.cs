using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Hypocrite.Core.Logging.Interfaces;
using GalnoNia.Backend.Utils;
using System.Linq;
using System.Collections.Specialized;
using System;

namespace GalnoNia.Backend.Services.Requests;

/// <summary>
/// Sends its query pairs in the URL with an empty POST body. Conflict marks failures that happened
/// before any response arrived.
/// </summary>
internal class PostRequest : DatabaseRequest
{
    public PostRequest(NameValueCollection keyValuePairs, string? url = null)
    {
        Url = url;
        KeyValuePairs = keyValuePairs;
    }

    public override async Task<RequestResult> Execute(ILoggingService loggingService, HttpClient httpClient)
    {
        // Without a URL nothing is sent, and the caller gets a failed result instead of an
        // exception.
        if (Url is null)
        {
            loggingService.Warn($"Url is null while posting data with dict: {KeyValuePairs}");

            return new RequestResult(false, string.Empty, HttpStatusCode.Conflict);
        }
        
        try
        {
            // Every key is copied with its value into a dictionary for the query string. Duplicate
            // values under one key come back from NameValueCollection as one comma-joined string.
            var urlStr = CommonHelper.GetUriWithQueryString(Url, KeyValuePairs.AllKeys.ToDictionary(k => k, k => KeyValuePairs[k]!));

            Response = await httpClient.PostAsync(urlStr, null);

            var resultResponse = await Response.Content.ReadAsStringAsync();
            
            // Any HTTP status counts as executed normally. Callers must check StatusCode to tell a
            // 404 from a 200.
            return new RequestResult(true, resultResponse, Response.StatusCode);
        }
        catch (Exception ex)
        {
            loggingService.Error($"Exception while posting data by uri: {Url} with dict: {KeyValuePairs}, the exception: ", ex);
        }
        
        return new RequestResult(false, string.Empty, HttpStatusCode.Conflict);
    }
}
