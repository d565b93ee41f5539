/*
 * A LOCAL channel named "#" plus the current world at construction; it uses speech bubbles and no
 * input-field bullet.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable()]
public class LocalChannel : Channel
{
    public LocalChannel(ChannelFormatting formatting) : base("#" + NetworkClient.currentWorld, formatting, ChatUI.ChannelTypes.LOCAL)
    {
    }

    public sealed override bool UsesInputFieldBullet() { return false; }
    public sealed override bool UsesSpeechBubbles() { return true; }
}
