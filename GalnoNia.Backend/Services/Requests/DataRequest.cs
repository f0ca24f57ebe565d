using GalnoNia.Backend.Extensions;
using Hypocrite.Core.Logging.Interfaces;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace GalnoNia.Backend.Services.Requests;

public class DataRequest : BaseRequest
{
    private readonly string _url;
    private readonly Action<float> _progressChanged;



    public DataRequest(string url, Action<float> progressChanged = null)
    {
        _url = url;
        _progressChanged = progressChanged;
    }

    public override async Task<RequestResult> Execute(ILoggingService loggingService,
        HttpClient httpClient)
    {
        try
        {
            // Disposed when the method exits; ToArray copies the bytes out beforehand.
            using var binaryStream = new MemoryStream();
            await httpClient.DownloadAsync(_url, binaryStream, _progressChanged);

            var result = binaryStream.ToArray();
            return new RequestResult(true, result, HttpStatusCode.OK);
        }
        catch (Exception e)
        {
            loggingService.Error("Exception while downloading data from uri: " + _url +
                                 ", the exception: ", e);
        }

        // Any exception becomes NotFound with an empty array, so Result is never null.
        return new RequestResult(false, Array.Empty<byte>(), HttpStatusCode.NotFound);
    }
}
