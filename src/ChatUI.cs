using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChatUI : MonoBehaviour
{
    private static ChatUI instance = null;

    ChatClient chatClient;

    ChatInputField inputField;

    public ChatTextWindow chatMainWindow;
    public TMP_FontAsset messageFont;
    public float fontSize;

    public enum ChannelTypes
    {
        LOCAL,
        GLOBAL,
        CHANNEL_COUNT,
        CLAN,
        SERVER_MESSAGE,
    }

    Channel[] channels;
    ServerMessages serverChannel;
    Channel privateChannel;
    Channel frequencyChannel;

    Queue<ChatMessage> preMessageQueue = new Queue<ChatMessage>();

    List<string> mutedPlayers;

    TapAndHoldGesture chatPointerGesture;
    
    public Channel.ChannelFormatting[] channelFormattings;
    System.Action[] channelButtonActions;
    System.Action[] playerHighlightActions;
    
    ChatLine highlightedLine;
    RectTransform highlightBackground;

    int selectedChannel;

    const float chatRefreshInterval = 0.002f;
    float chatRefreshTimer = chatRefreshInterval;

    void Start()
    {
        chatClient = GameObject.Find("ChatClient").GetComponent<ChatClient>();
        if (StaticPlayer.playerData.GetTutorialState() != PlayerData.TutorialState.TutorialCompleted)
        {
            chatClient.gameObject.SetActive(false);
            gameObject.SetActive(false);
            return;
        }

        highlightBackground = BaseMenuUI.FindComponent<RectTransform>(transform.parent, "ChatBackgroundContainerX/ChatBGX/ViewportX/SpeechBGX");
        mutedPlayers = new List<string>();
        channels = new Channel[(int)ChannelTypes.CHANNEL_COUNT];

        channels[0] = new LocalChannel(channelFormattings[0]);
        channels[1] = new GlobalChannel(channelFormattings[1]);

        serverChannel = new ServerMessages(null);
        privateChannel = new FriendPrivateChannel(channelFormattings[2]);
        frequencyChannel = new FRQChannel(channelFormattings[3]);

        inputField = new ChatInputField(GetComponent<RectTransform>(), channels[selectedChannel]);
        chatPointerGesture = ControllerHelper.rootUI.GetTapAndHoldObject();

        channelButtonActions = new System.Action[channels.Length + 1];
        for(int i = 0; i < channels.Length; ++i)
        {
            int index = i;
            channelButtonActions[i] = () => { selectedChannel = index;
                FormatTextField(index); };
        }
        // The private channel: its own action picks the friend to send the message to.
        channelButtonActions[channels.Length] = () => { privateChannel.ChannelButtonAction(this); };

        playerHighlightActions = new System.Action[3];

        playerHighlightActions[0] = () => { PlayerInfoLiteUI.SetPlayerInfoLiteUIValues(highlightedLine.GetPlayerName(), highlightedLine.GetPlayerID(), 0);
            System.Type type = typeof(PlayerInfoLiteUI);
            ControllerHelper.rootUI.OnOrOffMenu(type); };
        playerHighlightActions[1] = () => { Mute(highlightedLine.GetPlayerID(), highlightedLine.GetPlayerName(), true); };
        playerHighlightActions[2] = () => { Report(highlightedLine.GetPlayerID(), highlightedLine.GetPlayerName(), true); };

        chatMainWindow = new ChatTextWindow(messageFont, fontSize, BaseMenuUI.FindComponent<ScrollRect>(transform.parent, "ChatBackgroundContainerX/ChatBGX"));

        highlightedLine = null;

        instance = this;
    }

    public static string GetMuteTextBasedOnState(string playerID)
    {
        return IsMuted(playerID) ? TextManager.GetText("Unmute") : TextManager.GetText("Mute");
    }

    public static System.Action GetMuteActionBasedOnState(string playerID)
    {
        if(NetworkPlayers.GetNetworkPlayerData(playerID).playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Admin ||
            NetworkPlayers.GetNetworkPlayerData(playerID).playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
        {
            return null;
        }
        return (IsMuted(playerID)) ? () => { Mute(playerID, NetworkPlayers.GetNameWithId(playerID), false); } : () => 
        { Mute(playerID, NetworkPlayers.GetNameWithId(playerID), true); };
    }

    public static bool IsMuted(string playerID)
    {
        if (instance != null)
        {
            if (instance.mutedPlayers != null)
            {
                return instance.mutedPlayers.Contains(playerID);
            }
            Debug.LogError("Tried to access ChatUI by a static variable but the MUTE LIST does not exist! (IsMuted())");
        }
        Debug.LogError("Tried to access ChatUI by a static variable but it does not exist! (IsMuted())");
        return false;
    }

    public static void Mute(string playerID, string playerName, bool mute = true)
    {
        if (instance != null)
        {
            if (instance.mutedPlayers != null)
            {
                if (mute)
                    {
                        if (!instance.mutedPlayers.Contains(playerID)) instance.mutedPlayers.Add(playerID);
                        SendLogMessage("Player \"" + playerName + "\" muted.");
                    }
                else if (instance.mutedPlayers.Contains(playerID))
                    {
                        instance.mutedPlayers.Remove(playerID);
                        SendLogMessage("Player \"" + playerName + "\" unmuted.");
                    }
                else
                {
                    Debug.Log("Tried to unmute a player that was not muted OR was offline.");
                }
                
            }
            else Debug.LogError("Tried to access ChatUI by a static variable but the MUTE LIST does not exist! (Mute())");
        }
        else Debug.LogError("Tried to access ChatUI by a static variable but it does not exist! (Mute())");
    }

    public static void Report(string playerID, string playerName, bool fromChat = false)
    {
        if (instance != null)
        {
            string messageText = string.Empty; //optional
            string worldName = ControllerHelper.worldController.world.worldName;

            if (fromChat)
            {
                messageText = instance.highlightedLine.GetMessage();
                ChatMessage.StripTags(ref messageText);  

                if (instance.highlightedLine.GetMessageType() == ChannelTypes.GLOBAL)
                {
                    worldName = TextManager.GetText("GLOBAL");

                    //remove bullet
                    if (messageText.Length > 0 && messageText[0] == '•')
                    { messageText = messageText.Substring(1, messageText.Length - 1); }
                }
            }

            ReportPopupReasonsUI.SetReasonsUIValues(playerID, playerName, messageText, worldName, fromChat, fromChat ? 0 : 1);
            
            ControllerHelper.rootUI.OnOrOffMenu(typeof(ReportPopupReasonsUI));
        }
        else
        {
            Debug.LogError("Tried to access ChatUI by a static variable but it does not exist! (Report())");
        }
    }

    public static IEnumerator ConnectToChat()
    {
        if(instance != null)
        {
            if(instance.chatClient.IsConnected())
            {
                yield break;
            }
        }

        while(instance == null)
        {
            yield return null;
        }
        
        if (StaticPlayer.playerData.playerId != string.Empty)
        {
            instance.Connect();
        }
        else
        {
            StaticPlayer.AddListernerForPlayerDataChanged(new PlayerDataChanged(instance.Connect));
        }
    }

    public void Connect()
    {
        chatClient.StartConnectThread(StaticPlayer.theRealPlayername, StaticPlayer.playerData.playerId);

        List<Channel> cns = new List<Channel>();
        for (int i = 0; i < channels.Length; i++)
        {
            if (!channels[i].GetChannelName().Equals(string.Empty))
            {
                if (i != (int)ChannelTypes.GLOBAL)
                {
                    cns.Add(channels[i]);
                }
            }
        }
        chatClient.SendJoinChannelsRequest(cns);


        while (preMessageQueue.Count > 0)
        {
            chatClient.incomingChatMessages.Enqueue(preMessageQueue.Dequeue());
        }
    }

    void HandleMessages()
    {
        chatRefreshTimer -= Time.deltaTime;
        if (chatRefreshTimer <= 0 && chatClient.IsConnected())
        {
            while (chatClient.IsConnected() && chatClient.incomingChatMessages.Count != 0)
            {
                ChatMessage message = chatClient.incomingChatMessages.Dequeue();
                if (!mutedPlayers.Contains(message.userID))
                {
                    NewMessage(message);
                }
            }
            chatRefreshTimer = chatRefreshInterval;
        }
        while (chatClient.IsConnected() && chatClient.outgoingChatMessages.Count > 0)
        {
            NewMessage(chatClient.outgoingChatMessages.Dequeue());
        }
    }

    private void NewMessage(ChatMessage msg)
    {
        if (!ChatMessage.StripTags(ref msg.message))
        {
            return;
        }

        if (chatMainWindow == null || chatClient == null)
        {
            preMessageQueue.Enqueue(msg);
            return;
        }

        Channel c = null;
        if (msg.channelType == (int)ChannelTypes.LOCAL)
        {
            for (int i = 0; i < channels.Length; i++)
            {
                if (channels[i].GetChannelName().ToUpper().Equals(msg.channel.ToUpper()))
                {
                    c = channels[i];
                    break;
                }
            }
        }
        else if(msg.channelType == (int)ChannelTypes.SERVER_MESSAGE)
        {
            if (!ChatMessage.StripTags(ref msg.message))
            {
                return;
            }

            c = serverChannel;
            chatMainWindow.HandleNewMessage(msg, c, highlightBackground.gameObject.activeSelf);
            return;
        }
        else if (msg.channelType == (int)ChatMessage.ChannelTypes.FRIEND_MESSAGE)
        {
            c = privateChannel;
        }
        else if (msg.channelType == (int)ChatMessage.ChannelTypes.FRQ_MESSAGE)
        {
            c = frequencyChannel;
        }
        else
        {
            c = channels[msg.channelType];
        }

        if(c != null)
        {
            if (!c.UsesSpeechBubbles())
            {
                chatMainWindow.HandleNewMessage(msg, c, highlightBackground.gameObject.activeSelf);
            }
            else
            {
                ChatLine line = chatMainWindow.HandleNewMessage(msg, c, highlightBackground.gameObject.activeSelf);

                if (line != null)
                {
                    if (!chatClient.IsConnected())
                    {
                        ControllerHelper.worldController.player.ShowSpeechBubble(line.GetMessage().AddZeroWidthSpace());
                    }
                    if(StaticPlayer.playerData.playerId == line.GetPlayerID())
                    {
                        ControllerHelper.worldController.player.ShowSpeechBubble(line.GetMessage().AddZeroWidthSpace());
                    }
                    else if(chatClient.IsConnected())
                    {
                        NetworkPlayers.ShowSpeechBubbleFor(line.GetPlayerID(), line.GetMessage().AddZeroWidthSpace());
                    }
                }
            }
        }
    }

    public static void SendLogMessage(string message)
    {
        if (instance != null)
        {
            instance.NewMessage(new ChatMessage(message, System.DateTime.Now, ChannelTypes.SERVER_MESSAGE, string.Empty, "#FFE762FF", string.Empty));
        }
    }

    public void FormatTextField(int channelIndex)
    {
        inputField.Format(channels[channelIndex]);
    }

    public void TextFieldClicked()
    {
        ChatControl chatControl = GetComponent<ChatControl>();
        if (chatControl != null)
        {
            chatControl.KeyboardOpened();
        }
        inputField.Selected();

       ControllerHelper.playerNamesManager.UpdateMyStatusIcon(PlayerNamesManager.StatusIconType.Typing);
    }

    public void TextFieldEdited()
    {
        inputField.Edited();
    }

    public void TextFieldEndEdit()
    {
        ChatControl chatControl = GetComponent<ChatControl>();
        if(chatControl != null)
        {
            chatControl.KeyboardClosed(true);
        }
        if (Submit() || inputField.Empty())
        {
            inputField.Reset();
        }

       ControllerHelper.playerNamesManager.UpdateMyStatusIcon(PlayerNamesManager.StatusIconType.None);
    }

    public void TextFieldCancelEdit()
    {
        ChatControl chatControl = GetComponent<ChatControl>();
        if (chatControl != null)
        {
            chatControl.KeyboardClosed(false);
        }
        if (inputField.Empty())
        {
            inputField.Reset();
        }

       ControllerHelper.playerNamesManager.UpdateMyStatusIcon(PlayerNamesManager.StatusIconType.None);
    }

    public void TextFieldDeactivate()
    {
        ChatControl chatControl = GetComponent<ChatControl>();
        if (chatControl != null)
        {
            chatControl.KeyboardClosed(false);
        }

        ControllerHelper.playerNamesManager.UpdateMyStatusIcon(PlayerNamesManager.StatusIconType.None);
    }

    private void Update()
    {
        HandleMessages();
        if (chatMainWindow != null)
        {
            if (chatPointerGesture.GetMyState(this.gameObject) > TapAndHoldGesture.GestureState.Selected || highlightedLine != null)
            {
                HandleScroll();
            }

            if (chatPointerGesture.GetMyState(this.gameObject) == TapAndHoldGesture.GestureState.Highlighting)
            {
                chatMainWindow.GetScrollRect().vertical = false;
                ChatLine clickedLine = chatMainWindow.UpdateHighlightLine();

                if (clickedLine != null)
                {
                    highlightedLine = clickedLine;
                }

                if (highlightedLine != null)
                {
                    Vector2 result = highlightedLine.GetLinkPositionAndSize(chatMainWindow.messageView.GetTextComponent());
                    highlightBackground.gameObject.SetActive(true);
                    highlightBackground.position = new Vector2(chatMainWindow.GetRect().position.x, result[0]);
                    float height = result[1];

                    highlightBackground.sizeDelta = new Vector2(chatMainWindow.GetRect().rect.width * 0.985f * BaseMenuUI.globalScaleFactor, height);
                }
            }
        }
    }

    public void HandleScroll()
    {
        if (chatMainWindow != null)
        {
            chatMainWindow.HandleScroll();
        }
    }

    public void ScrollToBottom()
    {
        Transform content = BaseMenuUI.FindComponent<ScrollRect>(transform.parent, "ChatBackgroundContainerX/ChatBGX").content;
        content.localPosition = new Vector2(content.localPosition.x, 0.0f);
    }

    public void OnHoldClick(bool pointerDown)
    {
        if (chatPointerGesture.Triggered(pointerDown, true, this.gameObject))
        {
            if(highlightedLine != null)
            {
                PlayerSelected();
            }
            else
            {
                chatMainWindow.GetScrollRect().vertical = true;
            }
        }
    }

    public void PlayerSelected()
    {
        string id = highlightedLine.GetPlayerID();

        if (id == null)
        {
            highlightedLine = null;
            highlightBackground.gameObject.SetActive(false);
            chatMainWindow.GetScrollRect().vertical = true;
            chatMainWindow.messageView.ClearSelection();
            return;
        }
        
        string[] actions = new string[3] { TextManager.GetText("Player Info"), TextManager.GetText("Mute"), TextManager.GetText("Report") };
        System.Action close = () => { highlightedLine = null;
            highlightBackground.gameObject.SetActive(false);
            chatMainWindow.GetScrollRect().vertical = true;
            chatMainWindow.messageView.ClearSelection(); };

        Vector2 position = Input.mousePosition;
        if (position.x > highlightBackground.position.x + (highlightBackground.rect.width * 0.5f * highlightBackground.lossyScale.x))
        {
            position.x = highlightBackground.position.x + (highlightBackground.rect.width * 0.5f * highlightBackground.lossyScale.x);
        }
        else if (position.x < highlightBackground.position.x - (highlightBackground.rect.width * 0.5f * highlightBackground.lossyScale.x))
        {
            position.x = highlightBackground.position.x - (highlightBackground.rect.width * 0.5f * highlightBackground.lossyScale.x);
        }

        if (position.y > highlightBackground.position.y + (highlightBackground.rect.height * 0.5f * highlightBackground.lossyScale.y))
        {
            position.y = highlightBackground.position.y + (highlightBackground.rect.height * 0.5f * highlightBackground.lossyScale.y);
        }
        else if (position.y < highlightBackground.position.y - (highlightBackground.rect.height * 0.5f * highlightBackground.lossyScale.y))
        {
            position.y = highlightBackground.position.y - (highlightBackground.rect.height * 0.5f * highlightBackground.lossyScale.y);
        }

        System.Action[] actionList = (System.Action[])playerHighlightActions.Clone();
        if (IsMuted(id))
        {
            actionList[1] = null;
        }
        if (id == StaticPlayer.playerData.playerId)
        {
            actionList = new System.Action[playerHighlightActions.Length];
            actionList[0] = playerHighlightActions[0];
            actionList[1] = null;
            actionList[2] = null;
        }

        ActionPopupUI.SetActionPopupUI(position, PeakPosition.Top, highlightedLine.GetPlayerName(), actions, actionList, null, close);
        System.Type type = typeof(ActionPopupUI);
        ControllerHelper.rootUI.OnOrOffMenu(type);
    }

    public static void ReportAndMutePlayer(string playerID, string playerName, bool mute)
    {
        if (instance != null)
        {
            SendLogMessage("Player \"" + playerName + "\" reported.");
            if (mute)
            {
                Mute(playerID, playerName);
            }
        }
    }

    public static void SendPrivateMessage(string friendID, string message)
    {
        if (instance != null)
        {
            instance.chatClient.SendPrivateMessage(friendID, ProfanityFilter.Censor(message));
        }
        else
        {
            Debug.LogError("Tried to access ChatUI by a static variable but it does not exist! (SendPrivateMessage())");
        }
    }

    public void OnChannelButtonClick()
    {
        ControllerHelper.audioManager.PlayButtonClick();
        string[] types = new string[(int)ChannelTypes.CHANNEL_COUNT + 1];

        for (int i = 0; i < channels.Length; ++i)
        {
            types[i] = channels[i].GetVisibleName();
        }
        types[channels.Length] = privateChannel.GetVisibleName();
        ActionPopupUI.SetActionPopupUI((Vector2)inputField.GetButtonCenterPosition(), PeakPosition.Top, "Message type:", types, channelButtonActions, null, null);

        System.Type type = typeof(ActionPopupUI);
        ControllerHelper.rootUI.OnOrOffMenu(type);
    }

    private void OnDestroy()
    {
        StaticPlayer.RemoveListernerFromPlayerDataChanged(new PlayerDataChanged(Connect));
        ControllerHelper.networkClient.actionGlobalMessageSent = null;
        instance = null;
    }

    public bool Submit()
    {
        if (!inputField.Empty())
        {
            ChatMessage globalChatMessage = null;

            if (channels[selectedChannel].GetType() == typeof(GlobalChannel))
            {
                if (!MassMessagePopupUI.HasPermissionToSubmit())
                {
                    System.Type type = typeof(MassMessagePopupUI);
                    ControllerHelper.rootUI.OnOrOffMenu(type);
                    MassMessagePopupUI.WaitForPermission(this);
                    return false;
                }
                else
                {
                    globalChatMessage = new ChatMessage(ProfanityFilter.Censor(inputField.GetText()), default, ChannelTypes.GLOBAL, StaticPlayer.playerName, StaticPlayer.playerData.playerId, string.Empty);
                    ControllerHelper.networkClient.actionGlobalMessageSent = (GlobalMessageResult res) =>
                    {
                        ControllerHelper.networkClient.actionGlobalMessageSent = null;
                        try
                        {
                            if (chatClient != null && chatClient.IsConnected())
                            {
                                if (res == GlobalMessageResult.Success)
                                {
                                    DeltaDNAHelper.Instance.RecordMassMessage();
                                    NewMessage(globalChatMessage);
                                }
                                else
                                {
                                    SendLogMessage(TextManager.GetText("No gems were charged: Failed to send global message :("));
                                }
                            }
                        }
                        catch (Exception e)
                        {
#if UNITY_EDITOR
                            Debug.LogError(e);
#endif
                        }
                    };
                    OutgoingMessages.SubmitGlobalChatMessage(globalChatMessage);
                    return true;
                }
            }
            chatClient.SendChatMessage(channels[selectedChannel], ProfanityFilter.Censor(inputField.GetText()));
            return true;
        }
        return false;
    }
}
