// Stands in for the LZMA plug-in's LZMAtools. The work is done by SharpCompress's LZMA coder (NuGet package SharpCompress).
// Compressed bytes are in the .lzma ("LZMA alone") layout: 5 bytes of coder properties, the uncompressed length as
// 8 bytes little-endian, then the LZMA stream.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

public static class LZMAtools
{
    public static byte[] CompressByteArrayToLZMAByteArray(byte[] inByteArray)
    {
        if (inByteArray == null) throw new ArgumentNullException(nameof(inByteArray));
        var output = new MemoryStream();
        output.Write(new byte[13], 0, 13); // header, filled in below
        byte[] properties;
        using (var lzma = new LzmaStream(new LzmaEncoderProperties(false, 1 << 20), false, output))
        {
            lzma.Write(inByteArray, 0, inByteArray.Length);
            properties = lzma.Properties;
        }
        byte[] result = output.ToArray();
        Array.Copy(properties, 0, result, 0, 5);
        BitConverter.TryWriteBytes(new Span<byte>(result, 5, 8), (long)inByteArray.Length);
        if (!BitConverter.IsLittleEndian) Array.Reverse(result, 5, 8);
        return result;
    }

    public static byte[] DecompressLZMAByteArrayToByteArray(byte[] inByteArray)
    {
        if (inByteArray == null) throw new ArgumentNullException(nameof(inByteArray));
        if (inByteArray.Length < 13) throw new InvalidDataException("Not LZMA data: too short");
        byte[] properties = new byte[5];
        Array.Copy(inByteArray, 0, properties, 0, 5);
        byte[] lengthBytes = new byte[8];
        Array.Copy(inByteArray, 5, lengthBytes, 0, 8);
        if (!BitConverter.IsLittleEndian) Array.Reverse(lengthBytes);
        long length = BitConverter.ToInt64(lengthBytes, 0);
        if (length < 0 || length > int.MaxValue) throw new InvalidDataException("Not LZMA data: bad length");
        var input = new MemoryStream(inByteArray, 13, inByteArray.Length - 13);
        var result = new byte[length];
        using (var lzma = new LzmaStream(properties, input, inByteArray.Length - 13, length))
        {
            int read = 0;
            while (read < length)
            {
                int n = lzma.Read(result, read, (int)(length - read));
                if (n <= 0) throw new InvalidDataException("Not LZMA data: stream ends early");
                read += n;
            }
        }
        return result;
    }
}
