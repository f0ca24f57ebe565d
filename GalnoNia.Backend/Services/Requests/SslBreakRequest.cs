using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Hypocrite.Core.Logging.Interfaces;
using GalnoNia.Backend.Utils;

namespace GalnoNia.Backend.Services.Requests;

public class SslBreakRequest : BaseRequest
{
    /// <summary>
    /// Downloads one file into the temp folder and retries on any failure. Only the final outcome
    /// is reported.
    /// </summary>
    public override async Task<RequestResult> Execute(ILoggingService loggingService, HttpClient httpClient)
    {
        _result = false;
        
        try
        {
            // Counter goes above 10 only after the 11th failed attempt, so the loop makes at most
            // 11 tries about 100 ms apart.
            var counter = 0;
            while (true)
            {
                try
                {
                    var getResponse = await httpClient.GetAsync(_sslBreakPath);
                    getResponse.EnsureSuccessStatusCode();

                    // FileMode.Create overwrites the file left by an earlier run.
                    await using (FileStream fs = new FileStream(Path.Combine(Path.GetTempPath(), _sslBreakOutName),
                        FileMode.Create))
                    {
                        await getResponse.Content.CopyToAsync(fs);
                    }

                    _result = true;

                    // Status is OK on success and also on failure, so callers must read
                    // IsExecutedNormally.
                    return new RequestResult((bool)_result, _result, System.Net.HttpStatusCode.OK);
                }
                catch
                {
                    await Task.Delay(100);

                    counter++;
                    if (counter > 10)
                        break;
                }
            }

            _result = false;
        }
        catch (Exception ex)
        {
            loggingService.Error("Exception while breaking ssl, the exception: ", ex);
        }
        
        return new RequestResult((bool)_result, _result, System.Net.HttpStatusCode.OK);
    }

    private readonly string _sslBreakPath = "https://raw.githubusercontent.com/CybeDex/container/main/logos/logo.ico";
    private readonly string _sslBreakOutName = "test.ico";
}
