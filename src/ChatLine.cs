/*
 * Holds one chat message's sender, text and type, and builds the TextMeshPro rich-text string for
 * it. The string is wrapped in a link tag whose ID is the line's index. Channels call Format or
 * ServerFormat and append GetText to a text component. Once that text is rendered,
 * GetLinkPositionAndSize finds the link again by parsing its ID back to an int. It returns the
 * line's vertical centre and height, which ChatUI uses to place the highlight background.
 */
using System;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChatLine
{
    string playerID;
    string playerName;
    string message;
    string worldName;

    string text;

    Color textColor;
    Color nameColor;

    ChatUI.ChannelTypes messageType;

    int lineCount;
    /// <summary>
    /// Written as a three-digit link ID (7 becomes "007") and matched numerically in
    /// GetLinkPositionAndSize.
    /// </summary>
    readonly int index;

    public ChatLine(int i)
    {
        index = i;
        lineCount = 0;
    }

    internal void SetText(string newText)
    {
        text = newText;
    }

    internal string GetText()
    {
        return text;
    }

    internal string GetMessage()
    {
        return message;
    }

    internal string GetPlayerID()
    {
        return playerID;
    }

    internal string GetPlayerName()
    {
        return playerName;
    }

    internal int GetLineCount()
    {
        return lineCount;
    }

    internal int GetIndex()
    {
        return index;
    }

    internal ChatUI.ChannelTypes GetMessageType()
    {
        return messageType;
    }

    internal void Format(string timeStamp, string nick, string id, string message, Color textColor, Color nameColor, bool bullet, ChatUI.ChannelTypes type)
    {
        playerID = id;
        // The nick is stripped before it is stored and embedded, so the stored name and the shown
        // name are the same.
        ChatMessage.StripTags(ref nick);
        playerName = nick;
        this.message = message;

        messageType = type;
        StringBuilder stringBuilder = new StringBuilder(System.String.Empty);
        this.textColor = textColor;
        this.nameColor = nameColor;
        // Only a different name colour gets its own tag, closed before the message, so the message
        // falls back to the outer textColor.
        if (nameColor != textColor)
        {
            if (bullet)
            {
                stringBuilder.Append("<#" + ColorUtility.ToHtmlStringRGBA(this.nameColor) + ">" + timeStamp + "<b>• " + nick + "</b>: </color>" + this.message);
            }
            else
            {
                stringBuilder.Append("<#" + ColorUtility.ToHtmlStringRGBA(this.nameColor) + ">" + timeStamp + "<b>" + nick + "</b>: </color>" + this.message);
            }
        }
        else
        {
            if (bullet)
            {
                stringBuilder.Append(timeStamp + "<b>• " + nick + "</b>: " + this.message);
            }
            else
            {
                stringBuilder.Append(timeStamp + "<b>" + nick + "</b>: " + this.message);
            }
        }

        // Inserted after the body is built so that the link and the base colour enclose the whole
        // line, e.g. index 12 gives a "<link=012>" prefix.
        stringBuilder.Insert(0, "<link=" + index.ToString("D3") + "><#" + ColorUtility.ToHtmlStringRGBA(this.textColor) + ">");
        // The trailing newline keeps each appended line on its own row of the shared text
        // component.
        stringBuilder.Append("</color></link>\n");
        text = stringBuilder.ToString();
    }

    /// <summary>
    /// Like Format, but shows visibleName where the nick would be; the nick is still kept as the
    /// line's player name.
    /// </summary>
    internal void Format(string timeStamp, string nick, string id, string message, Color textColor, Color nameColor, bool bullet, ChatUI.ChannelTypes type, string visibleName)
    {
        // The first Format stores visibleName as playerName, so the real nick must be stripped and
        // assigned after it.
        Format(timeStamp, visibleName, id, message, textColor, nameColor, bullet, type);
        ChatMessage.StripTags(ref nick);
        playerName = nick;
    }

    internal void SetWorld(string worldName)
    {
        this.worldName = worldName;
    }

    internal void SetLineCount(int lines)
    {
        // Zero and negative counts are both stored as 0.
        if (lines > 0)
        {
            lineCount = lines;
        }
        else
        {
            lineCount = 0;
        }
    }

    internal void ServerFormat(string name, string color, string message)
    {
        StringBuilder stringBuilder = new StringBuilder(System.String.Empty);
        // With an empty name, only the message is shown, without a bold name prefix.
        if (!name.Equals(string.Empty))
        {
            stringBuilder.Append("<b>" + name + "</b>: " + message);
        }
        else
        {
            stringBuilder.Append(message);
        }
        
        // The color string goes straight into the tag body, so a value such as "#FFE762FF" becomes
        // "<#FFE762FF>".
        stringBuilder.Insert(0, "<link=" + index.ToString("D3") + "><" + color + ">");
        stringBuilder.Append("</color></link>\n");
        text = stringBuilder.ToString();
    }

    internal Vector2 GetLinkPositionAndSize(TextMeshProUGUI textComponent)
    {
        // Nothing rendered as a link yet, so there is no line to measure.
        if (textComponent.textInfo.linkCount < 1)
        {
            return Vector2.zero;
        }
        // If no link ID matches this index, the first link is measured instead.
        TMP_LinkInfo linkInfo = textComponent.textInfo.linkInfo[0];
        foreach (TMP_LinkInfo info in textComponent.textInfo.linkInfo)
        {
            string value = info.GetLinkID();
            // Non-empty link IDs must be numeric, since int.Parse reads them.
            if (value == string.Empty)
            {
                continue;
            }
            int i = int.Parse(value);
            if (i == index)
            {
                linkInfo = info;
                break;
            }
        }

        Transform textTransform = textComponent.transform;

        int firstIndex = linkInfo.linkTextfirstCharacterIndex;
        TMP_CharacterInfo charInfo = textComponent.textInfo.characterInfo[firstIndex];
        // Takes the first character's left edge at ascender height and the last character's right
        // edge at descender height, both converted to world space.
        Vector3 bottomLeft = textTransform.TransformPoint(new Vector3(charInfo.bottomLeft.x, charInfo.ascender, 0));

        firstIndex += linkInfo.linkTextLength - 1;
        charInfo = textComponent.textInfo.characterInfo[firstIndex];
        Vector3 topRight = textTransform.TransformPoint(new Vector3(charInfo.topRight.x, charInfo.descender, 0));

        // Top minus bottom, e.g. 120 and 80 give a height of 40 and a centre of 100.
        float height = bottomLeft.y - topRight.y;

        float centerY = topRight.y + (height / 2);

        // x carries the centre y and y the height; ChatUI reads them as result[0] and result[1].
        return new Vector2(centerY, height);
    }
}

public static class TMP_StringHelper
{
    public static string AddZeroWidthSpace(this string str) { return str + '\u200B'; }
}
