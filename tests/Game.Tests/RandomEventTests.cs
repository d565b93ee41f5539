// World random events and special worlds from the start. The world asks the server which events
// run; the rest has no opener in this version of the game (no message starts an event's screens,
// nothing feeds the halloween tower's data or the nether round's analytics), so each is run by the
// handler its opener would call, as RootUI opens a menu: the event's message and reward popup, the
// challenge countdowns, the tower's results, the nether notification and analytics.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RandomEventTests
{
    const string WorldName = "EVENTWORLD";

    static WorldController Controller => ControllerHelper.worldController;

    static bool InWorld()
    {
        return ControllerHelper.networkClient != null && ControllerHelper.networkClient.playerConnectionStatus == PlayerConnectionStatus.InRoom
            && Controller != null && Controller.player != null && Controller.player.gameObject.activeInHierarchy;
    }

    static Transform Menu<T>() => ControllerHelper.rootUI.GetMenufromCache(typeof(T)).transform;

    static string Text(Transform menu, string path) => menu.Find(path).GetComponent<TMPro.TextMeshProUGUI>().text;

    [Fact]
    public void TheWorldKnowsTheRunningEventsAndShowsTheirMessageAndReward()
    {
        using (var start = new Start(WorldName))
        {
            start.Host.GameServer.SetActiveWorldRandomEvents((int)WorldRandomEventType.StPatricks);
            Assert.True(start.RunUntil(InWorld, 20f));

            // The HUD asked the server which events run.
            Assert.True(start.RunUntil(() => ControllerHelper.gameplayUI.IsWorldRandomEventActive(WorldRandomEventType.StPatricks), 2f), "event not known");
            Assert.False(ControllerHelper.gameplayUI.IsWorldRandomEventActive(WorldRandomEventType.Summer));

            // The event's message: its start animation's frames and text, gone by itself after a while.
            WorldRandomEventMessageUI.SetupWorldRandomEventMessageUI(WorldRandomEventType.StPatricks, null, "St. Patrick's event started!",
                WorldRandomEventSpriteLoader.LoadEventStartSprites(WorldRandomEventType.StPatricks));
            ControllerHelper.rootUI.OnOrOffMenu(typeof(WorldRandomEventMessageUI));
            var message = Menu<WorldRandomEventMessageUI>();
            var image = message.Find("TopItems/MainImage").GetComponent<Image>();
            Assert.Equal("St. Patrick's event started!", Text(message, "TopItems/BodyText"));
            var frame = image.sprite;
            Assert.True(start.RunUntil(() => image.sprite != frame, 2f), "message not animated");
            Assert.True(start.RunUntil(() => !message.gameObject.activeSelf, 8f), "message stays");

            // The reward popup: the reward's texts; its button runs the event's action and closes it.
            bool claimed = false;
            var clover = new PlayerData.InventoryKey(World.BlockType.SoilBlock, PlayerData.InventoryItemType.Block);
            WorldRandomEventRewardClaimUI.SetupValues(WorldRandomEventRewardClaimUI.ClaimPopupType.Claim, WorldRandomEventType.StPatricks, clover,
                "Event completed!", "You got", "x3", rewardAmount: 3, actionButtonAction: () => claimed = true, actionButtonText: "Claim");
            ControllerHelper.rootUI.OnOrOffMenu(typeof(WorldRandomEventRewardClaimUI));
            var reward = Menu<WorldRandomEventRewardClaimUI>();
            Assert.Equal("Event completed!", Text(reward, "ResultBG/ResultLabel"));
            Assert.Equal("x3", Text(reward, "RewardAreaFrame/RewardContainer/RewardAmountText"));
            Assert.True(reward.Find("AdButton").gameObject.activeSelf);
            start.RunUntil(() => false, 0.4f);
            reward.Find("ActionButton").GetComponent<Button>().Press();
            Assert.True(claimed);
            Assert.True(start.RunUntil(() => ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(GameplayUI), 1f), "reward popup stays");
        }
    }

    [Fact]
    public void ChallengeCountdownsCountToGoAndClose()
    {
        using (var start = new Start(WorldName))
        {
            Assert.True(start.RunUntil(InWorld, 20f));

            // Waiting for the others: the time left, then just waiting.
            HalloweenTowerNotificationUI.SetHalloweenNotificationUIValues(HalloweenTowerNotificationUI.ChallengeNotificationType.WaitingForPlayers, 1f);
            ControllerHelper.rootUI.OnOrOffMenu(typeof(HalloweenTowerNotificationUI));
            var tower = Menu<HalloweenTowerNotificationUI>();
            var ui = tower.GetComponent<HalloweenTowerNotificationUI>();
            start.RunUntil(() => false, 0.1f);
            Assert.Equal("Estimated wait time: 0s", Text(tower, "TopItems/MainBG/WaitingTimeView/WaitingTimeLabel"));
            start.RunUntil(() => false, 1f);
            Assert.Equal("Waiting for players...", Text(tower, "TopItems/MainBG/WaitingTimeView/WaitingTimeLabel"));
            ControllerHelper.rootUI.OnOrOffMenu(typeof(HalloweenTowerNotificationUI));
            start.RunUntil(() => false, 0.5f);

            // Get ready, 3, 2, 1, go, and gone.
            HalloweenTowerNotificationUI.SetHalloweenNotificationUIValues(HalloweenTowerNotificationUI.ChallengeNotificationType.GetReady, 4.6f);
            ControllerHelper.rootUI.OnOrOffMenu(typeof(HalloweenTowerNotificationUI));
            var image = tower.Find("TopItems/MainBG/BasicView/BasicViewImage").GetComponent<Image>();
            var shown = new List<Sprite>();
            Assert.True(start.RunUntil(() =>
            {
                if (tower.gameObject.activeSelf && image.sprite != null && (shown.Count == 0 || shown[shown.Count - 1] != image.sprite)) shown.Add(image.sprite);
                return !tower.gameObject.activeSelf;
            }, 8f), "countdown stays");
            Assert.Equal(new[] { ui.getReadySprite, ui.timeSprites[2], ui.timeSprites[1], ui.timeSprites[0], ui.gogogoSprite }, shown);

            // The nether world's start banner goes by itself too.
            NetherWorldNotificationUI.SetNetherWorldNotificationUIValues(HalloweenTowerNotificationUI.ChallengeNotificationType.Start, 1f);
            ControllerHelper.rootUI.OnOrOffMenu(typeof(NetherWorldNotificationUI));
            var nether = Menu<NetherWorldNotificationUI>();
            start.RunUntil(() => false, 0.1f);
            Assert.Same(nether.GetComponent<NetherWorldNotificationUI>().startSprite, nether.Find("TopItems/MainBG/BasicView/BasicViewImage").GetComponent<Image>().sprite);
            Assert.True(start.RunUntil(() => !nether.gameObject.activeSelf, 3f), "nether banner stays");
        }
    }

    [Fact]
    public void TheTowersLastGiftBoxShowsTheChallengesResults()
    {
        using (var start = new Start(WorldName))
        {
            var (x, y) = start.Host.GameServer.GetSpawnPoint(WorldName);
            start.Host.GameServer.PutBlock(WorldName, x + 2, y + 10, (int)World.BlockType.GiftBox);
            Assert.True(start.RunUntil(InWorld, 20f));

            // The tower: up to y + 8, one module of gift boxes from y + 2, three high.
            var tower = new HalloweenTowerClientCustomData();
            tower.InitializeEventData(new List<int> { y + 8, y + 2, 3 });
            ControllerHelper.gameplayUI.worldRandomEventClientCustomData = tower;
            var first = new CollectableData(World.BlockType.SoilBlock, 2, PlayerData.InventoryItemType.Block);
            tower.EventGiftBoxAccessed(new BasicTypes.Vector2i(x + 1, y + 3), first);
            tower.EventPlayerDied(new BasicTypes.Vector2i(x, y + 4));
            Assert.Equal(typeof(GameplayUI), ControllerHelper.rootUI.GetTopMostMenuItem());

            // The gift box at the top is the last: the results come, with how far the player got and what the boxes gave.
            var last = new CollectableData(World.BlockType.Sand, 1, PlayerData.InventoryItemType.Block);
            tower.EventGiftBoxAccessed(new BasicTypes.Vector2i(x + 2, y + 10), last);
            Assert.True(start.RunUntil(() => ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(ChallengeResultsUI), 3f), "no results");
            var results = Menu<ChallengeResultsUI>();
            Assert.Equal("Challenge Completed", Text(results, "TopGroup/TitleLabel"));
            Assert.Equal(tower.GetPlayerCompletionPercentage() + "%", Text(results, "MiddleGroup/CompletedPercentageLabel"));
            var prizes = results.Find("MiddleGroup/PrizeGroup");
            Assert.Equal(2, prizes.childCount);
            Assert.Equal(TextManager.GetBlockTypeName(World.BlockType.SoilBlock), Text(prizes.GetChild(0), "ItemNameLabel"));
            Assert.Equal("2", Text(prizes.GetChild(0), "PrizeSlot/AmountText"));
            Assert.Equal(TextManager.GetBlockTypeName(World.BlockType.Sand), Text(prizes.GetChild(1), "ItemNameLabel"));
        }
    }

    [Fact]
    public void TheNetherRoundIsRecordedAndItsEventsShowOnTheHud()
    {
        using (var start = new Start(WorldName))
        {
            var lines = new List<string>();
            Action<string, LogType> record = (text, type) => { if (text.StartsWith("Analytics: nether")) lines.Add(text); };
            EngineHost.LogReceived += record;
            try
            {
                Assert.True(start.RunUntil(InWorld, 20f));

                // Gems are recorded in ranges: the round's with the crystals' on an end, the crystals' alone on a failure.
                UnityAnalyticsHelper.TrackNetherStart();
                UnityAnalyticsHelper.TrackNetherEnd(true, 250, 60);
                UnityAnalyticsHelper.TrackNetherEndSuccess(100, 0);
                UnityAnalyticsHelper.TrackNetherEndFail(150);
                Assert.Equal(new[]
                {
                    "Analytics: netherStart {}",
                    "Analytics: netherEnd {survivedToEnd=True, totalGems=301-500}",
                    "Analytics: netherEndSuccess {totalGems=0-100}",
                    "Analytics: netherEndFail {totalGems=101-200}"
                }, lines);

                // A key found shows who found it and how many of the keys there are.
                var notification = ControllerHelper.gameplayUI.GetComponentInChildren<NetherWorldNotification>(true);
                notification.Setup();
                var finder = new PlayerData { playerId = "someone" };
                var info = new NetherWorldNotification.EventInfo("FINDER", finder);
                info.SetupAsKeyFound(2, 5);
                notification.ShowWhenPossible(info);
                Assert.True(notification.gameObject.activeSelf);
                Assert.Equal("FINDER", Text(notification.transform, "PlayerNameText"));
                Assert.True(start.RunUntil(() => notification.GetTweenState() == MenuTweenState.Hidden, 4f), "notification stays");
            }
            finally
            {
                EngineHost.LogReceived -= record;
            }
        }
    }
}
