using GalnoNia.Backend.Utils;
using Hypocrite.Core.Logging.Interfaces;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace GalnoNia.Backend.Services.Requests;

internal class GetRequest : DatabaseRequest
{
    public GetRequest(NameValueCollection keyValuePairs, string url = null)
    {
        Url = url;
        KeyValuePairs = keyValuePairs;
    }


    public override async Task<RequestResult> Execute(ILoggingService loggingService,
        HttpClient httpClient)
    {
        // A missing Url returns Conflict without sending anything.
        if (Url == null)
        {
            loggingService.Warn("Url is null while posting data");
            return new RequestResult(false, string.Empty, HttpStatusCode.Conflict);
        }

        try
        {
            // Keys with several values arrive comma-joined, as the NameValueCollection indexer
            // returns them.
            var requestUrl = CommonHelper.GetUriWithQueryString(Url,
                KeyValuePairs.AllKeys.ToDictionary(k => k,
                    k => KeyValuePairs[k]));

            Response = await httpClient.GetAsync(requestUrl);
            var result = await Response.Content.ReadAsStringAsync();

            // Success is true for any received response, including error statuses; check
            // StatusCode.
            return new RequestResult(true, result, Response.StatusCode);
        }
        catch (Exception e)
        {
            loggingService.Error("Exception while posting data by uri: " + Url +
                                 ", the exception: ", e);
        }

        // Every exception, including a null KeyValuePairs, is reported as InternalServerError with
        // an empty body.
        return new RequestResult(false, string.Empty, HttpStatusCode.InternalServerError);
    }
}
