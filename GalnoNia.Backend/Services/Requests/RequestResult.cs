using System.Net;

namespace GalnoNia.Backend.Services.Requests;

/// <summary>
/// Result holds the response text for web requests, but a boolean for SslBreakRequest, so callers
/// cast it by request type.
/// </summary>
public struct RequestResult(bool isExecutedNormally, object result, HttpStatusCode statusCode)
{
    public bool IsExecutedNormally { get; set; } = isExecutedNormally;
    public object Result { get; set; } = result;
    public HttpStatusCode StatusCode { get; set; } = statusCode;
}
