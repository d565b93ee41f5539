/*
 * Converts saved worlds from XML to BSON. XML input, raw or LZMA-compressed, is decoded as UTF-16,
 * deserialized into a World, and turned into BSON by World.GetEverythingAsBSON. CompressBSON
 * serializes the BSON with SimpleBSON and LZMA-compresses it with a 512 KiB dictionary. The
 * convenience methods chain these steps.
 */
using System.Text;
using System.IO;
using Kernys.Bson;


public static class XMLToBSON
{
	public static BSONObject ConvertCompressedXML(byte[] worldCompressed)
	{
		// After decompression the bytes are decoded as UTF-16 (Encoding.Unicode), so the
		// compressed data must hold UTF-16 text.
		World world = XmlSerializeHelpers.Deserialize<World>(Encoding.Unicode.GetString(LZMAtools.DecompressLZMAByteArrayToByteArray(worldCompressed)));
		return world.GetEverythingAsBSON();
	}

	public static BSONObject ConvertUnCompressedXML(string worldXML)
	{
		World world = XmlSerializeHelpers.Deserialize<World>(worldXML);
		return world.GetEverythingAsBSON();
	}

	public static byte[] CompressBSON(BSONObject worldBson)
	{
		return LZMAtools.CompressByteArrayToLZMAByteArray(SimpleBSON.Dump(worldBson), LZMAtools.LZMADictionarySize.Dict512KiB);
	}

	/// Convenience methods

	public static byte[] ConvertUncompressedAndCompress(string worldXML)
	{
		return CompressBSON(ConvertUnCompressedXML(worldXML));
	}

	public static byte[] ConvertCompressedAndCompress(byte[] worldXMLCompressed)
	{
		return CompressBSON(ConvertCompressedXML(worldXMLCompressed));
	}

	public static byte[] ConvertUncompressedAndCompressFile(string filename)
	{
		// The file must be UTF-16 encoded. Reading it as bytes and decoding with Encoding.Unicode
		// matches the compressed path.
		string xml = Encoding.Unicode.GetString(File.ReadAllBytes(filename));
		return CompressBSON(ConvertUnCompressedXML(xml));
	}

}
