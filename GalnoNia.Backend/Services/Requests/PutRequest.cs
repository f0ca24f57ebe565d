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
/// Like PostRequest, the pairs go into the query string, and Content, which may be null, is the
/// body.
/// </summary>
internal class PutRequest : DatabaseRequest
{
    public PutRequest(NameValueCollection keyValuePairs, string? url = null, HttpContent? content = null)
    {
        Url = url;
        KeyValuePairs = keyValuePairs;
        Content = content;
    }

    public override async Task<RequestResult> Execute(ILoggingService loggingService, HttpClient httpClient)
    {
        if (Url is null)
        {
            loggingService.Warn($"Url is null while posting data with dict: {KeyValuePairs}");

            return new RequestResult(false, string.Empty, HttpStatusCode.Conflict);
        }
        
        try
        {
            // Keys and values reach the URL exactly as they are in KeyValuePairs, including
            // comma-joined values for repeated keys.
            var urlStr = CommonHelper.GetUriWithQueryString(Url, KeyValuePairs.AllKeys.ToDictionary(k => k, k => KeyValuePairs[k]!));

            Response = await httpClient.PutAsync(urlStr, Content);

            var resultResponse = await Response.Content.ReadAsStringAsync();
            
            // Success here only means a response was read, so a 4xx or 5xx status still returns
            // true.
            return new RequestResult(true, resultResponse, Response.StatusCode);
        }
        catch (Exception ex)
        {
            loggingService.Error($"Exception while posting data by uri: {Url} with dict: {KeyValuePairs}, the exception: ", ex);
        }
        
        // An exception ends in InternalServerError, while a missing URL ends in Conflict.
        return new RequestResult(false, string.Empty, HttpStatusCode.InternalServerError);
    }
}
