/*
 * A GLOBAL channel with an empty name whose lines carry a bullet, no time stamp, and the nick
 * wrapped again in bold tags.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GlobalChannel : Channel
{
    public GlobalChannel(ChannelFormatting formatting) : base(string.Empty, formatting, ChatUI.ChannelTypes.GLOBAL)
    {
    }

    public sealed override void FormatText(ref ChatMessage msg, ref TextMeshProUGUI txt, ref ChatLine line)
    {
        line.Format(string.Empty, "<b>" + msg.nick + "</b>", msg.userID, msg.message, formatting.textColor, formatting.nameColor, true, channelType);
        txt.text += line.GetText();
    }
}
