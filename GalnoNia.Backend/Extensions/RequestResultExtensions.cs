using Newtonsoft.Json.Linq;
using GalnoNia.Backend.Services.Requests;
using GalnoNia.Backend.Utils;

namespace GalnoNia.Backend.Extensions;

/// <summary>
/// Reads the text a web request returned as JSON.
/// </summary>
public static class RequestResultExtensions
{
    /// <summary>
    /// One object (or a string or enum, as JsonHelper.SmartParse reads them); default when the text
    /// does not parse.
    /// </summary>
    public static T GetResult<T>(this RequestResult requestResult)
    {
        try
        {
            return JsonHelper.SmartParse<T>(requestResult.Result as string ?? string.Empty);
        }
        catch (Exception)
        {
            return default;
        }
    }

    /// <summary>
    /// A JSON array of objects; an empty list when the text is not one, so callers can always
    /// iterate the answer.
    /// </summary>
    public static List<T> GetResults<T>(this RequestResult requestResult)
    {
        try
        {
            return JArray.Parse(requestResult.Result as string ?? string.Empty)
                .OfType<JObject>()
                .Select(x => JsonHelper.Parse<T>(x))
                .ToList();
        }
        catch (Exception)
        {
            return new List<T>();
        }
    }
}
