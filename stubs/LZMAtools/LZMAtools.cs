// Stand-in for the LZMAtools plugin: byte arrays to and from the .lzma format (5 property bytes, 8-byte size, stream), handed on to SharpCompress's LZMA.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

public static class LZMAtools
{
    public enum LZMADictionarySize
    {
        Dict512KiB = 1 << 19
    }

    public static byte[] CompressByteArrayToLZMAByteArray(byte[] inByteArray, LZMADictionarySize dictSize)
    {
        MemoryStream output = new MemoryStream();
        using (LzmaStream lzma = new LzmaStream(new LzmaEncoderProperties(false, (int)dictSize), false, output))
        {
            output.Write(lzma.Properties, 0, lzma.Properties.Length);
            output.Write(BitConverter.GetBytes((long)inByteArray.Length), 0, 8);
            lzma.Write(inByteArray, 0, inByteArray.Length);
        }
        return output.ToArray();
    }

    public static byte[] DecompressLZMAByteArrayToByteArray(byte[] inByteArray)
    {
        byte[] properties = new byte[5];
        Array.Copy(inByteArray, properties, 5);
        long size = BitConverter.ToInt64(inByteArray, 5);
        MemoryStream input = new MemoryStream(inByteArray, 13, inByteArray.Length - 13);
        MemoryStream output = new MemoryStream();
        using (LzmaStream lzma = new LzmaStream(properties, input, input.Length, size))
            lzma.CopyTo(output);
        return output.ToArray();
    }
}
