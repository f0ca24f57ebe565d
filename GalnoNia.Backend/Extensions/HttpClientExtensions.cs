namespace GalnoNia.Backend.Extensions;

public static class HttpClientExtensions
{
    /// <summary>
    /// Copies the body of url into destination. progress gets the share done (0..1) when the
    /// server gives the length. A non-success status throws.
    /// </summary>
    public static async Task DownloadAsync(this HttpClient client, string url, Stream destination,
        Action<float> progress = null)
    {
        using var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
        response.EnsureSuccessStatusCode();

        var total = response.Content.Headers.ContentLength;
        await using var source = await response.Content.ReadAsStreamAsync();

        var buffer = new byte[81920];
        long done = 0;
        int read;
        while ((read = await source.ReadAsync(buffer)) > 0)
        {
            await destination.WriteAsync(buffer.AsMemory(0, read));
            done += read;
            if (total > 0)
                progress?.Invoke((float)done / total.Value);
        }
    }
}
