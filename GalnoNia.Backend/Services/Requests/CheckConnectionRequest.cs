using GalnoNia.Backend.Database.InternalServices.Interfaces;
using GalnoNia.Backend.DataHolders;
using GalnoNia.Backend.Utils;
using GalnoNia.Native.Utils;
using Hypocrite.Core.Logging.Interfaces;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace GalnoNia.Backend.Services.Requests;

internal class
    CheckConnectionRequest : BaseRequest
{
    /// <summary>
    /// Starts without query data; CalcConnectionUrl replaces it with the prepared request data
    /// appended.
    /// </summary>
    public static string CheckConnectionUrl { get; private set; } = Constants.API_URL + DatabaseMethods.HelpersCheckInternetConnection;

    /// <summary>
    ///     Method for configuring url addresses
    /// </summary>
    /// <param name="databaseService"></param>
    public static void CalcConnectionUrl(IDatabaseService databaseService)
    {
        var notRatedUrl = Constants.API_URL + DatabaseMethods.HelpersCheckInternetConnection;

        var data = new NameValueCollection();
        databaseService.PrepareDataRequest(data);

        CheckConnectionUrl =
            CommonHelper.GetUriWithQueryString(notRatedUrl,
                data.AllKeys.ToDictionary(k => k, k => data[k]));
    }

    public override async Task<RequestResult> Execute(ILoggingService loggingService,
        HttpClient httpClient)
    {
        // Set before the try, so an exception returns false.
        _result = false;

        try
        {
            var currTry = 0;
            // Up to three tries on a non-200 answer; an exception ends all of them at once.
            while (currTry < 3)
            {
                using var response = await httpClient.GetAsync(CheckConnectionUrl);

                _result = response.StatusCode == HttpStatusCode.OK;
                if ((bool)_result) break;

                currTry++;
            }
        }
        catch (Exception e)
        {
            loggingService.Error("Exception while checking internet connection, the exception: ", e);
        }

        // The status is always OK; success lies only in the first argument.
        return new RequestResult((bool)_result, _result, HttpStatusCode.OK);
    }
}
