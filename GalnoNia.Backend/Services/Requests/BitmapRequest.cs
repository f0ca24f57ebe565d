using GalnoNia.Backend.DataHolders;
using GalnoNia.Backend.Extensions;
using Hypocrite.Core.Logging.Interfaces;
using Avalonia.Media.Imaging;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace GalnoNia.Backend.Services.Requests;

public class
    BitmapRequest : BaseRequest
{
    private readonly string _url;
    private readonly Action<float> _progressChanged;

    public BitmapRequest(string url, Action<float> progressChanged = null)
    {
        _url = url;
        _progressChanged = progressChanged;
    }


    public override async Task<RequestResult> Execute(ILoggingService loggingService,
        HttpClient httpClient)
    {
        // Cleared first so a failed run reports failure rather than the previous bitmap.
        _result = null;

        try
        {
            var request = new DataRequest(_url, _progressChanged);

            var result = await request.Execute(loggingService, httpClient);

            var stream = new MemoryStream(result.Result as byte[]);
            stream.Seek(0, SeekOrigin.Begin);

            _result = new Bitmap(stream);
        }
        catch (Exception e)
        {
            loggingService.Error("Exception while downloading image from uri: " + _url + ", the exception: ", e);
        }

        // Status is OK even on failure; callers must check the success flag instead.
        return new RequestResult(_result != null, _result, HttpStatusCode.OK);
    }
}
