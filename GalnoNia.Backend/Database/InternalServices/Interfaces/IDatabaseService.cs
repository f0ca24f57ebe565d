/*
 * Declares the GET, POST and PUT send operations of the database service, each taking an API
 * method name, plus the default-parameter filling step.
 */
using GalnoNia.Backend.Services.Requests;

namespace GalnoNia.Backend.Database.InternalServices.Interfaces;

internal interface IDatabaseService
{
    void PrepareDataRequest(System.Collections.Specialized.NameValueCollection collection);
    Task<RequestResult> PostRequestTaskAsync(PostRequest request, string method);
    Task<RequestResult> PutRequestTaskAsync(PutRequest request, string method);
    Task<RequestResult> GetRequestTaskAsync(GetRequest request, string method);
}
