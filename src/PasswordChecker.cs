/*
 * Checks a password: 6 to 32 printable ASCII characters without spaces. GetErrorMessage also gives
 * the text for an empty field on the login screen (IsNull).
 */
public static class PasswordChecker
{
	public const int minPasswordLength = 6;
	public const int maxPasswordLength = 32;

	public static NameValidity Validate(string password)
	{
		if (string.IsNullOrEmpty(password))
		{
			return NameValidity.IsNull;
		}
		if (password.Length < minPasswordLength)
		{
			return NameValidity.TooShort;
		}
		if (password.Length > maxPasswordLength)
		{
			return NameValidity.TooLong;
		}
		for (int i = 0; i < password.Length; i++)
		{
			if (password[i] <= ' ' || password[i] > '~')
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
				return TextManager.GetText("Field can not be empty!");
			case NameValidity.TooShort:
				return string.Format(TextManager.GetText("Password is too short! At least {0} characters."), minPasswordLength);
			case NameValidity.TooLong:
				return string.Format(TextManager.GetText("Password is too long! At most {0} characters."), maxPasswordLength);
			case NameValidity.ContainsIllegalChars:
				return TextManager.GetText("Password contains illegal characters!");
			default:
				return string.Empty;
		}
	}
}
