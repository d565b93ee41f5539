// World random events and special worlds from the start: the server runs an event or a nether round
// in the world, and the player sees its message, its countdown, its spirits, what happens in it and,
// at its end, their results.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RandomEventTests
{
    const string WorldName = "EVENTWORLD";

    static WorldController Controller => ControllerHelper.worldController;

    static Transform Menu<T>() => ControllerHelper.rootUI.GetMenufromCache(typeof(T)).transform;

    static string Text(Transform menu, string path) => menu.Find(path).GetComponent<TMPro.TextMeshProUGUI>().text;

    static bool Shown<T>() where T : BaseMenuUI => WorldSteps.Visible(ControllerHelper.rootUI.GetUIElementOfType<T>());

    static readonly PlayerData.InventoryKey Soil = new PlayerData.InventoryKey(World.BlockType.SoilBlock, PlayerData.InventoryItemType.Block);
    static readonly PlayerData.InventoryKey Sand = new PlayerData.InventoryKey(World.BlockType.Sand, PlayerData.InventoryItemType.Block);

    // In the world, the player has had the tip about the first item picked up (which would come over the game).
    static void InWorld(Start start)
    {
        Assert.True(start.RunUntil(WorldSteps.InWorld, 20f));
        StaticPlayer.playerData.instructionState.CompleteEvent(PlayerData.InstructionEventsCompleted.GotFirstInventoryItem);
    }

    [Fact]
    public void AnEventShowsItsMessageAndSpiritsAndItsRewardAtItsEnd()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            InWorld(start);

            server.StartWorldRandomEvent(WorldName, (int)WorldRandomEventType.HalloweenSpirits, 5f, new[] { x - 3, y + 1, x + 1, y + 1 },
                (int)World.BlockType.SoilBlock, (int)PlayerData.InventoryItemType.Block, 3);
            Assert.True(start.RunUntil(Shown<WorldRandomEventMessageUI>, 2f), "no event message");
            Assert.Equal("A world event has started!", Text(Menu<WorldRandomEventMessageUI>(), "TopItems/BodyText"));
            Assert.True(WorldRandomEventData.IsAnyWorldRandomEventRunning());
            Assert.True(start.RunUntil(() => ControllerHelper.gameplayUI.IsWorldRandomEventActive(WorldRandomEventType.HalloweenSpirits), 2f), "event not known");

            // A spirit flies its path.
            var spirit = UnityEngine.Object.FindObjectOfType<Spirit>();
            Assert.NotNull(spirit);
            Vector3 from = spirit.GetPosition();
            start.RunUntil(() => false, 0.5f);
            Assert.True(spirit.GetPosition().x > from.x, "the spirit stays");

            // At its path's end, a tap punches it: it takes the hit.
            var end = Controller.ConvertMapPointToWorldPoint(new BasicTypes.Vector2i(x + 1, y + 1));
            Assert.True(start.RunUntil(() => Vector3.Distance(spirit.GetPosition(), end) <= 0.15f, 3f), "the spirit flies on");
            WorldTests.Tap(start, spirit.GetCurrentMapPoint());
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<HitEffectAnimation>(), hit => Vector3.Distance(hit.transform.position, spirit.transform.position) < 0.3f);

            // At its end: the reward, here and on the server; the spirit gone.
            Assert.True(start.RunUntil(Shown<WorldRandomEventRewardClaimUI>, 4f), "no reward");
            var reward = Menu<WorldRandomEventRewardClaimUI>();
            Assert.Equal("x3", Text(reward, "RewardAreaFrame/RewardContainer/RewardAmountText"));
            Assert.Equal(3, StaticPlayer.playerData.GetCount(Soil));
            Assert.Equal(3, server.GetItemCount(Host.ReturningPlayerId, (int)World.BlockType.SoilBlock, (int)PlayerData.InventoryItemType.Block));
            Assert.Null(UnityEngine.Object.FindObjectOfType<Spirit>());
            Assert.False(WorldRandomEventData.IsAnyWorldRandomEventRunning());
            start.RunUntil(() => false, 0.4f);
            reward.Find("ActionButton").GetComponent<Button>().Press();
            Assert.True(start.RunUntil(() => !reward.gameObject.activeSelf, 1f), "reward popup stays");
            Assert.True(start.RunUntil(() => !ControllerHelper.gameplayUI.IsWorldRandomEventActive(WorldRandomEventType.HalloweenSpirits), 2f));
        }
    }

    // A gift box that holds items.
    static void PutGiftBox(LocalGameServer.GameServer server, int x, int y, PlayerData.InventoryKey item, int amount)
    {
        server.PutWorldItem(WorldName, x, y, (int)World.BlockType.GiftBox);
        server.SetWorldItemValue(WorldName, x, y, "itemInventoryKeyAsInt", PlayerData.InventoryKey.InventoryKeyToInt(item));
        server.SetWorldItemValue(WorldName, x, y, "itemAmount", amount);
        server.SetWorldItemValue(WorldName, x, y, "takeAmount", amount);
    }

    [Fact]
    public void TheTowerCountsDownAndItsTopGiftBoxShowsHowFarThePlayerGotAndWhatTheBoxesGave()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            // The tower: up to y + 1, one module of gift boxes from y, two high; the top's box above it.
            PutGiftBox(server, x - 1, y, Soil, 2);
            PutGiftBox(server, x - 1, y + 2, Sand, 1);
            server.PutBlock(WorldName, x + 2, y, (int)World.BlockType.Spikes);
            InWorld(start);

            // Get ready, 3, 2, 1, go, and gone.
            server.StartWorldRandomEvent(WorldName, (int)WorldRandomEventType.HalloweenTower, 60f, new[] { y + 1, y, 2 });
            Assert.True(start.RunUntil(Shown<HalloweenTowerNotificationUI>, 2f), "no countdown");
            var tower = Menu<HalloweenTowerNotificationUI>();
            var ui = tower.GetComponent<HalloweenTowerNotificationUI>();
            var image = tower.Find("TopItems/MainBG/BasicView/BasicViewImage").GetComponent<Image>();
            var shown = new List<Sprite>();
            Assert.True(start.RunUntil(() =>
            {
                if (tower.gameObject.activeSelf && image.sprite != null && (shown.Count == 0 || shown[shown.Count - 1] != image.sprite)) shown.Add(image.sprite);
                return !tower.gameObject.activeSelf;
            }, 8f), "countdown stays");
            Assert.Equal(new[] { ui.getReadySprite, ui.timeSprites[2], ui.timeSprites[1], ui.timeSprites[0], ui.gogogoSprite }, shown);

            // Dead in the spikes on the tower's first floor.
            var player = Controller.player;
            var right = ControllerHelper.gameplayUI.transform.Find("MoveAndActionButtonsParent/-- Movement Buttons --/RightMoveButtonX").gameObject;
            InputHost.Press(0, new Vector2(200f, 100f), right);
            Assert.True(start.RunUntil(() => player.IsPlayerDead(), 3f), "not killed by the spikes");
            InputHost.Release(0);
            Assert.True(start.RunUntil(() => !player.IsPlayerDead(), 10f), "not back alive");

            // The module's box, then the top's: the results, with the boxes' items.
            WorldTests.Tap(start, new BasicTypes.Vector2i(x - 1, y));
            Assert.True(start.RunUntil(() => StaticPlayer.playerData.GetCount(Soil) == 2, 2f), "nothing from the box");
            WorldTests.Tap(start, new BasicTypes.Vector2i(x - 1, y + 2));
            Assert.True(start.RunUntil(() => StaticPlayer.playerData.GetCount(Sand) == 1, 2f), "nothing from the top box");
            Assert.True(start.RunUntil(() => ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(ChallengeResultsUI), 3f), "no results");
            var results = Menu<ChallengeResultsUI>();
            int percentage = ((HalloweenTowerClientCustomData)ControllerHelper.gameplayUI.worldRandomEventClientCustomData).GetPlayerCompletionPercentage();
            Assert.InRange(percentage, 1, 99);
            Assert.Equal("Challenge Completed", Text(results, "TopGroup/TitleLabel"));
            Assert.Equal(percentage + "%", Text(results, "MiddleGroup/CompletedPercentageLabel"));
            var prizes = results.Find("MiddleGroup/PrizeGroup");
            Assert.Equal(2, prizes.childCount);
            Assert.Equal(TextManager.GetBlockTypeName(World.BlockType.SoilBlock), Text(prizes.GetChild(0), "ItemNameLabel"));
            Assert.Equal("2", Text(prizes.GetChild(0), "PrizeSlot/AmountText"));
            Assert.Equal(TextManager.GetBlockTypeName(World.BlockType.Sand), Text(prizes.GetChild(1), "ItemNameLabel"));
            Assert.Equal(1, server.GetItemCount(Host.ReturningPlayerId, (int)World.BlockType.Sand, (int)PlayerData.InventoryItemType.Block));

            // Its button closes it.
            start.RunUntil(() => false, 0.4f);
            WorldTests.Press(start, results.Find("PositiveButton").gameObject);
            Assert.True(start.RunUntil(() => !results.gameObject.activeSelf, 1f), "the results stay");
        }
    }

    [Fact]
    public void ATowerWithoutModulesShowsTheResultsAtItsTopGiftBox()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            // Only the tower's height, no module of gift boxes; the top's box above it.
            PutGiftBox(server, x - 1, y + 2, Sand, 1);
            InWorld(start);
            server.StartWorldRandomEvent(WorldName, (int)WorldRandomEventType.HalloweenTower, 60f, new[] { y + 1 });
            Assert.True(start.RunUntil(Shown<HalloweenTowerNotificationUI>, 2f), "no countdown");
            Assert.True(start.RunUntil(() => !Menu<HalloweenTowerNotificationUI>().gameObject.activeSelf, 8f), "countdown stays");

            WorldTests.Tap(start, new BasicTypes.Vector2i(x - 1, y + 2));
            Assert.True(start.RunUntil(() => StaticPlayer.playerData.GetCount(Sand) == 1, 2f), "nothing from the top box");
            Assert.True(start.RunUntil(() => ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(ChallengeResultsUI), 3f), "no results");
        }
    }

    [Fact]
    public void ANetherRoundShowsItsKeysFoundAndIsRecordedFromStartToEnd()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            server.PutCollectable(WorldName, x + 1.5, y + 0.25, (int)World.BlockType.NetherKey, (int)PlayerData.InventoryItemType.Block, 1);
            var lines = new List<string>();
            Action<string, LogType> record = (text, type) => { if (text.StartsWith("Analytics: nether")) lines.Add(text); };
            EngineHost.LogReceived += record;
            try
            {
                Assert.True(start.RunUntil(WorldSteps.InWorld, 20f));
                server.StartNetherWorld(WorldName, 4f, 2);

                // The start's banner; the round's keys and lives.
                Assert.True(start.RunUntil(Shown<NetherWorldNotificationUI>, 2f), "no banner");
                var nether = Menu<NetherWorldNotificationUI>();
                Assert.Same(nether.GetComponent<NetherWorldNotificationUI>().startSprite, nether.Find("TopItems/MainBG/BasicView/BasicViewImage").GetComponent<Image>().sprite);
                var data = (NetherWorldClientSpecialData)ControllerHelper.gameplayUI.worldClientSpecialData;
                Assert.Equal(1, data.GetTotalKeys());
                Assert.Equal(2, data.GetPlayerLivesLeft(StaticPlayer.playerData.playerId));

                // Walking over the key: who found it, and one of one.
                var right = ControllerHelper.gameplayUI.transform.Find("MoveAndActionButtonsParent/-- Movement Buttons --/RightMoveButtonX").gameObject;
                InputHost.Press(0, new Vector2(200f, 100f), right);
                Assert.True(start.RunUntil(() => data.GetTotalKeysCollected() == 1, 3f), "no key found");
                InputHost.Release(0);
                var notification = ControllerHelper.gameplayUI.GetComponentInChildren<NetherWorldNotification>(true);
                Assert.True(start.RunUntil(() => notification.GetTweenState() != MenuTweenState.Hidden, 3f), "no notification");
                Assert.Equal("EXAMPLE", Text(notification.transform, "PlayerNameText"));

                // The end, survived.
                Assert.True(start.RunUntil(() => lines.Count == 3, 6f), "the round's end not recorded");
                Assert.Equal(new[]
                {
                    "Analytics: netherStart {}",
                    "Analytics: netherEnd {survivedToEnd=True, totalGems=0}",
                    "Analytics: netherEndSuccess {totalGems=0}"
                }, lines);
            }
            finally
            {
                EngineHost.LogReceived -= record;
            }
        }
    }
}
