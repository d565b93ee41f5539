/*
 * TextMeshPro input validator, creatable as an asset, for world names. It accepts a typed
 * character only while the text is shorter than WorldNameChecker.maxWorldNameLength. The character
 * must be a letter a-z or A-Z, a number, or one of _ - ^ { } [ ].
 */
using System;
using UnityEngine;

namespace TMPro
{
	[CreateAssetMenu(fileName = "InputValidator - World Name.asset", menuName = "TextMeshPro/Validators/World Name", order = 100)]
	[Serializable]
	public class WorldNameInputFieldValidator : TMP_InputValidator
	{
		/// <summary>
		/// Returning '\0' rejects the keystroke. An accepted character is appended to the end of
		/// the text rather than inserted at pos, and pos is then advanced. char.IsNumber also
		/// accepts non-ASCII numeric characters such as '½'.
		/// </summary>
		public override char Validate(ref string text, ref int pos, char ch)
		{
			if (text.Length == WorldNameChecker.maxWorldNameLength)
			{
				return '\0';
			}
			if (!char.IsNumber(ch) && (ch < 'a' || ch > 'z') && (ch < 'A' || ch > 'Z') && (!ch.Equals('_') && !ch.Equals('-') && !ch.Equals('^') && !ch.Equals('{') && !ch.Equals('}') && !ch.Equals('[') && !ch.Equals(']')))
			{
				return '\0';
			}
			text = text + ch;
			pos++;
			return ch;
		}
	}
}
