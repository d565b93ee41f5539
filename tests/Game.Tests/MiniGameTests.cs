// Mini-games and score boards from the start. Nothing in this version of the game opens these
// screens (no item or world button leads to them), so each is opened as RootUI opens a menu, with
// the values its opener would set; from there the screen's own buttons and the server's answers
// run it: the fossil puzzle played to its prize, given up or out of time; the race and battle
// results of the world; the battle notifications on the HUD.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MiniGameTests
{
    const string WorldName = "GAMEWORLD";

    static WorldController Controller => ControllerHelper.worldController;

    static bool InWorld()
    {
        return ControllerHelper.networkClient != null && ControllerHelper.networkClient.playerConnectionStatus == PlayerConnectionStatus.InRoom
            && Controller != null && Controller.player != null && Controller.player.gameObject.activeInHierarchy;
    }

    static Type TopMenu => ControllerHelper.rootUI.GetTopMostMenuItem();

    static Transform Menu<T>() => ControllerHelper.rootUI.GetMenufromCache(typeof(T)).transform;

    static void Press(Start start, Transform menu, string path)
    {
        menu.Find(path).GetComponent<Button>().Press();
        start.RunUntil(() => false, 0.2f);
    }

    static readonly PlayerData.InventoryKey Fossil = new PlayerData.InventoryKey(World.BlockType.FossilTRexPart1, PlayerData.InventoryItemType.Block);
    static readonly PlayerData.InventoryKey BoneDust = new PlayerData.InventoryKey(World.BlockType.BoneDust, PlayerData.InventoryItemType.Currency);

    // The puzzle screen opened for the fossil, started with its start button and the popup's yes.
    // (The player has had the tip about the first item picked up, which would come over the game.)
    static void StartPuzzle(Start start)
    {
        StaticPlayer.playerData.instructionState.CompleteEvent(PlayerData.InstructionEventsCompleted.GotFirstInventoryItem);
        ArchaeologyGameUI.SetArchaeologyGameUIValues(Fossil);
        ControllerHelper.rootUI.OnOrOffMenu(typeof(ArchaeologyGameUI));
        start.RunUntil(() => false, 0.4f);
        Press(start, Menu<ArchaeologyGameUI>(), "BottomItems/StartButton");
        Assert.Equal(typeof(PopupUI), TopMenu);
        start.RunUntil(() => false, 0.3f);
        Press(start, Menu<PopupUI>(), "PositiveButton");
        Assert.True(start.RunUntil(() => start.Host.GameServer.GetMiniGamePuzzle(Host.ReturningPlayerId) != null, 3f), "puzzle not started");
        start.RunUntil(() => false, 0.3f);
    }

    // The grid indices to slide into the empty place, shortest first, to put the slots 1..8 in order.
    static List<int> Solve(int[] puzzle)
    {
        string goal = "123456780";
        var from = new Dictionary<string, (string previous, int move)> { [string.Concat(puzzle)] = (null, -1) };
        var queue = new Queue<string>();
        queue.Enqueue(string.Concat(puzzle));
        while (!from.ContainsKey(goal))
        {
            string state = queue.Dequeue();
            int empty = state.IndexOf('0');
            foreach (int next in new[] { empty - 3, empty + 3, empty % 3 > 0 ? empty - 1 : -1, empty % 3 < 2 ? empty + 1 : -1 })
            {
                if (next < 0 || next > 8) continue;
                char[] moved = state.ToCharArray();
                moved[empty] = moved[next];
                moved[next] = '0';
                string key = new string(moved);
                if (from.ContainsKey(key)) continue;
                from[key] = (state, next);
                queue.Enqueue(key);
            }
        }
        var moves = new List<int>();
        for (string at = goal; from[at].previous != null; at = from[at].previous) moves.Insert(0, from[at].move);
        return moves;
    }

    [Fact]
    public void SolveTheFossilPuzzleForAFossilPiece()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            string me = Host.ReturningPlayerId;
            server.GiveItem(me, (int)Fossil.blockType, (int)Fossil.itemType, 1);
            server.miniGameShuffleMoves = 8;
            Assert.True(start.RunUntil(InWorld, 20f));

            // The fossil goes into the game, which runs on the clock.
            StartPuzzle(start);
            Assert.Equal(typeof(ArchaeologyGameUI), TopMenu);
            Assert.Equal(0, StaticPlayer.playerData.GetCount(Fossil));
            Assert.Equal(0, server.GetItemCount(me, (int)Fossil.blockType, (int)Fossil.itemType));
            Assert.StartsWith("Time:", Menu<ArchaeologyGameUI>().Find("TopItems/TimeBG/TimerLabel").GetComponent<TMPro.TextMeshProUGUI>().text);

            // Each tap slides a slot next to the empty place into it; in order, the puzzle gives a fossil piece.
            int[] puzzle = server.GetMiniGamePuzzle(me);
            foreach (int move in Solve(puzzle))
            {
                int slot = puzzle[move];
                Press(start, Menu<ArchaeologyGameUI>(), "MiddleItems/GameArea/Slot" + slot);
                puzzle[Array.IndexOf(puzzle, 0)] = slot;
                puzzle[move] = 0;
                Assert.True(start.RunUntil(() => server.GetMiniGamePuzzle(me) == null || server.GetMiniGamePuzzle(me).SequenceEqual(puzzle), 2f), "move not made");
            }
            Assert.True(start.RunUntil(() => TopMenu == typeof(GenericClaimPopupUI), 3f), "no prize");
            Assert.Null(server.GetMiniGamePuzzle(me));
            var prize = StaticPlayer.playerData.GetInventoryAsOrderedByInventoryItemType().Single(key => key.blockType.ToString().StartsWith("Fossil"));
            Assert.Equal(1, server.GetItemCount(me, (int)prize.blockType, (int)prize.itemType));
        }
    }

    [Fact]
    public void AWrongMoveIsRefusedAndALostPuzzleGivesBoneDust()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            string me = Host.ReturningPlayerId;
            server.GiveItem(me, (int)Fossil.blockType, (int)Fossil.itemType, 2);
            Assert.True(start.RunUntil(InWorld, 20f));

            // A slot far from the empty place does not move; the server says so.
            StartPuzzle(start);
            int[] puzzle = server.GetMiniGamePuzzle(me);
            int empty = Array.IndexOf(puzzle, 0);
            int far = Enumerable.Range(0, 9).First(i => Math.Abs(i % 3 - empty % 3) + Math.Abs(i / 3 - empty / 3) > 1);
            bool refused = false;
            Action<string, LogType> record = (text, type) => refused |= text == "ArchaeologyGame error: InvalidAction";
            EngineHost.LogReceived += record;
            OutgoingMessages.SendArchaeologyGameActionMessage(far);
            Assert.True(start.RunUntil(() => refused, 2f), "wrong move not refused");
            EngineHost.LogReceived -= record;
            Assert.Equal(puzzle, server.GetMiniGamePuzzle(me));

            // Giving up ruins the fossil: bone dust instead.
            Press(start, Menu<ArchaeologyGameUI>(), "CloseButton");
            start.RunUntil(() => false, 0.3f);
            Press(start, Menu<PopupUI>(), "PositiveButton");
            Assert.True(start.RunUntil(() => StaticPlayer.playerData.GetCount(BoneDust) == 10, 3f), "no bone dust");
            Assert.Null(server.GetMiniGamePuzzle(me));
            Assert.Equal(typeof(GenericClaimPopupUI), TopMenu);
            ControllerHelper.rootUI.OnOrOffMenu(typeof(GenericClaimPopupUI));
            start.RunUntil(() => false, 0.5f);

            // So does running out of time.
            server.miniGameSeconds = 1;
            StartPuzzle(start);
            Assert.True(start.RunUntil(() => StaticPlayer.playerData.GetCount(BoneDust) == 20, 3f), "no bone dust");
            Assert.Equal(20, server.GetItemCount(me, (int)BoneDust.blockType, (int)BoneDust.itemType));
            Assert.Equal(0, StaticPlayer.playerData.GetCount(Fossil));
        }
    }

    [Fact]
    public void TheScoreBoardsShowTheWorldsRaceAndBattleResults()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            server.AddReturningPlayer("racer", "RACER");
            string racer = server.GetUserId("racer"), me = server.GetUserId(Host.ReturningPlayerId);
            server.AddRaceScore(WorldName, racer, 61500, 2);
            server.AddRaceScore(WorldName, me, 75000, 0);
            server.SetBattleScore(WorldName, me, 3, 2);
            Assert.True(start.RunUntil(InWorld, 20f));

            // The race: the racers' names with their times and deaths, in the board's order.
            ScoreBoardResultsUI.SetScoreBoardResultsUIValues(new BasicTypes.Vector2i(1, 1));
            ControllerHelper.rootUI.OnOrOffMenu(typeof(ScoreBoardResultsUI));
            var content = Menu<ScoreBoardResultsUI>().Find("PopupBG/BodyBG/ScoresGroup/Viewport/Content");
            Assert.True(start.RunUntil(() => content.childCount == 2, 3f), "no race results");
            string Text(Transform slot, string label) => slot.Find(label).GetComponent<TMPro.TextMeshProUGUI>().text;
            Assert.Equal("RACER", Text(content.GetChild(0), "PlayerNameAndClan"));
            Assert.Equal(TextManager.GetTimerStringFromMilliseconds(61500), Text(content.GetChild(0), "TimeLabel"));
            Assert.Equal("2", Text(content.GetChild(0), "DeathsLabel"));
            Assert.Equal("EXAMPLE", Text(content.GetChild(1), "PlayerNameAndClan"));
            Assert.False(Menu<ScoreBoardResultsUI>().Find("PopupBG/BodyBG/ScoresGroup/NoScoresLabel").gameObject.activeSelf);
            start.RunUntil(() => false, 0.3f);
            Press(start, Menu<ScoreBoardResultsUI>(), "PositiveButton");
            start.RunUntil(() => false, 0.3f);

            // The battle: kills, deaths and their ratio.
            ControllerHelper.rootUI.OnOrOffMenu(typeof(BattleScoreBoardResultsUI));
            content = Menu<BattleScoreBoardResultsUI>().Find("PopupBG/BodyBG/ScoresGroup/Viewport/Content");
            Assert.True(start.RunUntil(() => content.childCount == 1, 3f), "no battle results");
            Assert.Equal("kills\n<size=40>3", Text(content.GetChild(0), "PvpKillsLabel"));
            Assert.Equal("K/D\n<size=40>1.5", Text(content.GetChild(0), "PvpKDLabel"));
        }
    }

    [Fact]
    public void TheHudShowsBattleKillsAndTheBattleGoingOnAndOff()
    {
        using (var start = new Start(WorldName))
        {
            Assert.True(start.RunUntil(InWorld, 20f));
            var hud = ControllerHelper.gameplayUI.transform;
            var kill = hud.GetComponentInChildren<BattleKillNotification>(true);
            kill.Setup();
            kill.ShowWhenPossible(new BattleKillNotification.KillInfo(true, "RACER", new PlayerData(), 5, 10));
            Assert.True(kill.gameObject.activeSelf);
            Assert.Equal("RACER", kill.transform.Find("PlayerNameText").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Equal("+5", kill.transform.Find("RewardContainer/GemAmountLabel").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.True(start.RunUntil(() => kill.GetTweenState() == MenuTweenState.Visible, 1f));
            // It goes away by itself.
            Assert.True(start.RunUntil(() => kill.GetTweenState() == MenuTweenState.Hidden, 4f), "kill notification stays");

            var battle = hud.GetComponentInChildren<BattleOnOffNotification>(true);
            battle.Setup();
            battle.ShowWhenPossible(false);
            Assert.True(battle.transform.Find("BattleOnOffNotification/TextOff").gameObject.activeSelf);
            Assert.False(battle.transform.Find("BattleOnOffNotification/TextOn").gameObject.activeSelf);
        }
    }
}
