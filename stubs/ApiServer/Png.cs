// Stands in for the program's server: the images it serves are blank placeholder PNGs made here.
using System.IO.Compression;
using System.Text;

namespace GalnoNia.ApiServer;

public static class Png
{
    private static readonly Dictionary<string, byte[]> Cache = new();
    private static readonly uint[] CrcTable = Enumerable.Range(0, 256).Select(n =>
    {
        var c = (uint)n;
        for (var k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
        return c;
    }).ToArray();

    /// <summary>A 64x64 PNG of one pale colour picked from the name, so placeholders tell apart.</summary>
    public static byte[] Placeholder(string name)
    {
        lock (Cache)
        {
            if (Cache.TryGetValue(name, out var png)) return png;
            var h = (uint)name.Aggregate(17, (acc, ch) => acc * 31 + ch);
            png = Solid(64, 64, (byte)(160 + h % 80), (byte)(160 + (h >> 8) % 80), (byte)(160 + (h >> 16) % 80));
            Cache[name] = png;
            return png;
        }
    }

    private static byte[] Solid(int width, int height, byte r, byte g, byte b)
    {
        var raw = new byte[height * (1 + width * 3)];
        for (var y = 0; y < height; y++)
        for (var x = 0; x < width; x++)
        {
            var i = y * (1 + width * 3) + 1 + x * 3; // each row starts with filter byte 0
            raw[i] = r; raw[i + 1] = g; raw[i + 2] = b;
        }

        using var idat = new MemoryStream();
        using (var z = new ZLibStream(idat, CompressionLevel.Optimal, leaveOpen: true)) z.Write(raw);

        var ihdr = new byte[13];
        WriteBigEndian(ihdr, 0, (uint)width);
        WriteBigEndian(ihdr, 4, (uint)height);
        ihdr[8] = 8; // bit depth
        ihdr[9] = 2; // colour type RGB

        using var png = new MemoryStream();
        png.Write([0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A]);
        WriteChunk(png, "IHDR", ihdr);
        WriteChunk(png, "IDAT", idat.ToArray());
        WriteChunk(png, "IEND", []);
        return png.ToArray();
    }

    private static void WriteChunk(Stream s, string type, byte[] data)
    {
        var header = new byte[8];
        WriteBigEndian(header, 0, (uint)data.Length);
        Encoding.ASCII.GetBytes(type, 0, 4, header, 4);
        s.Write(header);
        s.Write(data);
        var crc = 0xFFFFFFFFu;
        foreach (var bt in header.Skip(4).Concat(data)) crc = CrcTable[(crc ^ bt) & 0xFF] ^ (crc >> 8);
        var tail = new byte[4];
        WriteBigEndian(tail, 0, crc ^ 0xFFFFFFFFu);
        s.Write(tail);
    }

    private static void WriteBigEndian(byte[] buffer, int offset, uint value)
    {
        buffer[offset] = (byte)(value >> 24); buffer[offset + 1] = (byte)(value >> 16);
        buffer[offset + 2] = (byte)(value >> 8); buffer[offset + 3] = (byte)value;
    }
}
