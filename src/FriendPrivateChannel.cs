/*
 * Chat channel for friend private messages. Its button closes any open input, clears the input
 * callbacks and opens the friend list menu with SendMessageViaPlayerList as the pick handler.
 * Picking a friend opens the input field, and completing it sends through
 * PrivateMessageFriendListUI.SendCurrentPrivateMessage.
 */
using System;
using TMPro;
using UnityEngine;
public class FriendPrivateChannel:Channel
{
	private const string arrowTag = "<sprite=\"emj\" name=\"arrow\">";
	private static JalvovikInputField.onCompleteCallbackDelegate akm;
    public FriendPrivateChannel(Channel.ChannelFormatting formatting) : base(string.Empty, formatting, ChatMessage.ChannelTypes.FRIEND_MESSAGE)
	{
	}
    public override sealed void SetChannelVisibleName(string newName)
	{
		this.formatting.visibleName = newName;
	}
    public override sealed void ChannelButtonAction(ChatUI chatUI)
	{
		// Close runs before ClearCallbacks, so the previous user's close callback still fires
		// before being dropped.
		JalvovikInputField.Close();
		JalvovikInputField.ClearCallbacks();
		ControllerHelper.playerNamesManager.UpdateMyStatusIcon(PlayerNamesManager.StatusIconType.None);
		ControllerHelper.gameplayUI.GetChannelSettingsGroup().gameObject.SetActive(false);
		PrivateMessageFriendListUI.SetPrivateMessageFriendListUIValues(new Action<string>(this.SendMessageViaPlayerList));
		ControllerHelper.rootUI.OnOrOffMenu(typeof(PrivateMessageFriendListUI));
		ControllerHelper.playerNamesManager.UpdateMyStatusIcon(PlayerNamesManager.StatusIconType.None);
		if (ControllerHelper.gameplayUI != null)
		{
			ControllerHelper.gameplayUI.SetChatButtonImage(false);
		}
	}
    private void SendMessageViaPlayerList(string playerName)
	{
		JalvovikInputField.SetOnComplete(new JalvovikInputField.onCompleteCallbackDelegate(PrivateMessageFriendListUI.SendCurrentPrivateMessage));
		JalvovikInputField.SetCharacterLimit(ConfigData.chatCharacterLimit);
		// The last argument keeps the last known text, so a half-typed message returns; the limit
		// is set first because every finish resets it to 0.
		JalvovikInputField.Open(string.Empty, TouchScreenKeyboardType.Default, false, false, false, false, true);
	}
    public override sealed void FormatText(ref ChatMessage msg, ref TextMeshProUGUI txt, ref ChatLine line)
	{
		// Lines show an arrow sprite and the bold sender, with the channel's visible name as their
		// world.
		string arg = "\t<sprite=\"emj\" name=\"arrow\"><b>" + msg.nick + "</b>";
		line.SetWorld(this.GetVisibleName());
		line.Format(string.Empty, msg.nick, msg.userID, msg.message, this.formatting.textColor, this.formatting.nameColor, false, this.channelType, arg);
		txt.text += line.GetText();
	}
}
