// Quests from the start: a quest NPC's line of phases done through the quest giver's window and the
// prize claim, and the daily quest slots (a quest got, discarded, each kind's progress, a prize
// claimed), through the game's own menus and the server stand-in. No block opens the quest giver in
// this version: a test opens it through RootUI with the NPC's quest line, as a tap on the NPC would.
using System;
using System.Collections.Generic;
using Kernys.Bson;
using UnityEngine;
using Xunit;

public class QuestTests
{
    const string WorldName = "QUESTWORLD";
    const string Quest = "Miner";

    static readonly PlayerData.InventoryKey sand = new PlayerData.InventoryKey(World.BlockType.Sand, PlayerData.InventoryItemType.Block);
    static readonly PlayerData.InventoryKey granite = new PlayerData.InventoryKey(World.BlockType.Granite, PlayerData.InventoryItemType.Block);

    // The quest NPC two blocks right of the entrance, giving the quest line, looking like Igor.
    static BasicTypes.Vector2i PutQuestNPC(Start start)
    {
        var (x, y) = start.Host.GameServer.GetSpawnPoint(WorldName);
        start.Host.GameServer.PutItemBlock(WorldName, x + 2, y, (int)World.BlockType.QuestNPC,
            new BSONObject { ["class"] = "QuestNPCData", ["questLineType"] = Quest, ["questNPCVisualLookType"] = (int)QuestNPCVisualType.Igor });
        return new BasicTypes.Vector2i(x + 2, y);
    }

    // The quest giver's window with the NPC's quest line.
    static QuestGiverUI OpenQuestGiver(Start start, BasicTypes.Vector2i mapPoint)
    {
        var npc = (IQuestNPC)ControllerHelper.worldController.world.GetWorldItemData(mapPoint);
        QuestGiverUI.questGiver = QuestGivers.GetQuestGiver(npc.GetQuestLineType());
        QuestGiverUI.questNPCVisualType = (QuestNPCVisualType)npc.GetQuestNPCVisualLookType();
        QuestGiverUI.currentMapPoint = mapPoint;
        ControllerHelper.rootUI.OnOrOffMenu(typeof(QuestGiverUI));
        return WorldSteps.Menu<QuestGiverUI>(start);
    }

    // A button of the window's layers, once the page has scaled back in.
    static void PressWhenShown(Start start, UnityEngine.UI.Button button)
    {
        Assert.True(start.RunUntil(() => button.gameObject.activeInHierarchy && button.transform.parent.parent.localScale.x > 0.99f, 3f), button.name + " not shown");
        button.Press();
    }

    [Fact]
    public void AQuestNPCsLineIsDoneAPhaseAtATime()
    {
        using (var start = new Start(WorldName))
        {
            var mapPoint = PutQuestNPC(start);
            start.Host.GameServer.GiveItem(Host.ReturningPlayerId, (int)World.BlockType.Sand, (int)PlayerData.InventoryItemType.Block, 5);
            Assert.True(start.RunUntil(WorldSteps.InWorld, 20f), "not in the world");
            var giver = OpenQuestGiver(start, mapPoint);

            // The NPC, drawn in its slot, tells the quest in two pages; the second starts it.
            var npc = UnityEngine.Object.FindObjectOfType<QuestNPC>();
            Assert.Equal(QuestNPCVisualType.Igor, npc.questNPCVisualType);
            Assert.Equal("A Sandy Task", giver.titleText.text);
            Assert.True(start.RunUntil(() => giver.speechBubbleText.text.StartsWith("My mine needs fixing"), 3f));
            PressWhenShown(start, giver.startQuestButton);
            Assert.True(start.RunUntil(() => giver.speechBubbleText.text.StartsWith("Bring me 5 Sand"), 3f));
            Assert.False(StaticPlayer.playerData.IsQuestStarted(Quest));
            giver.startQuestButton.Press();
            Assert.Equal(PlayerData.Quest.PhaseState.OnGoing, StaticPlayer.playerData.QuestPhaseState(Quest));
            Assert.True(start.RunUntil(() => start.Host.GameServer.GetQuest(Host.ReturningPlayerId, Quest) == (0, 1), 2f), "not started on the server");

            // The sand is there: the phase is done, the sand given for the prize, which is claimed.
            Assert.True(start.RunUntil(() => giver.titleText.text == "Thank You!", 3f));
            PressWhenShown(start, giver.completeQuestPhaseButton);
            var claim = WorldSteps.Menu<ClaimPrizeUI>(start);
            Assert.Equal(0, StaticPlayer.playerData.GetCount(sand));
            Assert.Equal(2, StaticPlayer.playerData.GetCount(granite));
            Assert.Equal(0, start.Host.GameServer.GetItemCount(Host.ReturningPlayerId, (int)World.BlockType.Sand, (int)PlayerData.InventoryItemType.Block));
            Assert.Equal(2, start.Host.GameServer.GetItemCount(Host.ReturningPlayerId, (int)World.BlockType.Granite, (int)PlayerData.InventoryItemType.Block));
            Assert.Equal(1, StaticPlayer.playerData.GetCurrentQuestPhase(Quest));
            claim.claimButton.Press();

            // The last phase (nothing to bring): done, the quest line has ended, here and on the server.
            Assert.True(start.RunUntil(() => giver.titleText.text == "All Done", 3f));
            PressWhenShown(start, giver.completeQuestPhaseButton);
            Assert.True(start.RunUntil(() => StaticPlayer.playerData.QuestPhaseState(Quest) == PlayerData.Quest.PhaseState.Ended, 3f), "the quest did not end");
            Assert.Equal((1, 2), start.Host.GameServer.GetQuest(Host.ReturningPlayerId, Quest));
            Assert.True(start.RunUntil(() => giver.titleText.text == "MINER'S QUEST - COMPLETED", 3f));
            PressWhenShown(start, giver.questEndButton);
            Assert.True(start.RunUntil(() => !WorldSteps.Visible(giver), 2f), "the window stays");
        }
    }

    [Fact]
    public void APhaseWithoutItsItemsIsNotDone()
    {
        using (var start = new Start(WorldName))
        {
            var mapPoint = PutQuestNPC(start);
            start.Host.GameServer.GiveItem(Host.ReturningPlayerId, (int)World.BlockType.Sand, (int)PlayerData.InventoryItemType.Block, 3);
            Assert.True(start.RunUntil(WorldSteps.InWorld, 20f), "not in the world");
            var giver = OpenQuestGiver(start, mapPoint);
            PressWhenShown(start, giver.startQuestButton);
            giver.startQuestButton.Press();

            // The requirement shows 3 of 5; only the okay button, no complete button.
            PressWhenShown(start, giver.questOkButton);
            Assert.False(giver.completeQuestPhaseButton.gameObject.activeSelf);
            Assert.Equal("3 / 5", giver.requirementImages[0].GetComponent<QuestItemUI>().progressText.text);

            // Asked anyway, the server refuses and keeps the sand; the window closes.
            OutgoingMessages.CompleteQuestPhase(Quest, 0);
            Assert.True(start.RunUntil(() => !WorldSteps.Visible(giver), 2f), "the window stays");
            Assert.Equal((0, 1), start.Host.GameServer.GetQuest(Host.ReturningPlayerId, Quest));
            Assert.Equal(3, start.Host.GameServer.GetItemCount(Host.ReturningPlayerId, (int)World.BlockType.Sand, (int)PlayerData.InventoryItemType.Block));
            Assert.Equal(0, StaticPlayer.playerData.GetCurrentQuestPhase(Quest));
        }
    }

    static DailyQuestButton Slot(int index) => GameObject.Find("DailyQuestBoard").transform.GetChild(index).GetComponent<DailyQuestButton>();

    [Fact]
    public void ADailyQuestSlotGetsAQuestAndIsFreedAgainLater()
    {
        using (var start = new Start(WorldName))
        {
            Assert.True(start.RunUntil(WorldSteps.InWorld, 20f), "not in the world");
            // The board's slots show as the world comes, each for its own daily quest.
            var slot = Slot(1);
            Assert.Equal("Quest Available", slot.questTitleLabel.text);

            // A new quest: one of the daily quests, the same here and on the server.
            slot.startNewQuestButton.Press();
            PlayerData.DailyQuestHolder holder = StaticPlayer.playerData.GetDailyQuestHolder(1);
            Assert.True(start.RunUntil(() => holder.currentQuest != null, 3f), "no quest");
            Assert.Equal(start.Host.GameServer.GetDailyQuest(Host.ReturningPlayerId, 1), holder.currentQuest.GetID());
            Assert.Equal(string.Empty, start.Host.GameServer.GetDailyQuest(Host.ReturningPlayerId, 0));
            Assert.Equal(holder.currentQuest.GetTitle(), slot.questTitleLabel.text);
            Assert.True(slot.discardQuestButton.gameObject.activeSelf);

            // Its details from the quest bot.
            slot.GetComponent<UnityEngine.UI.Button>().Press();
            var details = WorldSteps.Menu<DailyQuestNPCUI>(start);
            Assert.Equal(holder.currentQuest.GetTitle(), WorldSteps.Text(details.transform, "TitleText"));
            WorldSteps.Press(details.transform, "CloseButton");
            Assert.True(start.RunUntil(() => !WorldSteps.Visible(details), 2f));

            // Discarded: the slot waits 8 hours for the next.
            slot.discardQuestButton.Press();
            WorldSteps.Press(WorldSteps.Menu<BluePopupUI>(start).transform, "PositiveButton");
            Assert.True(start.RunUntil(() => holder.currentQuest == null, 3f), "not discarded");
            Assert.Equal(string.Empty, start.Host.GameServer.GetDailyQuest(Host.ReturningPlayerId, 1));
            Assert.True(slot.waitForNextQuestLayer.activeSelf);
            Assert.InRange((holder.nextTimeSlotIsAvailable - JalvovikTime.Get()).TotalHours, 7.9, 8.0);
        }
    }

    // 10 sand held for "Sand Delivery" in slot 0, "Block Breaker" in slot 1 at the blocks given, and
    // "World Traveller" in slot 2 with START and MYWORLD visited, so that entering this world makes 3.
    static void PutSandBlocksAndWorldsQuests(LocalGameServer.GameServer server, string me, int blocksBroken)
    {
        server.GiveItem(me, (int)World.BlockType.Sand, (int)PlayerData.InventoryItemType.Block, 10);
        server.PutDailyQuest(me, 0, "BringSand");
        server.PutDailyQuest(me, 1, "BreakBlocks", new BSONObject { ["BreakBlockscurrentStep"] = 0, ["BreakBlockstrackQuestStepProgress"] = new List<int> { blocksBroken } });
        server.PutDailyQuest(me, 2, "VisitWorlds", new BSONObject { ["VisitWorldscurrentStep"] = 0, ["VisitWorldstrackQuestStepProgress"] = new List<int> { 2 },
            ["VisitWorldsquestVisitedWorldsListKey"] = new List<string> { "START", "MYWORLD" } });
    }

    // Each kind of daily quest reads its progress: items held, the count the server kept, the worlds
    // visited, the inventory's size.
    [Fact]
    public void EachKindOfDailyQuestTellsItsProgress()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            string me = Host.ReturningPlayerId;
            PutSandBlocksAndWorldsQuests(server, me, 7);
            server.PutDailyQuest(me, 3, "BigInventory");
            Assert.True(start.RunUntil(WorldSteps.InWorld, 20f), "not in the world");

            var bringSand = StaticPlayer.playerData.GetDailyQuestHolder(0).currentQuest;
            Assert.IsType<InventoryTrackingQuest>(bringSand);
            Assert.True(bringSand.IsQuestCompleted());
            Slot(0).SetupQuestSlot(0);
            Assert.True(Slot(0).completeQuestButton.activeSelf);
            Assert.Equal("10 / 10", Slot(0).progressValueText.text);

            var breakBlocks = StaticPlayer.playerData.GetDailyQuestHolder(1).currentQuest;
            Assert.IsType<TrackingQuest>(breakBlocks);
            Assert.False(breakBlocks.IsQuestCompleted());
            Slot(1).SetupQuestSlot(1);
            Assert.Equal("7 / 20", Slot(1).progressValueText.text);
            Assert.Equal("Break 20 blocks.", Slot(1).questinfoLabel.text);

            var visitWorlds = StaticPlayer.playerData.GetDailyQuestHolder(2).currentQuest;
            Assert.IsType<WorldTrackingQuest>(visitWorlds);
            Assert.Equal(3, visitWorlds.GetProgressCurrentValue());
            visitWorlds.UpdateTracking(DailyQuest.ExtraArgsType.None, "MYWORLD");
            Assert.Equal(3, visitWorlds.GetProgressCurrentValue());
            Assert.True(visitWorlds.IsQuestCompleted());

            var bigInventory = StaticPlayer.playerData.GetDailyQuestHolder(3).currentQuest;
            Assert.IsType<InventorySizeQuest>(bigInventory);
            Assert.False(bigInventory.IsQuestCompleted());
            Assert.Equal(StaticPlayer.playerData.GetInventorySize(), bigInventory.GetProgressCurrentValue());
        }
    }

    // By the board's buttons: blocks punched to pieces finish "Block Breaker"; "Sand Delivery" is
    // claimed from the quest bot with 10 sand, which go for 50 gems (here and on the server), shown
    // as the prize; its slot waits for the next quest. "World Traveller" (this world the third)
    // gives 100 XP: the player levels up, shown over them.
    [Fact]
    public void DailyQuestsMoveOnAndTheirPrizeIsClaimed()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            string me = Host.ReturningPlayerId;
            PutSandBlocksAndWorldsQuests(server, me, 18);
            var (x, y) = server.GetSpawnPoint(WorldName);
            var errors = PlayersTests.Errors();
            Assert.True(start.RunUntil(WorldSteps.InWorld, 20f), "not in the world");

            Assert.Equal("18 / 20", Slot(1).progressValueText.text);
            WorldTests.Break(start, new BasicTypes.Vector2i(x + 1, y - 1));
            WorldTests.Break(start, new BasicTypes.Vector2i(x + 2, y - 1));
            Assert.True(start.RunUntil(() => Slot(1).completeQuestButton.activeSelf, 2f), "Block Breaker not done");
            Assert.Equal("20 / 20", Slot(1).progressValueText.text);

            int gems = StaticPlayer.playerData.GetGemAmount();
            Slot(0).completeQuestButton.GetComponent<UnityEngine.UI.Button>().Press();
            WorldSteps.Press(WorldSteps.Menu<DailyQuestNPCUI>(start).transform, "ClaimButton");
            Assert.Equal("50", WorldSteps.Text(WorldSteps.Menu<ClaimPrizeUI>(start).transform, "PrizeImage/AmountLabel"));
            Assert.True(start.RunUntil(() => Slot(0).waitForNextQuestLayer.activeSelf, 2f), "the slot is not freed");
            // The wait covers the slot, drawn over the old title and complete button: a finger there is on the wait.
            var wait = (RectTransform)Slot(0).waitForNextQuestLayer.transform;
            Assert.Equal(((RectTransform)wait.parent).sizeDelta, wait.sizeDelta);
            Assert.True(wait.GetSiblingIndex() > Math.Max(Slot(0).questTitleLabel.transform.GetSiblingIndex(), Slot(0).completeQuestButton.transform.GetSiblingIndex()));
            Assert.Equal(string.Empty, server.GetDailyQuest(me, 0));
            Assert.Equal(gems + 50, StaticPlayer.playerData.GetGemAmount());
            Assert.Equal(gems + 50, server.GetGems(me));
            Assert.Equal(0, StaticPlayer.playerData.GetCount(sand));
            Assert.Equal(0, server.GetItemCount(me, (int)World.BlockType.Sand, (int)PlayerData.InventoryItemType.Block));

            var gemsPrize = WorldSteps.Menu<ClaimPrizeUI>(start);
            gemsPrize.claimButton.Press();
            Assert.True(start.RunUntil(() => gemsPrize.GetTweenState() == MenuTweenState.Hidden && Slot(2).completeQuestButton.activeSelf, 2f));
            Slot(2).completeQuestButton.GetComponent<UnityEngine.UI.Button>().Press();
            WorldSteps.Press(WorldSteps.Menu<DailyQuestNPCUI>(start).transform, "ClaimButton");
            var levelUp = ControllerHelper.worldController.player.GetComponentInChildren<DestroyTextAnimation>();
            Assert.Equal("LEVEL UP: 2", levelUp.GetComponent<TMPro.TextMeshPro>().text);
            Assert.True(start.RunUntil(() => levelUp.GetComponent<TMPro.TextMeshPro>().color.a == 1f, 1f), "the level-up text does not show");
            Assert.Equal("100", WorldSteps.Text(WorldSteps.Menu<ClaimPrizeUI>(start).transform, "PrizeImage/AmountLabel"));
            Assert.True(start.RunUntil(() => server.GetDailyQuest(me, 2) == string.Empty, 2f), "the slot is not freed on the server");
            Assert.Empty(errors);
        }
    }
}
