/*
 * A plain keyboard for JalvovikInputField that holds the text typed into it. The host types into
 * the open keyboard with Type: characters are added, '\b' removes the last one, a return either
 * ends a multiline line or finishes the text (IsDone), and escape ('\u001b') cancels it
 * (IsCanceled). The character limit and the last known text are shared by all keyboards: the text
 * survives a close, so that the input field can open again with it.
 */
using UnityEngine;

public class CustomKeyboard
{
	private static int characterLimit = 0;
	private static string lastKnownText = string.Empty;
	private static CustomKeyboard openKeyboard;

	private string text = string.Empty;
	private bool multiline;
	private bool isVisible;
	private bool isDone;
	private bool isCanceled;

	public static void SetCharacterLimit(int limit)
	{
		characterLimit = limit;
	}

	public static string GetLastKnownText()
	{
		return lastKnownText;
	}

	public static void SetLastKnownText(string value)
	{
		lastKnownText = value;
	}

	public void Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert)
	{
		this.text = text ?? string.Empty;
		this.multiline = multiline;
		isVisible = true;
		isDone = false;
		isCanceled = false;
		openKeyboard = this;
		TruncateToCharLimit();
	}

	public void Close()
	{
		isVisible = false;
	}

	public string GetText()
	{
		return text;
	}

	public bool IsDone()
	{
		return isDone;
	}

	public bool IsCanceled()
	{
		return isCanceled;
	}

	public bool IsVisible()
	{
		return isVisible;
	}

	public void TruncateToCharLimit()
	{
		if (characterLimit > 0 && text.Length > characterLimit)
		{
			text = text.Substring(0, characterLimit);
		}
		lastKnownText = text;
	}

	/// <summary>
	/// What the player types on the open keyboard: the host's side of the keyboard.
	/// </summary>
	public static void Type(string typed)
	{
		if (openKeyboard == null || !openKeyboard.isVisible)
		{
			return;
		}
		openKeyboard.Add(typed);
	}

	private void Add(string typed)
	{
		foreach (char c in typed)
		{
			if (c == '\u001b')
			{
				isCanceled = true;
				isVisible = false;
				break;
			}
			else if (c == '\b')
			{
				if (text.Length > 0)
				{
					text = text.Substring(0, text.Length - 1);
				}
			}
			else if (c == '\n' || c == '\r')
			{
				if (!multiline)
				{
					isDone = true;
					isVisible = false;
					break;
				}
				text += '\n';
			}
			else
			{
				text += c;
			}
		}
		lastKnownText = text;
	}
}
