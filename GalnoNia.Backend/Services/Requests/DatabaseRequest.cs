using System.Collections.Specialized;
using System.Net.Http;

namespace GalnoNia.Backend.Services.Requests;

public abstract class DatabaseRequest : BaseRequest
{
    public HttpContent Content { get; set; }

    public string Url { get; set; }

    public NameValueCollection KeyValuePairs { get; set; }

    /// <summary>
    /// Holds the last response; GetRequest assigns it during Execute.
    /// </summary>
    public HttpResponseMessage Response { get; set; }
}
