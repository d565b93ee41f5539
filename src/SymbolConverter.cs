/*
 * Swaps native emoji (characters outside the basic plane, typed as surrogate pairs) for TextMesh Pro
 * sprite tags of the "emj" atlas, whose sprites are named by the emoji's code point in lower-case
 * hex, and back. Tags of other sprites (e.g. "arrow") are left as they are.
 */
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

public static class SymbolConverter
{
	private const string tagStart = "<sprite=\"emj\" name=\"";
	private const string tagEnd = "\">";
	private static readonly Regex spriteTag = new Regex("<sprite=\"emj\" name=\"([0-9a-f]{5,6})\">");

	public static string ConvertSymbolsToSpriteTags(string text)
	{
		StringBuilder result = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; i++)
		{
			if (char.IsHighSurrogate(text[i]) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]))
			{
				result.Append(tagStart).Append(char.ConvertToUtf32(text[i], text[i + 1]).ToString("x")).Append(tagEnd);
				i++;
			}
			else
			{
				result.Append(text[i]);
			}
		}
		return result.ToString();
	}

	public static string ConvertSpriteTagsToSymbols(string text)
	{
		return spriteTag.Replace(text, match =>
		{
			int codePoint = int.Parse(match.Groups[1].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			return codePoint > 0xFFFF && codePoint <= 0x10FFFF ? char.ConvertFromUtf32(codePoint) : match.Value;
		});
	}
}
