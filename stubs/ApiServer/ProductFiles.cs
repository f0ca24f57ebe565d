// Stands in for the program's server: product build files and their computed_hash.json.
// Layout: Data/Products/<product>/<version folder>/<platform folder>/<files>, with an optional
// Data/Products/<product>/<version folder>/version.txt (else the folder name is the version).
// Served version: the folder named in Data/Products/<product>/current.txt, else the highest version folder.
using System.Security.Cryptography;
using System.Text.Json;

namespace GalnoNia.ApiServer;

public class ProductFiles(string root)
{
    private const string HashFileName = "computed_hash.json";

    public IResult Serve(string product, string platform, string path)
    {
        if (!IsPlainName(product) || !IsPlainName(platform) || string.IsNullOrEmpty(path))
            return Results.NotFound();

        var versionDir = ServedVersionFolder(product);
        if (versionDir == null)
            return Results.NotFound();

        var platformDir = Path.Combine(versionDir, platform);
        if (!Directory.Exists(platformDir) || !Directory.EnumerateFiles(platformDir, "*", SearchOption.AllDirectories).Any())
            return Results.NotFound();

        if (path == HashFileName)
            return Results.Bytes(HashJson(platformDir, ReadVersion(versionDir)), "application/json");

        var basePath = Path.GetFullPath(platformDir) + Path.DirectorySeparatorChar;
        var fullPath = Path.GetFullPath(Path.Combine(platformDir, path));
        if (!fullPath.StartsWith(basePath, StringComparison.Ordinal) || !File.Exists(fullPath))
            return Results.NotFound();

        return Results.File(fullPath, "application/octet-stream");
    }

    /// <summary>Prints what is served for every product and platform folder (and hashes them).</summary>
    public void PrintAll()
    {
        if (!Directory.Exists(root)) return;
        foreach (var productDir in Directory.GetDirectories(root).Order())
        {
            var product = Path.GetFileName(productDir);
            var versionDir = ServedVersionFolder(product);
            if (versionDir == null)
            {
                Console.WriteLine($"[products] {product}: no build (no version folder)");
                continue;
            }
            foreach (var platformDir in Directory.GetDirectories(versionDir).Order())
            {
                var hashes = JsonSerializer.Deserialize<ComputedHash>(HashJson(platformDir, ReadVersion(versionDir)));
                Console.WriteLine($"[products] {product}/{Path.GetFileName(platformDir)}: version {hashes.Version} " +
                                  $"from {Path.GetFileName(versionDir)}, {hashes.ComputedHashes.Count} files, {hashes.TotalSize} bytes");
            }
        }
    }

    private string ServedVersionFolder(string product)
    {
        var productDir = Path.Combine(root, product);
        if (!Directory.Exists(productDir)) return null;

        var currentFile = Path.Combine(productDir, "current.txt");
        if (File.Exists(currentFile))
        {
            var pinned = File.ReadAllText(currentFile).Trim();
            if (IsPlainName(pinned) && Directory.Exists(Path.Combine(productDir, pinned)))
                return Path.Combine(productDir, pinned);
            Console.WriteLine($"[products] {product}: current.txt names '{pinned}', which is not a folder; using the highest version");
        }

        return Directory.GetDirectories(productDir)
            .OrderByDescending(d => ParseVersion(Path.GetFileName(d)))
            .ThenByDescending(d => d, StringComparer.Ordinal)
            .FirstOrDefault();
    }

    private static Version ParseVersion(string folderName)
    {
        var text = folderName.TrimStart('v', 'V');
        if (int.TryParse(text, out var major)) return new Version(major, 0);
        return Version.TryParse(text, out var v) ? v : new Version(0, 0);
    }

    private static string ReadVersion(string versionDir)
    {
        var file = Path.Combine(versionDir, "version.txt");
        return File.Exists(file) ? File.ReadAllText(file).Trim() : Path.GetFileName(versionDir).TrimStart('v', 'V');
    }

    /// <summary>
    /// computed_hash.json: Version, TotalSize and ComputedHashes (relative path with '/' -> MD5 hex upper
    /// case, as the client's CommonHelper.CreateMD5 writes it), worked out from the files.
    /// </summary>
    private static byte[] HashJson(string platformDir, string version)
    {
        var files = Directory.GetFiles(platformDir, "*", SearchOption.AllDirectories)
            .Select(f => (Full: f, Relative: Path.GetRelativePath(platformDir, f).Replace('\\', '/')))
            .Where(f => f.Relative != HashFileName)
            .OrderBy(f => f.Relative, StringComparer.Ordinal)
            .ToList();
        var hashes = new ComputedHash
        {
            Version = version,
            TotalSize = (ulong)files.Sum(f => new FileInfo(f.Full).Length),
            ComputedHashes = files.ToDictionary(f => f.Relative, f =>
            {
                using var stream = File.OpenRead(f.Full);
                return Convert.ToHexString(MD5.HashData(stream));
            }),
        };
        return JsonSerializer.SerializeToUtf8Bytes(hashes, new JsonSerializerOptions { WriteIndented = true });
    }

    private static bool IsPlainName(string name) =>
        !string.IsNullOrWhiteSpace(name) && name != "." && name != ".." && name.IndexOfAny(['/', '\\']) < 0;

    private class ComputedHash
    {
        public string Version { get; set; }
        public ulong TotalSize { get; set; }
        public Dictionary<string, string> ComputedHashes { get; set; }
    }
}

public static class DataFolder
{
    /// <summary>
    /// GALNONIA_SERVER_DATA if set; else the source folder's Data/ (found above the build output), so
    /// edits to stubs/ApiServer/Data show at once; else the Data/ copied beside the build.
    /// </summary>
    public static string Find()
    {
        var fromEnv = Environment.GetEnvironmentVariable("GALNONIA_SERVER_DATA");
        if (!string.IsNullOrWhiteSpace(fromEnv)) return Path.GetFullPath(fromEnv);

        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            if (File.Exists(Path.Combine(dir.FullName, "ApiServer.csproj")) && Directory.Exists(Path.Combine(dir.FullName, "Data")))
                return Path.Combine(dir.FullName, "Data");
        }
        return Path.Combine(AppContext.BaseDirectory, "Data");
    }
}
