/*
 * Builds a minimal truecolour PNG in memory. The pixel rows are zlib-compressed into the image
 * data. Then the signature and the header, data and end chunks are written, each framed by its
 * length and CRC-32.
 */
using System.IO.Compression;

namespace Photino.Tests;

/// <summary>Makes small solid-colour PNG files for the tests.</summary>
public static class TestImages
{
    public static byte[] Png(int width, int height, byte red, byte green, byte blue)
    {
        var pixels = new MemoryStream();
        using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, leaveOpen: true))
        {
            for (int y = 0; y < height; y++)
            {
                // Each scanline starts with filter type 0 (none). For example, Png(2, 2, …) feeds
                // two rows of 1 + 2×3 = 7 bytes to zlib.
                zlib.WriteByte(0);
                for (int x = 0; x < width; x++)
                    zlib.Write([red, green, blue]);
            }
        }

        var png = new MemoryStream();
        png.Write([0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A]);
        // Width and height go in big-endian, then bit depth 8, colour type 2 (RGB), and default
        // compression, filter and interlace.
        Chunk(png, "IHDR", [.. BigEndian(width), .. BigEndian(height), 8, 2, 0, 0, 0]);
        Chunk(png, "IDAT", pixels.ToArray());
        Chunk(png, "IEND", []);
        return png.ToArray();
    }

    private static void Chunk(Stream png, string type, byte[] data)
    {
        byte[] typed = [.. System.Text.Encoding.ASCII.GetBytes(type), .. data];
        // The length counts only the data, while the CRC covers the type plus the data.
        png.Write(BigEndian(data.Length));
        png.Write(typed);
        png.Write(BigEndian((int)Crc32(typed)));
    }

    private static uint Crc32(byte[] bytes)
    {
        uint crc = 0xFFFFFFFF;
        foreach (byte b in bytes)
        {
            crc ^= b;
            for (int bit = 0; bit < 8; bit++)
                crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
        }
        return ~crc;
    }

    /// <summary>
    /// Most significant byte first; for example, 300 becomes 0, 0, 1, 44.
    /// </summary>
    private static byte[] BigEndian(int value) => [(byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value];
}
