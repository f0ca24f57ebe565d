/*
 * Declares the HTTP layer: sending requests, holding an auth token, and checking internet
 * connectivity.
 */
using System.Net.Http.Headers;

namespace GalnoNia.Backend.Services.Interfaces;

public interface IWebService
{
    bool HasInternetConnection { get; }

    /// <summary>
    /// Callers that omit force pass false.
    /// </summary>
    Task<Requests.RequestResult> ExecuteRequestTaskAsync(Requests.BaseRequest request, bool force = false);

    void SetToken(string token);
    void ResetToken();
    Task<bool> CheckInternetConnection();
}
