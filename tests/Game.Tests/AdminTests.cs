// The admin and moderator tools from the start: an admin (the server's player data says so) opens
// the tools from the options menu and kicks, warns, bans, kills and summons another player of the
// world (a bot the server stand-in plays), each run through the game's own classes as the program
// joins them, and the server stand-in's view of what the tools did.
using System.Linq;
using LocalGameServer;
using Prime31;
using TMPro;
using UnityEngine;
using Xunit;

public class AdminTests
{
    const string WorldName = "ADMINWORLD";
    const string BotName = "TROLL";
    const string BotId = "bot-" + BotName;

    static WorldController Controller => ControllerHelper.worldController;

    static bool InWorld()
    {
        return ControllerHelper.networkClient != null && ControllerHelper.networkClient.playerConnectionStatus == PlayerConnectionStatus.InRoom
            && Controller != null && Controller.player != null && Controller.player.gameObject.activeInHierarchy
            && Controller.player.GetComponent<CharacterController2D>().isGrounded;
    }

    // The local player as an admin or moderator, a bot beside them in the world.
    static string Enter(Start start, int adminStatus)
    {
        var server = start.Host.GameServer;
        server.SetAdminStatus(Host.ReturningPlayerId, adminStatus);
        var (x, y) = server.GetSpawnPoint(WorldName);
        string botId = server.AddBot(WorldName, BotName, x + 4, y);
        Assert.True(start.RunUntil(InWorld, 20f), "player not in the world");
        Assert.True(start.RunUntil(() => NetworkPlayers.IsPlayerInWorld(botId), 2f), "no bot");
        return botId;
    }

    static BaseMenuUI Menu<T>() where T : BaseMenuUI => ControllerHelper.rootUI.GetMenufromCache(typeof(T));

    // The menu is on top and done showing.
    static void WaitFor<T>(Start start) where T : BaseMenuUI
    {
        Assert.True(start.RunUntil(() => ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(T) && Menu<T>().GetTweenState() == MenuTweenState.Visible, 3f), typeof(T).Name + " not shown");
    }

    // A finger on a UI object (a button), lifted a moment later.
    static void Press(Start start, GameObject target)
    {
        InputHost.Press(0, new Vector2(640f, 360f), target);
        start.RunUntil(() => false, 0.1f);
        InputHost.Release(0);
        start.RunUntil(() => false, 0.2f);
    }

    static void Press<T>(Start start, string path) where T : BaseMenuUI => Press(start, Menu<T>().transform.Find(path).gameObject);

    // The HUD's settings button, then the options menu's admin tools button.
    static void OpenTools<T>(Start start) where T : BaseMenuUI
    {
        Press(start, ControllerHelper.gameplayUI.transform.Find("-- Left Buttons --/SettingsButtonContainer/SettingsButtonX").gameObject);
        WaitFor<OptionsMenuUI>(start);
        Assert.True(Menu<OptionsMenuUI>().transform.Find("MidGroup/AdminToolsButton").gameObject.activeSelf, "no admin tools button");
        Press<OptionsMenuUI>(start, "MidGroup/AdminToolsButton");
        WaitFor<T>(start);
    }

    // From the tools, a tool's player list, with the bot's row ticked (its record shown beside).
    static void PickBot<TTools, TList>(Start start, string tool, string verb, string botId) where TTools : BaseMenuUI where TList : BaseMenuUI
    {
        Press<TTools>(start, "ToolButtons/" + tool + "Button");
        WaitFor<TList>(start);
        var row = Menu<TList>().GetComponentsInChildren<Transform>(true).First(t => t.name == "Element;" + botId + ";" + BotName);
        Press(start, row.Find("Button" + verb + " " + botId + ";" + BotName).gameObject);
    }

    static string Text<T>(string path) where T : BaseMenuUI => Menu<T>().transform.Find(path).GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void AnAdminKicksAnotherPlayerFromTheWorld()
    {
        using (var start = new Start(WorldName))
        {
            string botId = Enter(start, GameServer.AdminStatusAdmin);
            OpenTools<AdminToolsUI>(start);
            Assert.Equal(Host.ReturningPlayerName, Text<AdminToolsUI>("MoreTab/AdminNameText"));

            // The kick list shows the bot; ticking it shows its record from the server.
            PickBot<AdminToolsUI, AdminToolsKickPlayerUI>(start, "KickPlayer", "Kick", botId);
            Assert.Equal(BotName, Text<AdminToolsKickPlayerUI>("MoreTab/PlayerNameText"));
            Assert.True(start.RunUntil(() => Text<AdminToolsKickPlayerUI>("MoreTab/Viewport/Content/AccountAgeText").EndsWith("Days"), 2f), "no record");

            // Accepting kicks the bot out: the server takes it from the world, and it goes here too.
            Press<AdminToolsKickPlayerUI>(start, "AcceptKickButton");
            Assert.True(start.RunUntil(() => !NetworkPlayers.IsPlayerInWorld(botId), 2f), "bot still here");
            Assert.Null(start.Host.GameServer.GetPlayerPlace(BotId).world);
        }
    }

    [Fact]
    public void AWarningAndABanFromTheGameCarryTheirReasonAndDuration()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            string botId = Enter(start, GameServer.AdminStatusAdmin);
            OpenTools<AdminToolsUI>(start);

            // A warning: the bot ticked, then a reason picked from the list.
            PickBot<AdminToolsUI, AdminToolsWarnPlayerUI>(start, "WarnPlayer", "Warn", botId);
            Press<AdminToolsWarnPlayerUI>(start, "GiveWarningButton");
            WaitFor<AdminToolsReasonForWarningsAndBansUI>(start);
            Assert.Equal("Reason for the Warning", Text<AdminToolsReasonForWarningsAndBansUI>("HeaderText"));
            PickReason(start, "Spamming");
            Assert.True(start.RunUntil(() => server.GetWarnings(BotId).Count == 1, 2f), "no warning");
            Assert.Equal("Spamming", server.GetWarnings(BotId)[0].reason);
            Assert.Equal(Host.ReturningPlayerName, server.GetWarnings(BotId)[0].byName);

            // The bot's record now lists the warning: by whom and why.
            PickBot<AdminToolsUI, AdminToolsWarnPlayerUI>(start, "WarnPlayer", "Warn", botId);
            Assert.True(start.RunUntil(() => Text<AdminToolsWarnPlayerUI>("MoreTab/Viewport/Content/WarningsText") == "1", 2f), "warning not in the record");
            Press<AdminToolsWarnPlayerUI>(start, "MoreTab/Viewport/Content/WarningsInfoButton");
            WaitFor<AdminToolsBanAndWarningInfoUI>(start);
            var row = Menu<AdminToolsBanAndWarningInfoUI>().GetComponentsInChildren<Transform>().First(t => t.name.StartsWith("Element;"));
            Assert.Equal("Spamming", row.Find("ReasonText").GetComponent<TextMeshProUGUI>().text);
            Assert.EndsWith("By: </color>" + Host.ReturningPlayerName, row.Find("ByWhoNameText").GetComponent<TextMeshProUGUI>().text);
            Press<AdminToolsBanAndWarningInfoUI>(start, "BackButton");
            Press<AdminToolsWarnPlayerUI>(start, "BackButton");

            // A ban from the game: a reason, then its duration on the slider (the reason's
            // recommended hours to start with).
            PickBot<AdminToolsUI, AdminToolsBanPlayerFromGameUI>(start, "BanPlayerFromGame", "Ban", botId);
            Press<AdminToolsBanPlayerFromGameUI>(start, "AcceptBanButton");
            WaitFor<AdminToolsReasonForWarningsAndBansUI>(start);
            PickReason(start, "Hacking");
            WaitFor<SliderUIForBanDuration>(start);
            Assert.Equal("1", Text<SliderUIForBanDuration>("SliderItems/Slider/Handle Slide Area/Handle/FloatingAmountText"));
            Menu<SliderUIForBanDuration>().transform.Find("SliderItems/Slider").GetComponent<UnityEngine.UI.Slider>().value = 5;
            Press<SliderUIForBanDuration>(start, "BottomItems/PositiveButton");
            Assert.True(start.RunUntil(() => server.GetBans(BotId).Count == 1, 2f), "no ban");
            Assert.Equal("Hacking", server.GetBans(BotId)[0].reason);
            Assert.Equal(5 * 3600, server.GetBans(BotId)[0].durationSeconds);
            Assert.True(start.RunUntil(() => !NetworkPlayers.IsPlayerInWorld(botId), 2f), "banned bot still here");
        }
    }

    static void PickReason(Start start, string reason)
    {
        var row = Menu<AdminToolsReasonForWarningsAndBansUI>().GetComponentsInChildren<Transform>().First(t => t.name == "Element;" + reason);
        Press(start, row.gameObject);
        Press<AdminToolsReasonForWarningsAndBansUI>(start, "ConfirmButton");
    }

    [Fact]
    public void AnAdminKillsAndSummonsAnotherPlayerAndBansThemFromTheWorld()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            string botId = Enter(start, GameServer.AdminStatusAdmin);
            var bot = NetworkPlayers.GetOtherPlayerGameObject(botId).GetComponent<Player>();
            OpenTools<AdminToolsUI>(start);

            // Killed: the bot dies here.
            PickBot<AdminToolsUI, AdminToolsKillPlayerUI>(start, "KillPlayer", "Kill", botId);
            Press<AdminToolsKillPlayerUI>(start, "AcceptKillButton");
            Assert.True(start.RunUntil(() => bot.GetCurrentAnimation() == AnimationNames.Dying, 2f), "bot not dying");
            Assert.Equal(AnimationNames.FaceDying, bot.GetHeadAnimation());

            // Summoned: the bot comes to where the admin stands.
            PickBot<AdminToolsUI, AdminToolsSummonPlayerUI>(start, "SummonPlayer", "Summon", botId);
            Press<AdminToolsSummonPlayerUI>(start, "AcceptSummonButton");
            Vector3 here = Controller.player.transform.position;
            Assert.True(start.RunUntil(() => Vector2.Distance(bot.transform.position, here) < 0.05f, 3f), "bot not summoned");
            var place = server.GetPlayerPlace(BotId);
            Assert.Equal(here.x, (float)place.x, 3);

            // Banned from the world: out of it, and kept out.
            PickBot<AdminToolsUI, AdminToolsBanPlayerFromWorldUI>(start, "BanPlayerFromWorld", "Ban", botId);
            Press<AdminToolsBanPlayerFromWorldUI>(start, "AcceptBanButton");
            Assert.True(start.RunUntil(() => !NetworkPlayers.IsPlayerInWorld(botId), 2f), "bot still here");
            Assert.True(server.IsBannedFromWorld(BotId, WorldName));
        }
    }

    [Fact]
    public void AModeratorLocksTheWorldAndSeesNoAdminInTheToolsLists()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            server.SetAdminStatus(BotId, GameServer.AdminStatusAdmin);
            string botId = Enter(start, GameServer.AdminStatusModerator);
            Press(start, ControllerHelper.gameplayUI.transform.Find("-- Left Buttons --/SettingsButtonContainer/SettingsButtonX").gameObject);
            WaitFor<OptionsMenuUI>(start);
            Assert.Equal("Mod Tools", Menu<OptionsMenuUI>().transform.Find("MidGroup/AdminToolsButton/TextAdminTools").GetComponent<TextMeshProUGUI>().text);
            Press<OptionsMenuUI>(start, "MidGroup/AdminToolsButton");
            WaitFor<ModToolsUI>(start);

            // The world lock: on, then off again.
            Press<ModToolsUI>(start, "MoreTab/ButtonLockWorld");
            Assert.True(start.RunUntil(() => server.IsAdminLocked(WorldName), 2f), "world not locked");
            Assert.Equal("enabled", Text<ModToolsUI>("MoreTab/TextLockWorld"));
            Press<ModToolsUI>(start, "MoreTab/ButtonLockWorld");
            Assert.True(start.RunUntil(() => !server.IsAdminLocked(WorldName), 2f), "world still locked");

            // An admin's row has no check box to tick.
            Press<ModToolsUI>(start, "ToolButtons/KickPlayerButton");
            WaitFor<AdminToolsKickPlayerUI>(start);
            var row = Menu<AdminToolsKickPlayerUI>().GetComponentsInChildren<Transform>(true).First(t => t.name == "Element;" + botId + ";" + BotName);
            Assert.False(row.GetChild(0).gameObject.activeSelf);
        }
    }

    [Fact]
    public void AnAdminListsReportsResolvesOneAndGoesWhereItWasSentFrom()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            server.AddReport(Host.ReturningPlayerId, BotId, "ELSEWHERE", "Spamming", "cheap gems here");
            server.AddReport(Host.ReturningPlayerId, BotId, "ELSEWHERE", "Gambling", "bet with me");
            Enter(start, GameServer.AdminStatusAdmin);

            // Nothing in the game opens the reports: opened as RootUI would. The reasons ticked
            // pick the reports listed.
            ControllerHelper.rootUI.OnOrOffMenu(typeof(AdminToolsReportsDisplaySystemUI));
            WaitFor<AdminToolsReportsDisplaySystemUI>(start);
            Press<AdminToolsReportsDisplaySystemUI>(start, "MoreTab/Viewport/Content/ButtonSpamming");
            Press<AdminToolsReportsDisplaySystemUI>(start, "GetReportsButton");
            Transform[] rows = null;
            Assert.True(start.RunUntil(() => (rows = Menu<AdminToolsReportsDisplaySystemUI>().GetComponentsInChildren<Transform>().Where(t => t.name.StartsWith("Element~")).ToArray()).Length > 0, 3f), "no reports");
            Assert.Single(rows);
            Assert.Equal("Spamming", rows[0].Find("AdditionalInfoReason").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal(BotName, rows[0].Find("AdditionalInfoReportedName").GetComponent<TextMeshProUGUI>().text);

            // Its details; marked resolved by this admin.
            Press(start, rows[0].gameObject);
            WaitFor<AdminToolsReportExtraInfoUI>(start);
            var details = Menu<AdminToolsReportExtraInfoUI>().GetComponentsInChildren<Transform>().Where(t => t.name.StartsWith("Element;")).Select(t => t.name).ToList();
            Assert.Contains("Element;Open", details);
            Assert.Contains("Element;ELSEWHERE", details);
            Assert.Contains("Element;cheap gems here", details);
            Press<AdminToolsReportExtraInfoUI>(start, "MarkResolvedButton");
            Assert.True(start.RunUntil(() => server.GetReports()[0].resolvedBy.StartsWith(Host.ReturningPlayerName + "*"), 2f), "not resolved");
            Assert.Equal(string.Empty, server.GetReports()[1].resolvedBy);

            // To the world the report came from.
            Press<AdminToolsReportsDisplaySystemUI>(start, "GetReportsButton");
            Assert.True(start.RunUntil(() => (rows = Menu<AdminToolsReportsDisplaySystemUI>().GetComponentsInChildren<Transform>().Where(t => t.name.StartsWith("Element~")).ToArray()).Length > 0, 3f), "no reports");
            Press(start, rows[0].gameObject);
            WaitFor<AdminToolsReportExtraInfoUI>(start);
            Assert.Contains("Element;Resolved: " + Host.ReturningPlayerName + "\n" + server.GetReports()[0].resolvedBy.Split('*')[1],
                Menu<AdminToolsReportExtraInfoUI>().GetComponentsInChildren<Transform>().Select(t => t.name));
            Press<AdminToolsReportExtraInfoUI>(start, "WarpToReportLocationButton");
            Assert.True(start.RunUntil(() => Controller.world != null && Controller.world.worldName == "ELSEWHERE" && InWorld(), 20f), "not in the report's world");
        }
    }
}
