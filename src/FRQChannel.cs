/*
 * Chat channel for frequency messages: it uses speech bubbles and tags each line with the
 * message's channel as a bold MHz label.
 */
using TMPro;
using UnityEngine;
public class FRQChannel:Channel
{
    public FRQChannel(Channel.ChannelFormatting formatting) : base(string.Empty, formatting, ChatMessage.ChannelTypes.FRQ_MESSAGE)
	{
	}
    public override bool UsesSpeechBubbles() {
		return true;
	}
    public override sealed void FormatText(ref ChatMessage msg, ref TextMeshProUGUI txt, ref ChatLine line)
	{
		// A decimal point goes before the last character, so "1015" gives "101.5 MHz", while a
		// one-character channel like "7" gives "7 MHz".
		string arg = (msg.channel.Length <= 1) ? ("<b>" + msg.channel + " MHz</b>") : ("<b>" + msg.channel.Substring(0, msg.channel.Length - 1) + "." + msg.channel.Substring(msg.channel.Length - 1) + " MHz</b>");
		line.Format(string.Empty, msg.nick, msg.userID, msg.message, this.formatting.textColor, this.formatting.nameColor, true, this.channelType, arg);
		line.SetWorld(msg.channel);
		txt.text += line.GetText();
	}
}
