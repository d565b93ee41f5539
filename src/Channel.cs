/*
 * Abstract base for chat channels. It holds an upper-cased channel name, a serializable block of
 * colors and sprites, and a channel type. Getters expose these values, and virtual hooks let
 * subclasses turn on history, speech bubbles or the input bullet, rename the channel, react to the
 * channel button and format lines differently.
 */
using System;
using TMPro;
using UnityEngine;

public abstract class Channel {
	[Serializable]
	public class ChannelFormatting {
		public string visibleName;

		public Color nameColor;
		public Color textColor;
		public Sprite textFieldSprite;
		public Sprite talkBGSprite;
	}

	protected readonly string channelName;

	public Channel.ChannelFormatting formatting;
	protected ChatUI.ChannelTypes channelType;
	
	protected Channel(string channelName, Channel.ChannelFormatting formatting, ChatUI.ChannelTypes channelType) {
		// The name is stored upper-cased, so "global" is returned by GetChannelName as "GLOBAL".
		this.channelName = channelName.ToUpper();
		this.formatting = formatting;
		this.channelType = channelType;
	}
	
	public string GetChannelName() {
		return channelName;
	}

	public string GetVisibleName() {
		return formatting.visibleName;
	}
 
	public Color GetTextColor() {
		return formatting.textColor;
	}

	public Sprite GetFieldSprite() {
		return formatting.textFieldSprite;
	}

	public Sprite GetBGSprite() {
		return formatting.talkBGSprite;
	}

	public virtual bool UsesHistory() {
		return false;
	}

	public virtual bool UsesInputFieldBullet() {
		return true;
	}

	public virtual bool UsesSpeechBubbles() {
		return false;
	}
	
	public virtual void SetChannelVisibleName(string newName) {
	}

	public virtual void ChannelButtonAction(ChatUI chatUI) {
	}

	/// <summary>
	/// Appends rather than replaces. The line is formatted with an empty prefix and this channel's
	/// name and text colors, and its text is added to the end of txt.text.
	/// </summary>
	public virtual void FormatText(ref ChatMessage msg, ref TextMeshProUGUI txt, ref ChatLine line) {
		line.Format(string.Empty, msg.nick, msg.userID, msg.message, formatting.textColor, formatting.nameColor, false, channelType);
		txt.text = txt.text + line.GetText();
	}

	internal ChatUI.ChannelTypes GetChannelType() {
		return channelType;
	}
}
