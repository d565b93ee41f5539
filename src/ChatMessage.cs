/*
 * One chat line: who wrote it (nick and user id), where it goes (channel name and channel type),
 * the text and when it was written. GetAsBSON packs it for the game server. StripTags removes rich
 * text tags from text a player wrote.
 */
using System;
using System.Text.RegularExpressions;
using Kernys.Bson;

public class ChatMessage
{
    /// <summary>
    /// The channel types that only other versions of ChatUI list. They are values of
    /// ChatUI.ChannelTypes after its own ones, so Channel and the ChatMessage constructor take them.
    /// </summary>
    public static class ChannelTypes
    {
        public const ChatUI.ChannelTypes FRQ_MESSAGE = (ChatUI.ChannelTypes)5;
        public const ChatUI.ChannelTypes FRIEND_MESSAGE = (ChatUI.ChannelTypes)6;
    }

    private static readonly string nickKey = "nick";
    private static readonly string userIDKey = "uID";
    private static readonly string channelKey = "ch";
    private static readonly string channelTypeKey = "ct";
    private static readonly string messageKey = "msg";
    private static readonly string timestampKey = "ts";

    private static readonly Regex tagRegex = new Regex("<[^<>]*>");

    public string nick;
    public string userID;
    public string channel;
    public int channelType;
    public string message;
    private DateTime timestamp;

    public ChatMessage(string message, DateTime timestamp, ChatUI.ChannelTypes channelType, string nick, string userID, string channel)
    {
        this.message = message;
        this.timestamp = timestamp;
        this.channelType = (int)channelType;
        this.nick = nick;
        this.userID = userID;
        this.channel = channel;
    }

    public DateTime GetTimeStamp()
    {
        return timestamp;
    }

    public BSONObject GetAsBSON()
    {
        BSONObject bson = new BSONObject();
        bson[nickKey] = nick;
        bson[userIDKey] = userID;
        bson[channelKey] = channel;
        bson[channelTypeKey] = channelType;
        bson[messageKey] = message;
        bson[timestampKey] = timestamp.Ticks;
        return bson;
    }

    /// <summary>
    /// Removes every rich text tag (anything between &lt; and &gt;) and returns whether any text
    /// other than white space is left.
    /// </summary>
    public static bool StripTags(ref string text)
    {
        if (text == null)
        {
            return false;
        }
        text = tagRegex.Replace(text, string.Empty);
        return text.Trim().Length > 0;
    }
}
