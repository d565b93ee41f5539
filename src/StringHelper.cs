/*
 * Number parsing for CSV cells and user typed fields: invariant culture, and 0 when the text is
 * not a number of the wanted type.
 */
using System.Globalization;

public static class StringHelper
{
	public static int GetInt(string text)
	{
		int value;
		int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		return value;
	}

	public static byte GetByte(string text)
	{
		byte value;
		byte.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		return value;
	}
}
