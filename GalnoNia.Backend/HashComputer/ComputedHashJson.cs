namespace HashComputer.Backend.Entities;

/// <summary>
/// The computed_hash.json of a product build: its version, the total size of its files and the
/// hash of each file keyed by its path relative to the build folder, with '/' separators.
/// </summary>
public class ComputedHashJson
{
    public string Version { get; set; }
    public ulong TotalSize { get; set; }
    public Dictionary<string, string> ComputedHashes { get; set; } = new();
}

/// <summary>
/// What ComputerService.ComputeHashPure hashes: every file under Path, on TaskNumber threads.
/// </summary>
public class ComputeHashOptions
{
    public string Path { get; set; }
    public int TaskNumber { get; set; } = 1;
}
