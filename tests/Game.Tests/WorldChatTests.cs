// Chat in the world: the HUD's chat field sends a line on the world's channel through the
// chat server stand-in to the others there and shows it in the chat window and over the player;
// the others' lines come back the same way; a global line is paid for in its popup and comes back
// from the game server stand-in; empty lines are not sent and bad words are censored.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldChatTests
{
    const string WorldName = "CHATWORLD";

    static Transform Hud => ControllerHelper.rootUI.GetUIElementOfType<GameplayUI>().transform;

    static ChatUI Chat => Hud.Find("-- Chat Drawer --/ChatDrawer").GetComponent<ChatUI>();

    static TMP_InputField_Custom Field => Hud.Find("-- Chat Drawer --/ChatDrawer/InputAnimationMask/TalkBGX/ChatInputField").GetComponent<TMP_InputField_Custom>();

    static string ChatText => Chat.chatMainWindow.messageView.GetTextComponent().text;

    static bool Visible(BaseMenuUI menu) => menu != null && menu.GetTweenState() == MenuTweenState.Visible;

    // In the world, the HUD shown and the chat joined to the world's channel.
    static Start World(System.Action<LocalGameServer.GameServer> before = null)
    {
        var start = new Start(WorldName);
        before?.Invoke(start.Host.GameServer);
        Assert.True(start.RunUntil(() => start.Host.HasArrived(WorldName) && Visible(ControllerHelper.rootUI.GetUIElementOfType<GameplayUI>())
            && Chat.chatMainWindow != null && start.Host.ChatServer.IsInChannel(StaticPlayer.playerData.playerId, "#" + WorldName)));
        return start;
    }

    // Another player's chat client on the world's channel.
    static (ChatClient client, Channel channel) Peer(Start start, string nick, string userID)
    {
        var channel = new LocalChannel(new Channel.ChannelFormatting());
        var peer = new GameObject("PeerChatClient").AddComponent<ChatClient>();
        peer.StartConnectThread(nick, userID);
        peer.SendJoinChannelsRequest(new List<Channel> { channel });
        Assert.True(start.RunUntil(() => start.Host.ChatServer.IsInChannel(userID, "#" + WorldName), 5f));
        return (peer, channel);
    }

    // The HUD's chat button opens the field; the text is typed and entered.
    static void Say(string text)
    {
        Hud.Find("-- Right Buttons --/ChatButtonX").GetComponent<Button>().Press();
        Assert.True(Field.isFocused);
        Enter(text);
    }

    static void Enter(string text)
    {
        Field.SimulateTyping(text);
        Field.OnSubmit(null);
    }

    // With the chat field open, the channel button's second choice: the global channel.
    static void ChooseGlobalChannel(Start start)
    {
        Hud.Find("-- Right Buttons --/ChatButtonX").GetComponent<Button>().Press();
        Hud.Find("-- Chat Drawer --/ChatDrawer/InputAnimationMask/TalkBGX/ChannelButton").GetComponent<Button>().Press();
        ActionPopupUI channels = null;
        Assert.True(start.RunUntil(() => Visible(channels = ControllerHelper.rootUI.GetUIElementOfType<ActionPopupUI>()), 5f));
        Assert.Equal("Global", channels.transform.Find("Text2").GetComponent<TextMeshProUGUI>().text);
        channels.transform.Find("Button2").GetComponent<Button>().Press();
        Assert.True(start.RunUntil(() => !Visible(ControllerHelper.rootUI.GetUIElementOfType<ActionPopupUI>()), 5f));
    }

    static ChatMessage Next(Start start, ChatClient client)
    {
        Assert.True(start.RunUntil(() => client.incomingChatMessages.Count > 0, 5f));
        return client.incomingChatMessages.Dequeue();
    }

    // The texts of the speech bubbles shown over players.
    static List<string> Bubbles()
    {
        var parent = GameObject.Find("SpeechBubbleParent");
        if (parent == null) return new List<string>();
        return Enumerable.Range(0, parent.transform.childCount).Select(i => parent.transform.GetChild(i))
            .Where(bubble => bubble.gameObject.activeSelf)
            .Select(bubble => bubble.GetComponentInChildren<TextMeshProUGUI>().text.Replace("\u200B", string.Empty)).ToList();
    }

    [Fact]
    public void LineTypedInTheChatReachesTheOthersAndShowsInTheWindowAndOverThePlayer()
    {
        using (var start = World())
        {
            var (peer, _) = Peer(start, "PAL", "U-PAL");
            Say("hello there");

            var received = Next(start, peer);
            Assert.Equal("hello there", received.message);
            Assert.Equal(Host.ReturningPlayerName, received.nick);
            Assert.Equal(StaticPlayer.playerData.playerId, received.userID);
            Assert.True(start.RunUntil(() => ChatText.Contains("hello there") && Bubbles().Contains("hello there"), 5f));
            Assert.Contains(Host.ReturningPlayerName, ChatText);
            Assert.Equal(string.Empty, Field.text);
        }
    }

    [Fact]
    public void AnotherPlayersLineShowsInTheWindowAndOverThatPlayer()
    {
        using (var start = World())
        {
            // PAL stands beside the entrance (not coming through it, hidden by the teleport).
            var (x, y) = start.Host.GameServer.GetSpawnPoint(WorldName);
            string palId = start.Host.GameServer.AddBot(WorldName, "PAL", x + 2, y);
            Assert.True(start.RunUntil(() => NetworkPlayers.IsPlayerInWorld(palId), 5f));
            var (peer, channel) = Peer(start, "PAL", palId);

            peer.SendChatMessage(channel, "hi EXAMPLE");
            Assert.True(start.RunUntil(() => ChatText.Contains("hi EXAMPLE") && Bubbles().Contains("hi EXAMPLE"), 5f));
            Assert.Contains("PAL", ChatText);
        }
    }

    [Fact]
    public void GlobalLineIsPaidForInItsPopupAndComesBackFromTheGameServer()
    {
        using (var start = World(server => server.SetGems(Host.ReturningPlayerId, 1500)))
        {
            ChooseGlobalChannel(start);
            Enter("hello everyone");
            MassMessagePopupUI popup = null;
            Assert.True(start.RunUntil(() => Visible(popup = ControllerHelper.rootUI.GetUIElementOfType<MassMessagePopupUI>()), 5f));
            Assert.DoesNotContain("hello everyone", ChatText);

            popup.transform.Find("SendButton").GetComponent<Button>().Press();
            Assert.True(start.RunUntil(() => ChatText.Contains("hello everyone"), 5f));
            Assert.Empty(Bubbles());
            Assert.Equal(string.Empty, Field.text);
            // The server took the line's gems.
            Assert.Equal(500, StaticPlayer.playerData.GetGemAmount());
            Assert.Equal(500, start.Host.GameServer.GetGems(Host.ReturningPlayerId));
        }
    }

    [Fact]
    public void GlobalLineWithoutTheGemsOpensTheShopOffer()
    {
        using (var start = World(server => server.SetGems(Host.ReturningPlayerId, 10)))
        {
            ChooseGlobalChannel(start);
            Enter("hello everyone");
            MassMessagePopupUI popup = null;
            Assert.True(start.RunUntil(() => Visible(popup = ControllerHelper.rootUI.GetUIElementOfType<MassMessagePopupUI>()), 5f));
            popup.transform.Find("SendButton").GetComponent<Button>().Press();
            PopupUI offer = null;
            Assert.True(start.RunUntil(() => Visible(offer = ControllerHelper.rootUI.GetUIElementOfType<PopupUI>()), 5f));
            Assert.Equal("Not enough gems!", offer.transform.Find("HeaderText").GetComponent<TextMeshProUGUI>().text);
            start.RunUntil(() => false, 0.5f);
            Assert.DoesNotContain("hello everyone", ChatText);
        }
    }

    [Fact]
    public void EmptyLineIsNotSentAndBadWordsAreCensored()
    {
        using (var start = World())
        {
            var (peer, _) = Peer(start, "PAL", "U-PAL");
            Say(string.Empty);
            Assert.False(Field.isFocused);
            start.RunUntil(() => false, 0.5f);
            Assert.Equal(0, peer.incomingChatMessages.Count);
            Assert.Equal(string.Empty, ChatText);

            Say("darn it, crud");
            Assert.Equal("**** it, ****", Next(start, peer).message);
            Assert.True(start.RunUntil(() => ChatText.Contains("**** it, ****"), 5f));
            Assert.DoesNotContain("darn", ChatText);
        }
    }

    [Fact]
    public void LineHeldInTheChatWindowOffersItsPlayerWhoseLinesStopOnceMuted()
    {
        using (var start = World())
        {
            var (x, y) = start.Host.GameServer.GetSpawnPoint(WorldName);
            string palId = start.Host.GameServer.AddBot(WorldName, "PAL", x + 2, y);
            Assert.True(start.RunUntil(() => NetworkPlayers.IsPlayerInWorld(palId), 5f));
            var (peer, channel) = Peer(start, "PAL", palId);

            // The chat window pulled down, PAL's line in it.
            var chat = ControllerHelper.gameplayUI.GetChatControl();
            chat.transform.Find("InputAnimationMask/TalkBGX/ExpressionsAnimationMask/ExpressionsBGX/UIDrawerButtonX").GetComponent<Button>().Press();
            start.RunUntil(() => false, 0.5f);
            peer.SendChatMessage(channel, "first line");
            Assert.True(start.RunUntil(() => ChatText.Contains("first line"), 5f));

            // A finger held on the line until the ring closes, then lifted: PAL's actions.
            Vector2 line = Chat.chatMainWindow.messageView.GetLatestVisibleLinePosition();
            InputHost.Press(0, line, Hud.Find("-- Chat Drawer --/ChatBackgroundContainerX/ChatBGX").gameObject);
            start.RunUntil(() => false, 1f);
            InputHost.Release(0);
            ActionPopupUI actions = null;
            Assert.True(start.RunUntil(() => Visible(actions = ControllerHelper.rootUI.GetUIElementOfType<ActionPopupUI>()), 5f));
            Assert.Equal("PAL", actions.transform.Find("Topic").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("Mute", actions.transform.Find("Text2").GetComponent<TextMeshProUGUI>().text);

            actions.transform.Find("Button2").GetComponent<Button>().Press();
            Assert.True(start.RunUntil(() => ChatText.Contains("Player \"PAL\" muted."), 5f));
            Assert.True(ChatUI.IsMuted(palId));
            peer.SendChatMessage(channel, "second line");
            start.RunUntil(() => false, 1f);
            Assert.DoesNotContain("second line", ChatText);
        }
    }
}
