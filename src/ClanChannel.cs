/*
 * A CLAN-type channel named "#clan" that prefixes each line with a short time stamp and a space,
 * adds no bullet, and keeps history.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ClanChannel : Channel
{
    public ClanChannel(ChannelFormatting formatting) : base("#clan", formatting, ChatUI.ChannelTypes.CLAN)
    {
    }

    public sealed override void FormatText(ref ChatMessage msg, ref TextMeshProUGUI txt, ref ChatLine line)
    {
        line.Format(msg.GetTimeStamp().ToShortTimeString() + " ", msg.nick, msg.userID, msg.message, formatting.textColor, formatting.nameColor, false, channelType);
        txt.text += line.GetText();
    }

    public sealed override bool UsesHistory() { return true; }
}
