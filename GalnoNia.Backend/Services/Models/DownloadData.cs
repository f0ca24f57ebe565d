using System;

namespace GalnoNia.Backend.Services.Models;

public struct DownloadData
{
    public DownloadUpdateType UpdateType { get; set; }
    /// <summary>
    /// CurrentAndTotal holds raw counts, and Progress is stored apart from them rather than
    /// computed.
    /// </summary>
    public float Progress { get; set; }
    public ulong DownloadSpeed { get; set; }
    public (ulong current, ulong total) CurrentAndTotal { get; set; }
}
