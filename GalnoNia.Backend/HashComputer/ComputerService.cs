using System.Collections.Concurrent;
using System.Security.Cryptography;
using HashComputer.Backend.Entities;
using GalnoNia.Native.Utils;

namespace HashComputer.Backend.Services;

public interface IComputerService
{
    Task<ComputedHashJson> ComputeHashPure(ComputeHashOptions options);
}

/// <summary>
/// Hashes the files of an installed product the way its computed_hash.json does: MD5 as upper-case
/// hex (as CommonHelper.CreateMD5 prints it), keyed by relative path with '/'.
/// </summary>
public class ComputerService : IComputerService
{
    public async Task<ComputedHashJson> ComputeHashPure(ComputeHashOptions options)
    {
        return await Task.Run(() =>
        {
            var root = Path.GetFullPath(options.Path);
            var hashes = new ConcurrentDictionary<string, string>();
            long totalSize = 0;

            var files = Directory.Exists(root)
                ? Directory.GetFiles(root, "*", SearchOption.AllDirectories)
                : Array.Empty<string>();

            Parallel.ForEach(files, new ParallelOptions { MaxDegreeOfParallelism = Math.Max(1, options.TaskNumber) }, file =>
            {
                var relativePath = Path.GetRelativePath(root, file).Replace('\\', '/');
                // The hash lists themselves are not part of the build.
                if (relativePath is Constants.COMPUTED_HASH_FILENAME or Constants.TMP_COMPUTED_HASH_FILENAME)
                    return;

                using var stream = File.OpenRead(file);
                hashes[relativePath] = Convert.ToHexString(MD5.HashData(stream));
                Interlocked.Add(ref totalSize, stream.Length);
            });

            return new ComputedHashJson
            {
                TotalSize = (ulong)totalSize,
                ComputedHashes = new Dictionary<string, string>(hashes)
            };
        });
    }
}
