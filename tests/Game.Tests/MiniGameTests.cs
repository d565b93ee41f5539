// Mini-games, races and battles from the start. Nothing in this version of the game opens the fossil
// puzzle (no item or world button leads to it), so it is opened as RootUI opens a menu, with the
// values its opener would set; from there its own buttons and the server's answers run it: played
// to its prize, given up or out of time. A race run in the world shows its score board, a battle
// its kills on the HUD and its results at its end.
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


    // A finger on a movement button until the player stands at the map point's x.
    static void WalkTo(Start start, int x)
    {
        var player = Controller.player;
        string button = x > player.GetPlayerMapPoint().x ? "RightMoveButtonX" : "LeftMoveButtonX";
        InputHost.Press(0, new Vector2(200f, 100f), ControllerHelper.gameplayUI.transform.Find("MoveAndActionButtonsParent/-- Movement Buttons --/" + button).gameObject);
        Assert.True(start.RunUntil(() => player.GetPlayerMapPoint().x == x, 5f), "not at " + x);
        InputHost.Release(0);
        start.RunUntil(() => false, 0.3f);
    }

    [Fact]
    public void ARaceFromTheStartToTheCheckPointGivesItsTimesInOrderWithTheirDeaths()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            server.PutWorldItem(WorldName, x - 3, y + 3, (int)World.BlockType.ScoreBoard);
            server.PutBlock(WorldName, x + 3, y, (int)World.BlockType.CheckPoint);
            server.PutLock(WorldName, x - 4, y, (int)World.BlockType.LockWorld, Host.ReturningPlayerId);
            server.AddBot(WorldName, "FOE", x + 1, y);
            Assert.True(start.RunUntil(InWorld, 20f));

            // From the start to the checkpoint: the board shows the time the server measured.
            WalkTo(start, x + 3);
            var board = Menu<ScoreBoardResultsUI>();
            var content = board.Find("PopupBG/BodyBG/ScoresGroup/Viewport/Content");
            Assert.True(start.RunUntil(() => content.childCount == 1 && WorldSteps.Text(content.GetChild(0), "PlayerNameAndClan") == "EXAMPLE", 3f), "no race result");
            Assert.Equal(TextManager.GetTimerStringFromMilliseconds((int)server.GetRaceTimes(WorldName)[0]), WorldSteps.Text(content.GetChild(0), "TimeLabel"));
            start.RunUntil(() => false, 0.3f);
            Press(start, board, "PositiveButton");

            // Killed in a battle at the start, back on the checkpoint: no race run there.
            WalkTo(start, x);
            server.SetBattleOn(WorldName, true);
            var player = Controller.player;
            for (int i = 0; i < server.playerHitPoints; i++)
            {
                server.BotHits("FOE", Host.ReturningPlayerId);
                start.RunUntil(() => false, 0.3f);
            }
            Assert.True(start.RunUntil(() => player.IsPlayerDead(), 2f), "not killed");
            Assert.True(start.RunUntil(() => !player.IsPlayerDead() && player.GetPlayerMapPoint().x == x + 3, 10f), "not back on the checkpoint");
            start.RunUntil(() => false, 0.5f);
            Assert.Single(server.GetRaceTimes(WorldName));

            // Off the checkpoint and on again: the race begun at the start ends, with its death.
            WalkTo(start, x + 2);
            WalkTo(start, x + 3);
            Assert.True(start.RunUntil(() => server.GetRaceTimes(WorldName).Count == 2, 3f), "no second result");
            start.RunUntil(() => false, 0.3f);
            Press(start, board, "PositiveButton");

            // Back to the start, a wait there, and again: no death in this one (the death came before its clock started).
            WalkTo(start, x);
            start.RunUntil(() => false, 0.5f);
            WalkTo(start, x + 3);
            Assert.True(start.RunUntil(() => content.childCount == 3 && content.GetChild(2).gameObject.activeSelf, 3f), "no third result");
            var times = server.GetRaceTimes(WorldName);
            Assert.Equal(3, times.Count);
            Assert.Equal(times.Select(t => TextManager.GetTimerStringFromMilliseconds((int)t)), new[] { 0, 1, 2 }.Select(i => WorldSteps.Text(content.GetChild(i), "TimeLabel")));
            Assert.Equal(new[] { "0", "0", "1" }, new[] { 0, 1, 2 }.Select(i => WorldSteps.Text(content.GetChild(i), "DeathsLabel")).OrderBy(d => d));
        }
    }

    [Fact]
    public void ABattleKillShowsOnTheHudAndOnTheBattlesScoreBoard()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            string me = Host.ReturningPlayerId;
            server.PutLock(WorldName, x - 4, y, (int)World.BlockType.LockWorld, me);
            server.AddBot(WorldName, "FOE", x + 1, y);
            Assert.True(start.RunUntil(InWorld, 20f));
            var hud = ControllerHelper.gameplayUI.transform;

            // The battle goes on.
            server.SetBattleOn(WorldName, true);
            var battle = hud.GetComponentInChildren<BattleOnOffNotification>(true).transform;
            Assert.True(start.RunUntil(() => battle.Find("BattleOnOffNotification/TextOn").gameObject.activeSelf, 2f), "no battle on");

            // The other's hits take our player's hit points: killed by it.
            var player = Controller.player;
            var kill = hud.GetComponentInChildren<BattleKillNotification>(true);
            for (int i = 0; i < server.playerHitPoints; i++)
            {
                server.BotHits("FOE", me);
                start.RunUntil(() => false, 0.3f);
            }
            Assert.True(start.RunUntil(() => player.IsPlayerDead() && kill.GetTweenState() == MenuTweenState.Visible, 2f), "not killed");
            Assert.Equal("FOE", WorldSteps.Text(kill.transform, "PlayerNameText"));
            Assert.Contains("Killed by:", WorldSteps.Text(kill.transform, "TopText"));
            Assert.True(start.RunUntil(() => !player.IsPlayerDead() && kill.GetTweenState() == MenuTweenState.Hidden, 10f), "not back alive");

            // Our hits on it: our kill.
            for (int i = 0; i < server.playerHitPoints; i++)
            {
                WorldTests.Tap(start, new BasicTypes.Vector2i(x + 1, y));
            }
            Assert.True(start.RunUntil(() => kill.GetTweenState() == MenuTweenState.Visible, 2f), "no kill");
            Assert.Contains("You Killed:", WorldSteps.Text(kill.transform, "TopText"));

            // The battle's end: off, and its score board with a kill and a death each.
            server.SetBattleOn(WorldName, false);
            Assert.True(start.RunUntil(() => battle.Find("BattleOnOffNotification/TextOff").gameObject.activeSelf, 2f), "no battle off");
            var content = Menu<BattleScoreBoardResultsUI>().Find("PopupBG/BodyBG/ScoresGroup/Viewport/Content");
            Assert.True(start.RunUntil(() => content.childCount == 2, 3f), "no battle results");
            Assert.Equal("kills\n<size=40>1", WorldSteps.Text(content.GetChild(0), "PvpKillsLabel"));
            Assert.Equal("kills\n<size=40>1", WorldSteps.Text(content.GetChild(1), "PvpKillsLabel"));
        }
    }
}
