// The main menu's news and social pages (their content from the content server stand-in),
// the daily bonus, friends and private messages, and achievements.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MainMenuSocialTests
{
    static MainMenuLogic Logic => MainMenuLogic.GetInstance();

    static bool Visible(BaseMenuUI menu) => menu != null && menu.GetTweenState() == MenuTweenState.Visible;

    static bool Settled(Func<BaseMenuUI> page) => Visible(page()) && !Logic.MenuIsAnimating() && !Logic.CheckMenusTweeningState();

    static string Text(Transform root, string path) => root.Find(path).GetComponent<TextMeshProUGUI>().text;

    // The returning player in the main menu, its worlds page shown.
    static Start MainMenu(Action<LocalGameServer.GameServer> before = null)
    {
        var start = new Start(returning: true);
        before?.Invoke(start.Host.GameServer);
        Assert.True(start.RunUntil(() => SceneManager.GetActiveScene().name == SceneLoader.mainMenuSceneName && Logic != null && Settled(() => Logic.mainMenuWorlds)));
        return start;
    }

    static void Open(Start start, string bottomButton, Func<BaseMenuUI> page)
    {
        Logic.mainMenuBottomBar.transform.Find(bottomButton).GetComponent<Button>().Press();
        Assert.True(start.RunUntil(() => Settled(page), 5f));
    }

    // The log lines from now on.
    static List<string> Log()
    {
        var lines = new List<string>();
        EngineHost.LogReceived += (text, type) => { lock (lines) lines.Add(text); };
        return lines;
    }

    static bool Logged(List<string> lines, string text)
    {
        lock (lines) return lines.Contains(text);
    }

    [Fact]
    public void NewsPageShowsTheFeedAndAnItemOpensItsStory()
    {
        using (var start = MainMenu())
        {
            Open(start, "ButtonNews", () => Logic.mainMenuNews);
            var feed = Logic.mainMenuNews.transform.Find("Contents/Scroll Group/Content");
            Assert.True(start.RunUntil(() => feed.childCount == 3 && Enumerable.Range(0, 3).All(i => feed.GetChild(i).gameObject.activeSelf), 5f));
            Assert.Contains("/news_EN.bson", start.Host.NewsServer.GetRequested());

            var items = Enumerable.Range(0, 3).Select(i => feed.GetChild(i)).ToList();
            Assert.Equal("Welcome", Text(items[0], "Group/Content Front/Title"));
            Assert.Equal("Build your world, meet your friends.", Text(items[0], "Group/Content Back/Long Text"));
            Assert.Equal("New items", Text(items[1], "Title"));
            Assert.Equal("Forum", Text(items[2], "Short Text"));

            // The second item's action is a popup with its story.
            items[1].GetComponent<Button>().Press();
            MainMenuPopup popup = null;
            Assert.True(start.RunUntil(() => Visible(popup = Logic.transformPopups.GetComponentsInChildren<MainMenuPopup>().FirstOrDefault(p => p.labelTitle.text == "New items")), 5f));
            Assert.Equal("New item packs in the shop.", popup.labelDescription.text);
        }
    }

    [Fact]
    public void SocialPagePlaysItsVideoAndAVisitCompletesTheAchievement()
    {
        using (var start = MainMenu())
        {
            var log = Log();
            Open(start, "ButtonSocial", () => Logic.mainMenuSocial);
            var social = Logic.mainMenuSocial;
            Assert.True(start.RunUntil(() => social.imageVideoThumbnail.texture != null, 5f));
            Assert.Contains("/examplegamenews/socialmediadata.json", start.Host.NewsServer.GetRequested());
            Assert.Contains("/vi/example-video/1.jpg", start.Host.NewsServer.GetRequested());

            social.imageVideoThumbnail.GetComponent<Button>().Press();
            Assert.True(Logged(log, "Application.OpenURL: " + LocalNewsServer.NewsServer.VideoLink));

            // The first visit to the channel is an achievement the client reports; the server answers
            // with the level done and the game opens the channel.
            Assert.False(StaticPlayer.playerData.achievementState.HasCompletedAchievement(PlayerData.Achievement.Youtube));
            social.transform.Find("Contents/ButtonYoutube").GetComponent<Button>().Press();
            Assert.True(start.RunUntil(() => StaticPlayer.playerData.achievementState.HasCompletedAchievement(PlayerData.Achievement.Youtube), 5f));
            Assert.Equal(1, start.Host.GameServer.GetAchievementLevel(Host.ReturningPlayerId, (int)PlayerData.Achievement.Youtube));
            Assert.True(Logged(log, "Application.OpenURL: " + AchievementsUI.youtubeLink));
            Assert.False(AchievementsUI.HaveAchievementsBeenClaimed());
        }
    }

    [Fact]
    public void DailyBonusPlanetLeadsToTheBonusWorldWhereABoxRollsAPrize()
    {
        using (var start = MainMenu())
        {
            var server = start.Host.GameServer;
            var worlds = Logic.mainMenuWorlds;
            var planet = worlds.buttonDailyBonus.GetComponent<MainMenuDailyBonusButton>();
            Assert.True(planet.glow.activeSelf); // the bonus can be claimed now
            Assert.False(planet.timerText.gameObject.activeSelf);
            Assert.False(worlds.buttonSpecialEvent.gameObject.activeSelf); // no event runs

            worlds.buttonDailyBonus.GetComponent<Button>().Press();
            Assert.True(start.RunUntil(() => start.Host.HasArrived("DAILYBONUS") && WorldSteps.InWorld()));
            var (x, y) = server.GetSpawnPoint("DAILYBONUS");
            var box = new BasicTypes.Vector2i(x + LocalGameServer.GameServer.BonusBoxOffsetX, y);

            // A hit on the box opens the regular roll's popup; Open rolls 20 gems, here and on the server.
            server.SetNextDailyBonusRoll((int)DailyBonusRollId.RegularGems2);
            int gems = StaticPlayer.playerData.GetGemAmount();
            WorldTests.Tap(start, box);
            var bonus = Menu<DailyBonusUI>(start);
            Press(bonus.transform, "ActionButton");
            Assert.True(start.RunUntil(() => Text(bonus.transform, "ActionButton/ActionButtonText") == "Accept", 5f));
            Assert.Equal("20", Text(bonus.transform, "PrizeAmountText"));
            Assert.NotNull(bonus.transform.Find("PrizeImage").GetComponent<Image>().sprite); // a gem picture
            Assert.Equal(gems + 20, StaticPlayer.playerData.GetGemAmount());
            Assert.Equal(gems + 20, server.GetGems(Host.ReturningPlayerId));
            Press(bonus.transform, "ActionButton");
            Assert.True(start.RunUntil(() => !bonus.gameObject.activeSelf, 5f));

            // A second box the same day gives nothing: the refused roll closes the popup.
            WorldTests.Tap(start, box);
            Press(Menu<DailyBonusUI>(start).transform, "ActionButton");
            Assert.True(start.RunUntil(() => !bonus.gameObject.activeSelf, 5f));
            Assert.Equal(typeof(GameplayUI), ControllerHelper.rootUI.GetTopMostMenuItem());
            Assert.Equal(gems + 20, server.GetGems(Host.ReturningPlayerId));

            // Back in the main menu the planet shows the time to the next claim.
            Press(Hud, "-- Left Buttons --/SettingsButtonContainer/SettingsButtonX");
            Press(Menu<OptionsMenuUI>(start).transform, "MidGroup/ExitWorldButton");
            Assert.True(start.RunUntil(() => SceneManager.GetActiveScene().name == SceneLoader.mainMenuSceneName && Logic != null && Settled(() => Logic.mainMenuWorlds)));
            planet = Logic.mainMenuWorlds.buttonDailyBonus.GetComponent<MainMenuDailyBonusButton>();
            Assert.False(planet.glow.activeSelf);
            Assert.True(planet.timerText.gameObject.activeSelf);
        }
    }

    [Fact]
    public void SpecialEventButtonShowsWhileAnEventRunsAndGoesToItsWorld()
    {
        using (var start = MainMenu(server => server.SetActiveWorldRandomEvents((int)WorldRandomEventType.StPatricks)))
        {
            var button = Logic.mainMenuWorlds.buttonSpecialEvent;
            Assert.True(start.RunUntil(() => button.gameObject.activeSelf, 5f));
            Assert.EndsWith(" left", button.timerText.text);

            button.GetComponent<Button>().Press();
            string eventWorld = TextManager.GetText("LEPRECHAUNCAVE");
            Assert.True(start.RunUntil(() => start.Host.HasArrived(eventWorld)));
        }
    }

    // Shop → item packs → the first category → its first pack, bought with gems: the pack's items
    // come as boxes, shown opened at once as the pack has sure drops.
    [Fact]
    public void ItemPackBoughtShowsEachItemOnItsBox()
    {
        using (var start = MainMenu(server => server.SetGems(Host.ReturningPlayerId, 1000)))
        {
            Open(start, "ButtonShop", () => Logic.mainMenuShop);
            var grid = Logic.mainMenuShopLogic.transformShopGrid;
            foreach (int count in new[] { ItemPacks.GetCategoryIDs().Count, ItemPacks.GetItemPacksList(ItemPacks.GetCategoryIDs()[0]).Count })
            {
                Transform first = grid.childCount > 0 ? grid.GetChild(0) : null;
                Assert.True(start.RunUntil(() => grid.childCount >= 3 && grid.GetChild(grid.childCount - 1).localScale == Vector3.one, 5f));
                grid.GetChild(grid.childCount == 3 && count != 3 ? 2 : 0).GetComponent<Button>().Press();
                Assert.True(start.RunUntil(() => grid.childCount == count && grid.GetChild(0) != first && grid.GetChild(count - 1).localScale == Vector3.one, 5f));
            }
            grid.GetChild(0).GetComponent<Button>().Press();
            var buy = Logic.mainMenuShopLogic.itempackBuyWindow;
            Assert.True(start.RunUntil(() => Visible(buy), 5f));
            buy.buttonPositive.GetComponent<Button>().Press();
            var opened = Logic.mainMenuShopLogic.itemPackContentWindow;
            Assert.True(start.RunUntil(() => Visible(opened), 5f));

            var pack = ItemPacks.GetItemPacksList(ItemPacks.GetCategoryIDs()[0])[0];
            var box = Assert.Single(opened.gridObject.GetComponentsInChildren<MainMenuRandomItemScript>());
            Assert.Equal(pack.sureDropAmounts[0].ToString(), Text(box.transform, "Label"));
            Assert.Equal(TextManager.GetBlockTypeName(pack.sureDrops[0].blockType), box.label.text);
            Assert.Equal(Vector3.one, box.itemLabelGroup.transform.localScale);
            Assert.True(opened.closeButton.activeSelf);
        }
    }

    // The returning player in the world, its HUD shown.
    static Start World(string worldName, Action<LocalGameServer.GameServer> before = null)
    {
        var start = new Start(worldName);
        before?.Invoke(start.Host.GameServer);
        Assert.True(start.RunUntil(() => start.Host.HasArrived(worldName) && Visible(ControllerHelper.rootUI.GetUIElementOfType<GameplayUI>())));
        return start;
    }

    static T Menu<T>(Start start) where T : BaseMenuUI
    {
        T menu = null;
        Assert.True(start.RunUntil(() => Visible(menu = ControllerHelper.rootUI.GetUIElementOfType<T>()), 5f));
        return menu;
    }

    static void Press(Transform root, string path) => root.Find(path).GetComponent<Button>().Press();

    static Transform Hud => ControllerHelper.rootUI.GetUIElementOfType<GameplayUI>().transform;

    // The slot of the list whose name is shown.
    static Transform Slot(Transform list, string name)
    {
        for (int i = 0; i < list.childCount; i++)
        {
            var label = list.GetChild(i).Find("PlayerNameAndClan");
            if (label != null && list.GetChild(i).gameObject.activeSelf && label.GetComponent<TextMeshProUGUI>().text == name) return list.GetChild(i);
        }
        return null;
    }

    const string Buddy = "buddy-player";

    [Fact]
    public void FriendRequestFromAnotherPlayerIsAcceptedInTheFriendsTab()
    {
        using (var start = World("FRIENDS"))
        {
            var server = start.Host.GameServer;
            string buddyId = server.AddOnlinePlayer(Buddy, "BUDDY", "BUDDYWORLD");
            server.SendFriendRequest(Buddy, server.GetUserId(Host.ReturningPlayerId));
            Assert.True(start.RunUntil(() => Hud.Find("-- Left Buttons --/PlayerListsButtonX/Notification").gameObject.activeSelf, 5f));

            Hud.GetComponent<GameplayUI>().PlayerListsButtonClicked();
            var lists = Menu<PlayerListsUI>(start);
            Press(lists.transform, "PopupBG/FriendsTabHeaderBG");
            var friends = lists.transform.Find("PopupBG/FriendsTab/Viewport/Content");
            Transform slot = null;
            Assert.True(start.RunUntil(() => (slot = Slot(friends, "BUDDY")) != null, 5f));
            Assert.True(slot.Find("StatusContainer/AcceptButton").gameObject.activeSelf);

            Press(slot, "StatusContainer/AcceptButton");
            Assert.True(start.RunUntil(() => server.GetFriendIds(Host.ReturningPlayerId).Contains(buddyId), 5f));
            Assert.Contains(server.GetUserId(Host.ReturningPlayerId), server.GetFriendIds(Buddy));
            Assert.Empty(server.GetFriendRequestIds(Host.ReturningPlayerId));
            Assert.True(FriendsUI.IsFriend(buddyId));
            Assert.False(slot.Find("StatusContainer/AcceptButton").gameObject.activeSelf);
            Assert.True(start.RunUntil(() => Text(slot, "StatusContainer/WorldNameText") == "BUDDYWORLD", 5f));
            Assert.NotNull(slot.Find("PlayerFace").GetComponent<Image>().sprite);
        }
    }

    [Fact]
    public void FriendRequestDeclinedIsGoneFromTheServer()
    {
        using (var start = World("DECLINE"))
        {
            var server = start.Host.GameServer;
            string buddyId = server.AddOnlinePlayer(Buddy, "BUDDY", "BUDDYWORLD");
            server.SendFriendRequest(Buddy, server.GetUserId(Host.ReturningPlayerId));
            Hud.GetComponent<GameplayUI>().PlayerListsButtonClicked();
            var lists = Menu<PlayerListsUI>(start);
            Press(lists.transform, "PopupBG/FriendsTabHeaderBG");
            Transform slot = null;
            Assert.True(start.RunUntil(() => (slot = Slot(lists.transform.Find("PopupBG/FriendsTab/Viewport/Content"), "BUDDY")) != null, 5f));

            Press(slot, "StatusContainer/DeclineButton");
            Assert.True(start.RunUntil(() => server.GetFriendRequestIds(Host.ReturningPlayerId).Count == 0, 5f));
            Assert.Empty(server.GetFriendIds(Host.ReturningPlayerId));
            Assert.False(slot.gameObject.activeSelf);
            Assert.False(FriendsUI.IsFriend(buddyId));
            // With no friend and no request left, the tab says so.
            Assert.True(start.RunUntil(() => lists.transform.Find("PopupBG/FriendsTab/NoFriendsText").gameObject.activeSelf, 5f));
        }
    }

    [Fact]
    public void FriendRequestToAPlayerInTheWorldBecomesAFriendWhenAccepted()
    {
        using (var start = World("MEETING", server => server.AddVisitor("MEETING", "PAL")))
        {
            var server = start.Host.GameServer;
            string palId = server.GetUserId("visitor-PAL");
            string ourId = server.GetUserId(Host.ReturningPlayerId);
            Hud.GetComponent<GameplayUI>().PlayerListsButtonClicked();
            var lists = Menu<PlayerListsUI>(start);
            Transform slot = null;
            Assert.True(start.RunUntil(() => (slot = Slot(lists.transform.Find("PopupBG/PlayersTab/Viewport/Content"), "PAL")) != null, 5f));

            slot.GetComponent<Button>().Press();
            var actions = Menu<ActionPopupUI>(start);
            Assert.Equal("Add Friend", Text(actions.transform, "Text2"));
            Press(actions.transform, "Button2");
            Assert.True(start.RunUntil(() => server.GetFriendRequestIds("visitor-PAL").Contains(ourId), 5f));
            Assert.False(FriendsUI.IsFriend(palId));

            server.AcceptFriendRequest("visitor-PAL", ourId);
            Assert.True(start.RunUntil(() => FriendsUI.IsFriend(palId), 5f));
            Assert.Contains(palId, server.GetFriendIds(Host.ReturningPlayerId));

            // Standing in the world, PAL is online there.
            Press(lists.transform, "PopupBG/FriendsTabHeaderBG");
            Assert.True(start.RunUntil(() => (slot = Slot(lists.transform.Find("PopupBG/FriendsTab/Viewport/Content"), "PAL")) != null
                && Text(slot, "StatusContainer/WorldNameText") == "MEETING", 5f), "PAL is not online in MEETING");
        }
    }

    [Fact]
    public void PrivateMessageGoesToTheFriendPickedInTheChatsPrivateChannel()
    {
        using (var start = World("CHATWORLD"))
        {
            var server = start.Host.GameServer;
            string ourId = server.GetUserId(Host.ReturningPlayerId);
            string buddyId = server.AddOnlinePlayer(Buddy, "BUDDY", "BUDDYWORLD");
            server.SendFriendRequest(Buddy, ourId);
            server.AcceptFriendRequest(Host.ReturningPlayerId, buddyId);
            // BUDDY's own chat client, on another device.
            var buddyChat = new GameObject("BuddyChatClient").AddComponent<ChatClient>();
            buddyChat.StartConnectThread("BUDDY", buddyId);
            buddyChat.SendJoinChannelsRequest(new List<Channel> { new ClanChannel(new Channel.ChannelFormatting()) });
            Assert.True(start.RunUntil(() => start.Host.ChatServer.IsInChannel(ourId, "#CHATWORLD") && start.Host.ChatServer.IsInChannel(buddyId, "#CLAN"), 5f));

            // The chat opened, its channel button: the private channel is the third choice.
            Hud.GetComponent<GameplayUI>().ChatButtonClicked(Hud.Find("-- Chat Drawer --/ChatDrawer").GetComponent<ChatUI>());
            Press(Hud, "-- Chat Drawer --/ChatDrawer/InputAnimationMask/TalkBGX/ChannelButton");
            var channels = Menu<ActionPopupUI>(start);
            Assert.Equal("Private", Text(channels.transform, "Text3"));
            Press(channels.transform, "Button3");
            var friends = Menu<PrivateMessageFriendListUI>(start);
            var list = friends.transform.Find("BodyBG/Viewport/Content");
            Transform element = null;
            Assert.True(start.RunUntil(() => (element = list.Find("Element " + buddyId + ";BUDDY")) != null && element.gameObject.activeSelf, 5f));
            Assert.Equal("BUDDYWORLD", Text(element, "Location"));

            Press(element, "Button");
            Assert.True(JalvovikInputField.IsOpen());
            CustomKeyboard.Type("see you there\n");
            Assert.True(start.RunUntil(() => buddyChat.incomingChatMessages.Count > 0, 5f));
            var received = buddyChat.incomingChatMessages.Dequeue();
            Assert.Equal("see you there", received.message);
            Assert.Equal(Host.ReturningPlayerName, received.nick);
            Assert.Equal(ourId, received.userID);
            Assert.True(start.RunUntil(() => !Visible(ControllerHelper.rootUI.GetUIElementOfType<PrivateMessageFriendListUI>()), 5f));

            // The answer shows in our chat window on the private channel.
            buddyChat.SendPrivateMessage(ourId, "on my way");
            var chatText = Hud.Find("-- Chat Drawer --/ChatDrawer").GetComponent<ChatUI>().chatMainWindow.messageView.GetTextComponent();
            Assert.True(start.RunUntil(() => chatText.text.Contains("on my way"), 5f));
            Assert.Contains("BUDDY", chatText.text);
        }
    }

    static AchievementSlot SlotOf(AchievementsUI menu, PlayerData.Achievement achievement) =>
        menu.GetComponentsInChildren<AchievementSlot>(true).First(slot => slot.GetAchievement() == achievement);

    // The achievement's level done on the server: the HUD's notification shows it, and tapping it
    // opens the achievements.
    static AchievementsUI OpenAchievementsFromNotification(Start start, PlayerData.Achievement achievement)
    {
        start.Host.GameServer.CompleteAchievementLevel(Host.ReturningPlayerId, (int)achievement, 1);
        var notification = Hud.Find("-- Left Buttons --/SettingsButtonContainer/AchievementUnlockedNotification");
        Assert.True(start.RunUntil(() => notification.GetComponent<AchievementUnlockedNotification>().GetTweenState() == MenuTweenState.Visible, 5f));
        notification.GetComponent<Button>().Press();
        return Menu<AchievementsUI>(start);
    }

    [Fact]
    public void AchievementDoneInTheWorldIsClaimedForItsReward()
    {
        using (var start = World("STARS"))
        {
            var server = start.Host.GameServer;
            server.ReportAchievementProgress(Host.ReturningPlayerId, (int)PlayerData.Achievement.Hoarder, 15);
            Assert.True(start.RunUntil(() => StaticPlayer.playerData.achievementState.GetAchievementAmount(PlayerData.Achievement.Hoarder) == 15, 5f));

            var achievements = OpenAchievementsFromNotification(start, PlayerData.Achievement.Youtube);
            Assert.True(StaticPlayer.playerData.achievementState.HasCompletedAchievement(PlayerData.Achievement.Youtube));
            Assert.Equal("15 / 20", Text(SlotOf(achievements, PlayerData.Achievement.Hoarder).transform, "AchievementProgressBarBG/AchievementProgressBarText"));
            var youtube = SlotOf(achievements, PlayerData.Achievement.Youtube);
            Assert.True(youtube.transform.Find("ClaimButton").gameObject.activeSelf);

            Press(youtube.transform, "ClaimButton");
            var popup = Menu<AchievementClaimPopupUI>(start);
            Assert.Equal("Great Job!", Text(popup.transform, "HeaderText"));
            Assert.Equal("50 Gems", Text(popup.transform, "BodyBG/PrizeText"));
            Assert.Equal(1, server.GetAchievementRewardClaimed(Host.ReturningPlayerId, (int)PlayerData.Achievement.Youtube));
            Assert.Equal(50, server.GetGems(Host.ReturningPlayerId));
            Assert.Equal(50, StaticPlayer.playerData.GetGemAmount());

            Press(popup.transform, "ActionButton");
            Assert.True(start.RunUntil(() => ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(AchievementsUI), 5f));
            Assert.True(youtube.IsCompleted());
            Assert.False(youtube.transform.Find("ClaimButton").gameObject.activeSelf);
        }
    }

    // A reward to claim: its slot shows the claim button, not the prize beside it.
    [Fact]
    public void AClaimableAchievementShowsTheClaimButtonInsteadOfThePrize()
    {
        using (var start = World("CLAIMS"))
        {
            var youtube = SlotOf(OpenAchievementsFromNotification(start, PlayerData.Achievement.Youtube), PlayerData.Achievement.Youtube);
            Assert.True(youtube.transform.Find("ClaimButton").gameObject.activeSelf);
            Assert.False(youtube.transform.Find("PrizeText").gameObject.activeSelf);
        }
    }

    [Fact]
    public void ClaimTheServerRefusesEndsInTheClaimFailedPopup()
    {
        using (var start = World("NOSTARS"))
        {
            var achievements = OpenAchievementsFromNotification(start, PlayerData.Achievement.Instagram);
            // No achievement's reward is claimed yet: the total's first prize is not due.
            achievements.ClaimTotalButtonPressed();
            var popup = Menu<AchievementClaimPopupUI>(start);
            Assert.Equal("Claim Failed", Text(popup.transform, "HeaderText"));
            Assert.Equal(0, start.Host.GameServer.GetAchievementRewardClaimed(Host.ReturningPlayerId, (int)PlayerData.Achievement.Total));
            Assert.Equal(0, StaticPlayer.playerData.achievementState.GetLastRewardLevelClaimed(PlayerData.Achievement.Total));
        }
    }
}
