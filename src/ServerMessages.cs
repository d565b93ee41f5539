/*
 * A SERVER_MESSAGE channel named "#local" whose lines are built by ServerFormat, with the
 * message's userID used as the colour tag.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable()]
public class ServerMessages : Channel
{
    public ServerMessages(ChannelFormatting formatting) : base("#local", formatting, ChatUI.ChannelTypes.SERVER_MESSAGE)
    {
    }

    public sealed override bool UsesInputFieldBullet() { return false; }

    public sealed override void FormatText(ref ChatMessage msg, ref TextMeshProUGUI txt, ref ChatLine line)
    {
        line.ServerFormat(msg.nick, msg.userID, msg.message);
        txt.text += line.GetText();
    }
}
