/*
 * Chat and sign texts are censored with the word lists from the profanity CSV (oCsvParser). Each bad
 * word maps to an index into the phrase list. Words flagged to take the substitute phrase ("put in
 * default phrase") are replaced by their phrase, or by the default phrase when theirs is empty; the
 * others ("leave default phrase") are blanked with asterisks. Words match whole, ignoring case.
 * Names (no spaces) pass Validate only when no bad word occurs anywhere in them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

public static class ProfanityFilter
{
	private static string defaultPhrase = string.Empty;
	private static Dictionary<string, int> leaveDefaultPhraseWords = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
	private static Dictionary<string, int> putInDefaultPhraseWords = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
	private static string[] phrases = new string[0];
	private static Regex wholeWordPattern;
	private static Regex anywherePattern;

	public static void LoadWordLists(string putInDefaultPhrase, Dictionary<string, int> leaveDefaultPhraseDictionary,
	                                 Dictionary<string, int> putInDefaultPhraseDictionary, string[] phraseWords)
	{
		defaultPhrase = putInDefaultPhrase;
		leaveDefaultPhraseWords = new Dictionary<string, int>(leaveDefaultPhraseDictionary, StringComparer.OrdinalIgnoreCase);
		putInDefaultPhraseWords = new Dictionary<string, int>(putInDefaultPhraseDictionary, StringComparer.OrdinalIgnoreCase);
		phrases = phraseWords;

		// Longest first, so a longer bad word wins over a shorter one it contains.
		string[] words = leaveDefaultPhraseWords.Keys.Concat(putInDefaultPhraseWords.Keys)
			.Distinct(StringComparer.OrdinalIgnoreCase).OrderByDescending(word => word.Length).ToArray();
		if (words.Length == 0)
		{
			wholeWordPattern = null;
			anywherePattern = null;
			return;
		}
		string alternatives = string.Join("|", words.Select(Regex.Escape));
		RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
		wholeWordPattern = new Regex(@"(?<!\w)(?:" + alternatives + @")(?!\w)", options);
		anywherePattern = new Regex(alternatives, options);
	}

	public static string Censor(string text)
	{
		if (wholeWordPattern == null || string.IsNullOrEmpty(text))
		{
			return text;
		}
		return wholeWordPattern.Replace(text, match =>
		{
			int phraseIndex;
			if (putInDefaultPhraseWords.TryGetValue(match.Value, out phraseIndex))
			{
				string phrase = phraseIndex >= 0 && phraseIndex < phrases.Length ? phrases[phraseIndex] : string.Empty;
				return string.IsNullOrEmpty(phrase) ? defaultPhrase : phrase;
			}
			return new string('*', match.Length);
		});
	}

	public static bool Validate(string text)
	{
		return anywherePattern == null || string.IsNullOrEmpty(text) || !anywherePattern.IsMatch(text);
	}
}
