using System.Net;
using Hypocrite.Core.Logging.Interfaces;

namespace GalnoNia.Backend.Services.Requests;

/// <summary>
/// Downloads url into the file at path, reporting each chunk's byte count. A non-success status, an
/// error or a cancellation fails the request and leaves no partial file behind.
/// </summary>
public class FileRequest : BaseRequest
{
    private readonly string _url;
    private readonly string _path;
    private readonly Action<ulong> _onProgressChange;
    private readonly CancellationToken _cancellationToken;

    public FileRequest(string url, string path, Action<ulong> onProgressChange = null,
        CancellationToken cancellationToken = default)
    {
        _url = url;
        _path = path;
        _onProgressChange = onProgressChange;
        _cancellationToken = cancellationToken;
    }

    public override async Task<RequestResult> Execute(ILoggingService loggingService, HttpClient httpClient)
    {
        try
        {
            // ResponseHeadersRead returns once the headers arrive, so the body is streamed to disk
            // chunk by chunk instead of being buffered whole in memory first.
            using var response = await httpClient.GetAsync(_url, HttpCompletionOption.ResponseHeadersRead, _cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                loggingService.Warn($"Download of {_url} answered {(int)response.StatusCode}");
                return new RequestResult(false, null, response.StatusCode);
            }

            var directory = Path.GetDirectoryName(Path.GetFullPath(_path));
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);

            // The body is copied only after a success status and after the target folder exists;
            // File.Create overwrites any file already at the path.
            await using (var source = await response.Content.ReadAsStreamAsync(_cancellationToken))
            await using (var file = File.Create(_path))
            {
                var buffer = new byte[81920];
                int read;
                while ((read = await source.ReadAsync(buffer, _cancellationToken)) > 0)
                {
                    await file.WriteAsync(buffer.AsMemory(0, read), _cancellationToken);
                    // Reports only this chunk's size, not a running total, so a listener must add
                    // the values up. Reads can return fewer than 81,920 bytes, so chunk sizes
                    // vary.
                    _onProgressChange?.Invoke((ulong)read);
                }
            }

            return new RequestResult(true, _path, response.StatusCode);
        }
        catch (Exception e)
        {
            // A cancellation is expected, so it is not logged, but it still deletes the file and
            // fails the request.
            if (e is not OperationCanceledException)
                loggingService.Error("Exception while downloading file from uri: " + _url + ", the exception: ", e);

            // Both streams were disposed while leaving the using blocks, so the partial file is no
            // longer open and can be deleted.
            if (File.Exists(_path))
                File.Delete(_path);
        }

        return new RequestResult(false, null, HttpStatusCode.InternalServerError);
    }
}
