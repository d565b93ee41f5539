/*
 * Checks a world name by the rules TMPro.WorldNameInputFieldValidator applies while typing: at most
 * maxWorldNameLength characters, each a digit, a letter A-Z/a-z or one of _ - ^ { } [ ].
 */
public static class WorldNameChecker
{
	public const int maxWorldNameLength = 15;

	public static NameValidity Validate(string worldName)
	{
		if (string.IsNullOrEmpty(worldName))
		{
			return NameValidity.IsNull;
		}
		if (worldName.Length > maxWorldNameLength)
		{
			return NameValidity.TooLong;
		}
		for (int i = 0; i < worldName.Length; i++)
		{
			if (!IsAllowedChar(worldName[i]))
			{
				return NameValidity.ContainsIllegalChars;
			}
		}
		return NameValidity.Ok;
	}

	public static bool IsAllowedChar(char ch)
	{
		return char.IsNumber(ch) || (ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z') ||
		       ch == '_' || ch == '-' || ch == '^' || ch == '{' || ch == '}' || ch == '[' || ch == ']';
	}
}
