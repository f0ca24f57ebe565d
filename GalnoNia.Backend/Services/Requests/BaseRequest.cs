using Hypocrite.Core.Logging.Interfaces;
using System.Net.Http;
using System.Threading.Tasks;

namespace GalnoNia.Backend.Services.Requests;

public abstract class BaseRequest
{
    /// <summary>
    /// Holds the value the last Execute produced; BitmapRequest clears it first.
    /// </summary>
    protected volatile object _result;

    public abstract Task<RequestResult> Execute(ILoggingService loggingService,
        HttpClient httpClient);
}
