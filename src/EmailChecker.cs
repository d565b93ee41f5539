/*
 * Checks the form of an e-mail address: one '@', something before it, and a domain with a dot and
 * at least two letters after the last dot; no spaces.
 */
using System.Text.RegularExpressions;

public static class EmailChecker
{
	private static readonly Regex emailPattern = new Regex(@"^[^@\s]+@[^@\s.]+(\.[^@\s.]+)*\.[A-Za-z]{2,}$");

	public static bool IsValidEmail(string email)
	{
		return !string.IsNullOrEmpty(email) && emailPattern.IsMatch(email);
	}
}
