/*
 * Checks a user name typed when registering: 3 to 15 characters of the name alphabet the game uses
 * for worlds and portals (letters A-Z/a-z, digits and _ - ^ { } [ ]). Reserved and otherwise
 * refused names are the server's answer (NameValidity.NotValid / ReservedName).
 */
public static class PlayerNameChecker
{
	public const int minPlayerNameLength = 3;
	public const int maxPlayerNameLength = 15;

	public static NameValidity Validate(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return NameValidity.IsNull;
		}
		if (name.Length < minPlayerNameLength)
		{
			return NameValidity.TooShort;
		}
		if (name.Length > maxPlayerNameLength)
		{
			return NameValidity.TooLong;
		}
		for (int i = 0; i < name.Length; i++)
		{
			if (!WorldNameChecker.IsAllowedChar(name[i]))
			{
				return NameValidity.ContainsIllegalChars;
			}
		}
		return NameValidity.Ok;
	}

	public static string GetErrorMessage(NameValidity validity)
	{
		switch (validity)
		{
			case NameValidity.IsNull:
				return TextManager.GetText("User name is empty");
			case NameValidity.TooShort:
				return TextManager.GetText("Username is too short!");
			case NameValidity.TooLong:
				return TextManager.GetText("Username is too Long!");
			case NameValidity.ContainsIllegalChars:
				return TextManager.GetText("Username contains illegal characters!");
			default:
				return string.Empty;
		}
	}
}
