// Other players in a world, from the start: a second player (a bot the server stand-in plays)
// comes, moves and leaves; the player lists, its card and the own player's info; trading with it
// (asked or asking, cancelled, refused, illegal); reporting it, and the report time an admin sets.
using System;
using System.Linq;
using Prime31;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayersTests
{
    const string WorldName = "PLAYWORLD";
    const string Bot = "BOTTY";

    static WorldController Controller => ControllerHelper.worldController;

    static bool InWorld()
    {
        return ControllerHelper.networkClient != null && ControllerHelper.networkClient.playerConnectionStatus == PlayerConnectionStatus.InRoom
            && Controller != null && Controller.player != null && Controller.player.gameObject.activeInHierarchy
            && Controller.player.GetComponent<CharacterController2D>().isGrounded
            && ControllerHelper.rootUI.GetUIElementOfType<GameplayUI>() != null
            && ControllerHelper.rootUI.GetUIElementOfType<GameplayUI>().GetTweenState() == MenuTweenState.Visible;
    }

    [Fact]
    public void AnotherPlayerComesMovesAndLeaves()
    {
        using (var start = new Start(WorldName))
        {
            Assert.True(start.RunUntil(InWorld, 20f), "not in the world");
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            string botId = server.AddBot(WorldName, Bot, x + 3, y);
            Assert.True(start.RunUntil(() => NetworkPlayers.GetOtherPlayerGameObject(botId) != null, 3f), "the bot did not come");
            var other = NetworkPlayers.GetOtherPlayerGameObject(botId);
            Assert.Equal(Bot, NetworkPlayers.GetNameWithId(botId));
            Assert.Equal(new BasicTypes.Vector2i(x + 3, y), Controller.ConvertWorldPointToMapPoint(other.transform.position + ConfigData.convertWorldPointToMapPointPlayerPositionHelper));
            // Its name over it, after its flag.
            Assert.EndsWith("name=\"999\">" + Bot, other.transform.Find("UIWrapper/PlayerName").GetComponent<TextMeshPro>().text);

            // It walks over to where the server says, facing the way it goes.
            server.MoveBot(Bot, x + 6, y);
            Assert.True(start.RunUntil(() => other.transform.position.x > (x + 3) * ConfigData.tileSizeX + 0.1f, 2f), "the bot did not move");
            Assert.True(start.RunUntil(() => Math.Abs(other.transform.position.x - (x + 6) * ConfigData.tileSizeX) < 0.05f, 3f), "the bot did not get there");
            var facing = other.transform.Find(ConfigData.playerWrapperDirectionScale);
            Assert.Equal(1f, facing.localScale.x);
            server.MoveBot(Bot, x + 4, y);
            Assert.True(start.RunUntil(() => Math.Abs(other.transform.position.x - (x + 4) * ConfigData.tileSizeX) < 0.05f, 3f), "the bot did not come back");
            Assert.Equal(-1f, facing.localScale.x);

            server.RemoveBot(Bot);
            Assert.True(start.RunUntil(() => NetworkPlayers.GetNetworkPlayersCount() == 0, 3f), "the bot did not leave");
        }
    }

    // The errors and exceptions logged from now on.
    internal static System.Collections.Generic.List<string> Errors()
    {
        var lines = new System.Collections.Generic.List<string>();
        EngineHost.LogReceived += (text, type) =>
        {
            if (type == LogType.Error || type == LogType.Exception) lock (lines) lines.Add(text);
        };
        return lines;
    }

    static T Menu<T>(Start start) where T : BaseMenuUI
    {
        T menu = null;
        Assert.True(start.RunUntil(() => (menu = ControllerHelper.rootUI.GetUIElementOfType<T>()) != null && menu.GetTweenState() == MenuTweenState.Visible, 3f), typeof(T).Name + " not shown");
        return menu;
    }

    static void Press(Start start, Transform root, string path)
    {
        root.Find(path).GetComponent<Button>().Press();
        start.RunUntil(() => false, 0.1f);
    }

    static InventoryControl Inventory => ControllerHelper.gameplayUI.GetInventoryControl();

    // The bot's picture tapped with the wrench: its action popup.
    static ActionPopupUI WrenchOn(Start start, string botId)
    {
        var belt = Inventory.transform.parent.GetComponentInChildren<BeltControl>().transform;
        belt.GetChild(belt.childCount - 2).Find("Button").GetComponent<Button>().Press();
        Assert.Equal(WorldController.SelectedTool.ToolWrench, Controller.selectedTool);
        var other = NetworkPlayers.GetOtherPlayerGameObject(botId).GetComponent<Player>();
        Vector3 screen = ControllerHelper.mainCamera.WorldToScreenPoint(other.GetPlayerCenterPoint());
        InputHost.Press(0, new Vector2(screen.x, screen.y));
        start.RunUntil(() => false, 0.1f);
        InputHost.Release(0);
        return Menu<ActionPopupUI>(start);
    }

    // The trade slot pressed, then the inventory item (of more than one, the amount slid and
    // accepted), and a moment for the offer to come back from the server.
    static void OfferInTrade(Start start, PlayerData.InventoryKey item, int amount)
    {
        Press(start, Inventory.transform, "TradeOverlay/OwnTradeItems/OverlayBG/slot1/Button");
        bool several = StaticPlayer.playerData.GetCount(item) > 1;
        Inventory.GetTransformWithInventoryKey(item).Find("Button").GetComponent<Button>().Press();
        if (several)
        {
            var slider = Menu<SliderUI>(start).transform;
            slider.Find("SliderItems/Slider").GetComponent<Slider>().value = amount;
            Press(start, slider, "BottomItems/PositiveButton");
        }
        Assert.Equal(item, TradeOverlayUI.myItems[0]);
        Assert.Equal(amount, TradeOverlayUI.myAmounts[0]);
        start.RunUntil(() => false, 0.3f);
    }

    static readonly PlayerData.InventoryKey Soil = new PlayerData.InventoryKey(World.BlockType.SoilBlock, PlayerData.InventoryItemType.Block);
    static readonly PlayerData.InventoryKey Sand = new PlayerData.InventoryKey(World.BlockType.Sand, PlayerData.InventoryItemType.Block);

    [Fact]
    public void TradeWithAnotherPlayerThroughItsActionPopup()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            string me = Host.ReturningPlayerId;
            server.GiveItem(me, (int)World.BlockType.SoilBlock, (int)PlayerData.InventoryItemType.Block, 5);
            string botId = server.AddBot(WorldName, Bot, x + 1, y);
            server.SetBotTradeOffer(Bot, (int)World.BlockType.Sand, (int)PlayerData.InventoryItemType.Block, 3);
            Assert.True(start.RunUntil(InWorld, 20f), "not in the world");
            var errors = Errors();
            Press(start, Inventory.transform, "UIDrawerButtonX");

            // The wrench on the other player: its popup's Trade asks it; it accepts and offers its sand.
            var popup = WrenchOn(start, botId);
            Assert.Equal("Trade", popup.transform.Find("Text3").GetComponent<TextMeshProUGUI>().text);
            Press(start, popup.transform, "Button3");
            Assert.True(start.RunUntil(() => Inventory.IsTradeOverlayOpen() && TradeOverlayUI.otherPlayerItems[0] == Sand, 3f), "no trade started");
            Assert.Equal(3, TradeOverlayUI.otherPlayerAmounts[0]);

            // Two soil blocks into the first slot, then accept: the bot locks too and the deal shows.
            OfferInTrade(start, Soil, 2);
            Press(start, Inventory.transform, "TradeOverlay/AcceptButton");
            var confirmation = Menu<TradeConfirmationUI>(start);
            Press(start, confirmation.transform, "PositiveButton");

            // Done: the items changed hands here and on the server.
            Assert.True(start.RunUntil(() => StaticPlayer.playerData.GetCount(Sand) == 3, 3f), "trade not completed");
            Assert.Equal(3, StaticPlayer.playerData.GetCount(Soil));
            Assert.False(Inventory.IsTradeOverlayOpen());
            Assert.Equal(3, server.GetItemCount(me, (int)World.BlockType.SoilBlock, (int)PlayerData.InventoryItemType.Block));
            Assert.Equal(3, server.GetItemCount(me, (int)World.BlockType.Sand, (int)PlayerData.InventoryItemType.Block));
            Assert.Equal(2, server.GetItemCount("bot-" + Bot, (int)World.BlockType.SoilBlock, (int)PlayerData.InventoryItemType.Block));
            Assert.Equal(0, server.GetItemCount("bot-" + Bot, (int)World.BlockType.Sand, (int)PlayerData.InventoryItemType.Block));
            // The items fly between the two players.
            Assert.True(UnityEngine.Object.FindObjectOfType<TradeVisualization>().gameObject.activeSelf);
            Assert.Empty(errors);
        }
    }

    // The players tab of the player lists (the HUD's button opens them).
    static Transform PlayerList(Start start)
    {
        ControllerHelper.gameplayUI.PlayerListsButtonClicked();
        return Menu<PlayerListsUI>(start).transform.Find("PopupBG/PlayersTab/Viewport/Content");
    }

    // The slot of the player named so in the list.
    static Transform PlayerSlot(Start start, Transform list, string name)
    {
        Transform slot = null;
        Assert.True(start.RunUntil(() => (slot = list.Cast<Transform>().FirstOrDefault(s => s.gameObject.activeSelf
            && s.Find("PlayerNameAndClan").GetComponent<TextMeshProUGUI>().text == name)) != null, 3f), name + " not in the list");
        return slot;
    }

    [Fact]
    public void ThePlayerListShowsTheOtherPlayersCard()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            string botId = server.AddBot(WorldName, Bot);
            Assert.True(start.RunUntil(InWorld, 20f), "not in the world");

            // Both players are listed; the other one's slot opens its actions, the first its card.
            var list = PlayerList(start);
            Assert.NotNull(PlayerSlot(start, list, Host.ReturningPlayerName));
            PlayerSlot(start, list, Bot).GetComponent<Button>().Press();
            var popup = Menu<ActionPopupUI>(start);
            Assert.Equal(new[] { "Player Info", "Add Friend", "Trade", "Mute", "Report" },
                Enumerable.Range(1, 5).Select(i => popup.transform.Find("Text" + i).GetComponent<TextMeshProUGUI>().text));
            Press(start, popup.transform, "Button1");
            var card = Menu<PlayerInfoLiteUI>(start).transform;
            Assert.Equal(Bot, card.Find("HeaderText").GetComponent<TextMeshProUGUI>().text);
            Assert.True(start.RunUntil(() => card.Find("ValueText2").GetComponent<TextMeshProUGUI>().text == "Regular", 3f), "no info from the server");
            Assert.Equal("1", card.Find("ValueText1").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("0 Days", card.Find("ValueText3").GetComponent<TextMeshProUGUI>().text);
            Press(start, card, "CloseButton");
            Assert.True(start.RunUntil(() => card.GetComponent<PlayerInfoLiteUI>().GetTweenState() == MenuTweenState.Hidden, 2f));
        }
    }

    [Fact]
    public void TheWorldOwnerKicksAnotherPlayerFromThePlayerList()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            server.PutLock(WorldName, x + 2, y, (int)World.BlockType.LockWorld, Host.ReturningPlayerId);
            server.AddBot(WorldName, Bot);
            Assert.True(start.RunUntil(InWorld, 20f), "not in the world");

            // The owner's actions for the other player: all eight of them, and the kick works.
            PlayerSlot(start, PlayerList(start), Bot).GetComponent<Button>().Press();
            var popup = Menu<ActionPopupUI>(start);
            Assert.Equal(new[] { "Player Info", "Add Friend", "Trade", "Kick", "Ban", "Summon", "Mute", "Report" },
                Enumerable.Range(1, 8).Select(i => popup.transform.Find("Text" + i).GetComponent<TextMeshProUGUI>().text));
            Press(start, popup.transform, "Button4");
            Assert.True(start.RunUntil(() => server.GetPlayerPlace("bot-" + Bot).world == null, 3f), "not kicked");
        }
    }

    [Fact]
    public void ReportAnotherPlayerFromThePlayerList()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            string botId = server.AddBot(WorldName, Bot);
            Assert.True(start.RunUntil(InWorld, 20f), "not in the world");
            var list = PlayerList(start);
            PlayerSlot(start, list, Bot).GetComponent<Button>().Press();
            Press(start, Menu<ActionPopupUI>(start).transform, "Button5");

            // A reason picked from the list opens the report of that player.
            var reasons = Menu<ReportPopupReasonsUI>(start).transform;
            var spamming = reasons.GetComponentsInChildren<ReportReasonCall>().Single(r => r.reason.text == "Spamming");
            spamming.GetComponentInChildren<Button>().Press();
            var report = Menu<ReportPopupUI>(start).transform;
            Assert.Equal(Bot, report.Find("ReportInnerBG/PlayerBG/PlayerBGInner/ReportedPlayerLabel").GetComponent<Text>().text);

            // It is sent once a message is written, and confirmed.
            var send = report.Find("ReportReportButton").GetComponent<Button>();
            Assert.False(send.enabled);
            report.Find("ReportInnerBG/MessageBG").GetComponent<TMP_InputField>().SimulateTyping("Sells gems for money");
            Assert.True(send.enabled);
            Press(start, report, "ReportReportButton");
            Press(start, Menu<PopupUI>(start).transform, "PositiveButton");

            Assert.True(start.RunUntil(() => server.GetReports().Count == 1, 3f), "no report on the server");
            var sent = server.GetReports()[0];
            Assert.Equal(botId, sent.targetId);
            Assert.Equal(server.GetUserId(Host.ReturningPlayerId), sent.reporterId);
            Assert.Equal("Spamming", sent.reason);
            Assert.Equal(WorldName, sent.place);
            Assert.Equal("Sells gems for money", sent.additionalInfo);
            Assert.Equal(string.Empty, sent.message);
            Assert.False(ChatUI.IsMuted(botId));

            // From the list still open, the reasons again, backed out of with none taken; and again,
            // where one opens a second report.
            Func<Transform> reasonsAgain = () =>
            {
                PlayerSlot(start, list, Bot).GetComponent<Button>().Press();
                Press(start, Menu<ActionPopupUI>(start).transform, "Button5");
                return Menu<ReportPopupReasonsUI>(start).transform;
            };
            Press(start, reasonsAgain(), "BackButton");
            Assert.True(start.RunUntil(() => !reasons.gameObject.activeSelf, 2f), "the reasons stay");
            reasons = reasonsAgain();
            reasons.GetComponentsInChildren<ReportReasonCall>().Single(r => r.reason.text == "Gambling").GetComponentInChildren<Button>().Press();
            report = Menu<ReportPopupUI>(start).transform;
            Assert.Equal(Bot, report.Find("ReportInnerBG/PlayerBG/PlayerBGInner/ReportedPlayerLabel").GetComponent<Text>().text);
        }
    }

    // The info popup's title and text once it shows.
    static string Info(Start start)
    {
        var info = Menu<InfoPopupUI>(start).transform;
        return info.Find("MessageBG/TitleText").GetComponent<TextMeshProUGUI>().text + ": " + info.Find("MessageBG/BodyText").GetComponent<TextMeshProUGUI>().text;
    }

    // The other player's action popup's Trade, until the trade has started.
    static void AskToTrade(Start start, string botId)
    {
        Press(start, WrenchOn(start, botId).transform, "Button3");
        Assert.True(start.RunUntil(() => Inventory.IsTradeOverlayOpen() && Inventory.transform.Find("TradeOverlay/AcceptButton").GetComponent<Button>().enabled, 3f), "no trade started");
    }

    [Fact]
    public void ATradeEndsOnBothSidesWhenEitherCancelsOrTheOtherRefuses()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            string botId = server.AddBot(WorldName, Bot, x + 1, y);
            Assert.True(start.RunUntil(InWorld, 20f), "not in the world");
            Press(start, Inventory.transform, "UIDrawerButtonX");

            // Cancelled here: the overlay closes and the other player is free to trade again.
            AskToTrade(start, botId);
            Press(start, Inventory.transform, "TradeOverlay/CancelButton");
            Assert.False(Inventory.IsTradeOverlayOpen());
            start.RunUntil(() => false, 0.3f);
            AskToTrade(start, botId);

            // Cancelled there: it ends here with a word why.
            server.BotCancelsTrade(Bot);
            Assert.Equal("Trade cancelled: The trade with " + Bot + " was cancelled.", Info(start));
            Assert.False(Inventory.IsTradeOverlayOpen());

            // A player who will not trade: the request ends the same way.
            server.SetBotRefusesTrades(Bot, true);
            start.RunUntil(() => false, 0.5f);
            Press(start, WrenchOn(start, botId).transform, "Button3");
            Assert.True(start.RunUntil(() => !Inventory.IsTradeOverlayOpen(), 3f), "the refused request is still open");
        }
    }

    [Fact]
    public void ATradeThatWouldOverfillAStackIsRefusedAndUnlocked()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            string me = Host.ReturningPlayerId;
            server.GiveItem(me, (int)World.BlockType.SoilBlock, (int)PlayerData.InventoryItemType.Block, 5);
            server.GiveItem(me, (int)World.BlockType.Sand, (int)PlayerData.InventoryItemType.Block, 998);
            string botId = server.AddBot(WorldName, Bot, x + 1, y);
            server.SetBotTradeOffer(Bot, (int)World.BlockType.Sand, (int)PlayerData.InventoryItemType.Block, 3);
            Assert.True(start.RunUntil(InWorld, 20f), "not in the world");
            Press(start, Inventory.transform, "UIDrawerButtonX");
            AskToTrade(start, botId);
            Assert.True(start.RunUntil(() => TradeOverlayUI.otherPlayerItems[0] == Sand, 3f), "no offer");
            OfferInTrade(start, Soil, 2);
            Press(start, Inventory.transform, "TradeOverlay/AcceptButton");
            Press(start, Menu<TradeConfirmationUI>(start).transform, "PositiveButton");

            // 998 + 3 sand is more than a stack: nothing moves, the deal is open again.
            Assert.Equal("Trade failed: your item stack is full", Info(start));
            Assert.True(Inventory.IsTradeOverlayOpen());
            Assert.False(TradeOverlayUI.myTradeIsReady);
            Assert.True(Inventory.transform.Find("TradeOverlay/AcceptButton").GetComponent<Button>().enabled);
            Assert.Equal(998, StaticPlayer.playerData.GetCount(Sand));
            Assert.Equal(998, server.GetItemCount(me, (int)World.BlockType.Sand, (int)PlayerData.InventoryItemType.Block));
            Assert.Equal(5, server.GetItemCount(me, (int)World.BlockType.SoilBlock, (int)PlayerData.InventoryItemType.Block));
        }
    }

    [Fact]
    public void AnotherPlayerAsksToTradeAndItsBubbleAcceptsIt()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            string me = Host.ReturningPlayerId;
            server.GiveItem(me, (int)World.BlockType.SoilBlock, (int)PlayerData.InventoryItemType.Block, 1);
            string botId = server.AddBot(WorldName, Bot, x + 1, y);
            server.SetBotTradeOffer(Bot, (int)World.BlockType.Sand, (int)PlayerData.InventoryItemType.Block, 4);
            Assert.True(start.RunUntil(InWorld, 20f), "not in the world");
            Press(start, Inventory.transform, "UIDrawerButtonX");

            // The request shows as a bubble over the other player; its button accepts it.
            server.BotAsksToTrade(Bot, me);
            TradeBubble bubble = null;
            Assert.True(start.RunUntil(() => (bubble = UnityEngine.Object.FindObjectOfType<TradeBubble>()) != null && !bubble.IsHidden(), 3f), "no trade bubble");
            bubble.transform.Find("Bubble/Button").GetComponent<Button>().Press();
            Assert.True(start.RunUntil(() => TradeOverlayUI.otherPlayerItems[0] == Sand, 3f), "no trade started");

            // The only soil block goes in without asking how many; the trade is done from this side too.
            OfferInTrade(start, Soil, 1);
            Press(start, Inventory.transform, "TradeOverlay/AcceptButton");
            Press(start, Menu<TradeConfirmationUI>(start).transform, "PositiveButton");
            Assert.True(start.RunUntil(() => StaticPlayer.playerData.GetCount(Sand) == 4, 3f), "trade not completed");
            Assert.Equal(0, StaticPlayer.playerData.GetCount(Soil));
            Assert.Equal(1, server.GetItemCount("bot-" + Bot, (int)World.BlockType.SoilBlock, (int)PlayerData.InventoryItemType.Block));
            Assert.Equal(4, server.GetItemCount(me, (int)World.BlockType.Sand, (int)PlayerData.InventoryItemType.Block));
        }
    }

    [Fact]
    public void TheOwnPlayerInfoFromTheOptionsChangesGenderSkinAndCountryOnTheServer()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            Assert.True(start.RunUntil(InWorld, 20f), "not in the world");
            Press(start, ControllerHelper.gameplayUI.transform, "-- Left Buttons --/SettingsButtonContainer/SettingsButtonX");
            Press(start, Menu<OptionsMenuUI>(start).transform, "MidGroup/PlayerInfoButton");
            var info = Menu<PlayerInfoUI>(start);
            Assert.Equal("Male", info.genderText.text);
            Assert.Equal("0 Days", info.accountAgeText.text);

            // The gender button switches it here; closing the info tells the server.
            info.genderButtonTargetImage.GetComponent<Button>().Press();
            Assert.Equal("Female", info.genderText.text);
            Assert.Equal(PlayerData.Gender.Female, StaticPlayer.playerData.gender);

            // The skin colour and the flag open their pickers; what is picked there shows here.
            info.skinColorImage.GetComponent<Button>().Press();
            var colors = Menu<CharacterColorSelectionUI>(start);
            var skin = ConfigData.skinHueSatBrightValues[2];
            Press(start, colors.grid.transform, "skincolor" + skin.hue);
            Press(start, colors.transform, "BackButton");
            Assert.Equal(ConfigData.GetSkinColorIndex(skin), StaticPlayer.playerData.skinColorIndex);
            Assert.Equal(Functions.HSLToColor(skin.hue, skin.saturation, skin.brightness), info.skinColorImage.color);
            Menu<PlayerInfoUI>(start);
            info.flagImage.GetComponent<Button>().Press();
            Press(start, Menu<CountrySelectionUI>(start).transform, "Flags/Grid/Flag_246");
            Press(start, Menu<CountrySelectionUI>(start).transform, "BackButton");
            Assert.Equal(ControllerHelper.uiSpriteStorage.GetCountryName(246).ToUpperInvariant(), info.countryNameText.text);
            Menu<PlayerInfoUI>(start);

            Press(start, info.transform, "CloseButton");
            Menu<OptionsMenuUI>(start);
            Assert.True(start.RunUntil(() => server.GetPlayer(Host.ReturningPlayerId).gender == (int)PlayerData.Gender.Female, 3f), "not on the server");
            Assert.Equal(246, server.GetPlayer(Host.ReturningPlayerId).countryCode);
            Assert.Equal(ConfigData.GetSkinColorIndex(skin), server.GetPlayer(Host.ReturningPlayerId).skinColorIndex);
        }
    }

    // As the world lock's menu opens it: the players of the world to offer the key to, the bot
    // in its one row.
    static (SelectPlayerFromWorldUI menu, Transform element) OpenWorldKeyPicker(Start start, Action<string> pick)
    {
        SelectPlayerFromWorldUI.SetSelectPlayerFromWorldForLockTradeUIValues(pick, Controller.player.GetPlayerMapPoint());
        ControllerHelper.rootUI.OnOrOffMenu(typeof(SelectPlayerFromWorldUI));
        var menu = Menu<SelectPlayerFromWorldUI>(start);
        return (menu, menu.transform.Find("BodyBG/Viewport/Content").Cast<Transform>().Single(e => e.gameObject.activeSelf));
    }

    [Fact]
    public void APlayerOfTheWorldIsPickedForTheWorldKeyOnlyWithEnoughExperience()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            string botId = server.AddBot(WorldName, Bot);
            Assert.True(start.RunUntil(InWorld, 20f), "not in the world");

            string picked = null;
            var (menu, element) = OpenWorldKeyPicker(start, id => picked = id);
            Assert.Equal(Bot, element.Find("Name").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("in this world", element.Find("Location").GetComponent<TextMeshProUGUI>().text);

            // Below the experience level a world key needs, the player is not taken.
            Press(start, element, "Button");
            Assert.Null(picked);
            Assert.Equal(MenuTweenState.Visible, menu.GetTweenState());

            server.SetBotExperienceLevel(Bot, ConfigData.worldLockTradeExperienceLevelLimit);
            Assert.True(start.RunUntil(() => NetworkPlayers.GetNetworkPlayerData(botId).experienceLevel == ConfigData.worldLockTradeExperienceLevelLimit, 3f));
            Press(start, element, "Button");
            Assert.Equal(botId, picked);
            Assert.True(start.RunUntil(() => menu.GetTweenState() == MenuTweenState.Hidden, 2f));
        }
    }

    [Fact]
    public void APlayerWhoLeftBeforeTheListRefreshesIsNotPickedForTheWorldKey()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            string botId = server.AddBot(WorldName, Bot);
            Assert.True(start.RunUntil(InWorld, 20f), "not in the world");
            string picked = null;
            var (menu, element) = OpenWorldKeyPicker(start, id => picked = id);

            // The row still lists the bot, which has left: a tap on it takes no one.
            server.RemoveBot(Bot);
            Assert.True(start.RunUntil(() => NetworkPlayers.GetNetworkPlayerData(botId) == null, 2f), "the bot did not leave");
            element.Find("Button").GetComponent<Button>().Press();
            Assert.Null(picked);
            Assert.Equal(MenuTweenState.Visible, menu.GetTweenState());
        }
    }

    [Fact]
    public void TheReportTimeSliderSetsHowFarBackTheReportsAnAdminListsGo()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            string me = Host.ReturningPlayerId;
            server.SetAdminStatus(me, LocalGameServer.GameServer.AdminStatusAdmin);
            server.AddBot(WorldName, Bot);
            server.AddReport(me, "bot-" + Bot, WorldName, "Spamming", "just now");
            server.AddReport(me, "bot-" + Bot, WorldName, "Spamming", "hours ago");
            server.GetReports()[1].time = DateTime.UtcNow.AddHours(-3);
            Assert.True(start.RunUntil(InWorld, 20f), "not in the world");

            // Nothing in the game opens the reports: opened as RootUI would; its time button opens the slider.
            ControllerHelper.rootUI.OnOrOffMenu(typeof(AdminToolsReportsDisplaySystemUI));
            var reports = Menu<AdminToolsReportsDisplaySystemUI>(start).transform;
            Func<int> listed = () => reports.GetComponentsInChildren<Transform>().Count(t => t.name.StartsWith("Element~"));

            // Five minutes at first: the recent report only.
            Press(start, reports, "SetTimeButton");
            var slider = Menu<SliderUIForReportTime>(start).transform;
            Assert.Equal("5", slider.Find("SliderItems/Slider/Handle Slide Area/Handle/FloatingAmountText").GetComponent<TextMeshProUGUI>().text);
            Press(start, slider, "BottomItems/PositiveButton");
            Assert.True(start.RunUntil(() => listed() == 1, 3f), "no reports listed");
            Assert.Equal("Time:\n5 mins", reports.Find("TimeHeaderText").GetComponent<TextMeshProUGUI>().text);

            // In hours (up to 24), one more than the five: the older report too.
            start.RunUntil(() => false, 0.3f);
            Press(start, reports, "SetTimeButton");
            slider = Menu<SliderUIForReportTime>(start).transform;
            Press(start, slider, "SliderItems/HoursButton");
            Assert.Equal("24", slider.Find("SliderItems/MaxAmountText").GetComponent<TextMeshProUGUI>().text);
            Press(start, slider, "SliderItems/NextButton");
            Press(start, slider, "BottomItems/PositiveButton");
            Assert.True(start.RunUntil(() => listed() == 2, 3f), "the older report not listed");
            Assert.Equal("Time:\n6 hours", reports.Find("TimeHeaderText").GetComponent<TextMeshProUGUI>().text);
        }
    }
}
