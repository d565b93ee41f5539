// Messages queued by OutgoingMessages as the server reads them, and the player data rules that
// the crafting, expression and quest screens rest on.
using Kernys.Bson;
using Xunit;

public class MessagesTests
{
	[Fact]
	public void CraftBlueprintIsSentWithTheBlueprintKey()
	{
		OutgoingMessages.ClearMessages();
		PlayerData.InventoryKey blueprint = new PlayerData.InventoryKey(World.BlockType.SoilBlock, PlayerData.InventoryItemType.Blueprint);

		OutgoingMessages.CraftBlueprint(blueprint);
		BSONObject pack = SimpleBSON.Load(OutgoingMessages.TurnMessagesToBytesAndConsumeThem());

		Assert.Equal(1, pack[NetStrings.messageCount].int32Value);
		BSONObject message = (BSONObject)pack["m0"];
		Assert.Equal("CraftBlueprint", message["ID"].stringValue);
		Assert.Equal(blueprint, PlayerData.InventoryKey.IntToInventoryKey(message[NetStrings.InventoryKey].int32Value));
		Assert.False(OutgoingMessages.AreThereAnyMessages());
	}

	[Fact]
	public void AnExpressionIsBoughtOnlyWithEnoughGems()
	{
		ConfigData.AddFacialConfig("Wave", "10", "100");
		PlayerData playerData = new PlayerData();

		playerData.gems = 99;
		Assert.False(playerData.TryToUseGemsForExpression(AnimationNames.Wave));
		Assert.False(playerData.IsExpressionBought(AnimationNames.Wave));
		Assert.Equal(99, playerData.GetGemAmount());

		playerData.gems = 150;
		Assert.True(playerData.TryToUseGemsForExpression(AnimationNames.Wave));
		Assert.True(playerData.IsExpressionBought(AnimationNames.Wave));
		Assert.Equal(50, playerData.GetGemAmount());

		// Bought once, it is not paid for again.
		Assert.False(playerData.TryToUseGemsForExpression(AnimationNames.Wave));
		Assert.Equal(50, playerData.GetGemAmount());
	}

	[Fact]
	public void AQuestGoesThroughItsPhasesAndEnds()
	{
		const string questId = "MessagesTestsQuest";
		if (QuestGivers.GetQuestGiver(questId) == null)
		{
			QuestGivers.AddNewQuestGiver(new QuestGivers.QuestGiver(questId));
			for (int i = 0; i < 2; i++)
			{
				QuestGivers.AddPhaseToQuest(questId, new QuestGivers.QuestGiverPhase("", "", "", "", "", "", null, null, null, false, null, 0, false, WorldRandomEventType.None));
			}
		}
		PlayerData playerData = new PlayerData();
		Assert.False(playerData.IsQuestStarted(questId));
		Assert.Equal(PlayerData.Quest.PhaseState.NotStarted, playerData.QuestPhaseState(questId));

		playerData.StartQuest(QuestGivers.GetQuestGiver(questId));
		playerData.StartQuestNextPhase(questId);
		Assert.True(playerData.IsQuestStarted(questId));
		Assert.Equal(0, playerData.GetCurrentQuestPhase(questId));
		Assert.Equal(PlayerData.Quest.PhaseState.OnGoing, playerData.QuestPhaseState(questId));

		playerData.StartQuestNextPhase(questId);
		Assert.Equal(1, playerData.GetCurrentQuestPhase(questId));
		Assert.Equal(PlayerData.Quest.PhaseState.OnGoing, playerData.QuestPhaseState(questId));

		// After the last phase the quest has ended and stays on its last phase.
		playerData.StartQuestNextPhase(questId);
		Assert.Equal(1, playerData.GetCurrentQuestPhase(questId));
		Assert.Equal(PlayerData.Quest.PhaseState.Ended, playerData.QuestPhaseState(questId));
	}
}
