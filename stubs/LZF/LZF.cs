// Stand-in for the LZF compressor (LZF_Compress.Compress, LZF_Decompress.Decompress): a real
// round trip, handed on to System.IO.Compression's deflate instead of LZF.
using System.IO;
using System.IO.Compression;

public static class LZF_Compress
{
    public static byte[] Compress(byte[] input)
    {
        var output = new MemoryStream();
        using (var deflate = new DeflateStream(output, CompressionLevel.Optimal))
            deflate.Write(input, 0, input.Length);
        return output.ToArray();
    }
}

public static class LZF_Decompress
{
    public static byte[] Decompress(byte[] input)
    {
        var output = new MemoryStream();
        using (var deflate = new DeflateStream(new MemoryStream(input), CompressionMode.Decompress))
            deflate.CopyTo(output);
        return output.ToArray();
    }
}
