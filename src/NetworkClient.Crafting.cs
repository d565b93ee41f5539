/*
 * The replies to the crafting, conversion, familiar and quest messages. The replicator and the
 * convert screens wait on their action* callbacks; the FAM food machine, the Evolverator and the
 * familiar info screen get a successful reply through their open menu, once the world item
 * (WorldItemBase at the reply's map point) and the inventory hold what the server says. Gems the
 * server takes for a machine come in their own RemoveGems message.
 */
using Kernys.Bson;
using UnityEngine;

public partial class NetworkClient
{
	private static readonly string questIdKey = "QuestID";
	private static readonly string dailyQuestIndexKey = "DailyQuestIndex";
	private static readonly string dailyQuestKey = "DailyQuest";
	private static readonly string priceKey = "Price";
	private static readonly string foodKey = "Food";

	private static bool IsSuccess(BSONObject message)
	{
		return message.ContainsKey(NetStrings.Success) && message[NetStrings.Success].boolValue;
	}

	private static PlayerData.InventoryKey GetInventoryKey(BSONObject message)
	{
		return PlayerData.InventoryKey.IntToInventoryKey(message[NetStrings.InventoryKey].int32Value);
	}

	// The item's data as the reply holds it, a new object of the item's data class.
	private static InventoryItemBase GetInventoryData(BSONObject message, PlayerData.InventoryKey inventoryKey)
	{
		InventoryItemBase inventoryItemBase = InventoryDataFactory.SpawnDataClassForEnum(inventoryKey.blockType);
		if (inventoryItemBase != null && message.ContainsKey(NetStrings.InventoryDataKey))
		{
			inventoryItemBase.SetViaBSON((BSONObject)message[NetStrings.InventoryDataKey]);
		}
		return inventoryItemBase;
	}

	// The last phase done ends the quest; the quest giver's screen then shows its end. A daily quest's
	// claim comes back with its slot's holder.
	private void HandleQuestPhaseCompleted(BSONObject message)
	{
		if (message.ContainsKey(dailyQuestIndexKey))
		{
			HandleDailyQuestSlot(message);
			return;
		}
		if (message.ContainsKey(NetStrings.QuestPhaseKey) && (PlayerData.Quest.PhaseState)message[NetStrings.QuestPhaseKey].int32Value == PlayerData.Quest.PhaseState.Ended)
		{
			StaticPlayer.playerData.StartQuestNextPhase(message[questIdKey].stringValue);
		}
		if (onQuestCompletedMessage != null)
		{
			onQuestCompletedMessage(message);
		}
	}

	// A daily quest slot got a new quest or was emptied (discarded or claimed): its holder reads the
	// server's, and the slot's button (the index-th of the quest buttons) shows it.
	private void HandleDailyQuestSlot(BSONObject message)
	{
		int index = message[dailyQuestIndexKey].int32Value;
		PlayerData.DailyQuestHolder holder = StaticPlayer.playerData.GetDailyQuestHolder(index);
		if (holder == null)
		{
			return;
		}
		holder.ReadFromBSON((BSONObject)message[dailyQuestKey], StaticPlayer.playerData);
		foreach (DailyQuestButton slot in Object.FindObjectsOfType<DailyQuestButton>())
		{
			if (slot.transform.GetSiblingIndex() == index)
			{
				slot.SetupQuestSlot(index);
			}
		}
	}

	#region FAM food machine and Evolverator

	private void HandleFAMFoodMachineReply(string messageId, BSONObject message)
	{
		LoadingScreenController.HideLoading();
		if (!IsSuccess(message))
		{
			return;
		}
		if (message.ContainsKey(NetStrings.WorldItemBase))
		{
			HandleWorldItemUpdate(message);
		}
		FFMUI ffmUI = ControllerHelper.rootUI != null ? ControllerHelper.rootUI.GetUIElementOfType<FFMUI>() : null;
		if (ffmUI == null)
		{
			return;
		}
		switch (messageId)
		{
			case "CraftFAMFood":
				ffmUI.CraftingStarted();
				break;
			case "CollectFAMFood":
				ffmUI.FoodCollected(GetInventoryKey(message));
				break;
			case "InstantBuyFAMFood":
				ffmUI.BuyNowComplete(message[priceKey].int32Value, GetInventoryKey(message));
				break;
		}
	}

	// Skipping the waiting time: the machine at the map point tells which screen asked.
	private void HandleSkipWaitingTime(BSONObject message)
	{
		LoadingScreenController.HideLoading();
		if (!IsSuccess(message))
		{
			return;
		}
		HandleWorldItemUpdate(message);
		WorldItemBase worldItemBase = ControllerHelper.worldController.world.GetWorldItemData(BasicTypes.Vector2i.GetFromBSON(message));
		if (worldItemBase is IFAMFoodMachine)
		{
			FFMUI ffmUI = ControllerHelper.rootUI.GetUIElementOfType<FFMUI>();
			if (ffmUI != null)
			{
				ffmUI.BuyTimeSkipComplete(GetInventoryKey(message));
			}
		}
		else if (worldItemBase is IFAMEvolverator)
		{
			FAMEvolveratorUI evolveratorUI = ControllerHelper.rootUI.GetUIElementOfType<FAMEvolveratorUI>();
			if (evolveratorUI != null)
			{
				evolveratorUI.BuyTimeSkipComplete(GetInventoryKey(message));
			}
		}
	}

	// The familiar put in the Evolverator (the reply's key) leaves the inventory; the collected one
	// comes back with its data.
	private void HandleEvolveratorReply(string messageId, BSONObject message)
	{
		LoadingScreenController.HideLoading();
		if (!IsSuccess(message))
		{
			return;
		}
		HandleWorldItemUpdate(message);
		PlayerData.InventoryKey familiarKey = GetInventoryKey(message);
		if (messageId == "StartFamiliarEvolve")
		{
			StaticPlayer.playerData.RemoveItemFromInventory(familiarKey);
		}
		else
		{
			StaticPlayer.playerData.AddItemToInventory(familiarKey, GetInventoryData(message, familiarKey));
		}
		FAMEvolveratorUI evolveratorUI = ControllerHelper.rootUI.GetUIElementOfType<FAMEvolveratorUI>();
		if (evolveratorUI == null)
		{
			return;
		}
		if (messageId == "StartFamiliarEvolve")
		{
			evolveratorUI.EvolutionStarted();
		}
		else
		{
			evolveratorUI.FamiliarCollected(familiarKey);
		}
	}

	#endregion

	// A fed or renamed familiar: the info screen gets the new data while the inventory still holds
	// the old (its animation starts from there), then the inventory's takes the new values.
	private void HandleFamiliarReply(string messageId, BSONObject message)
	{
		if (!IsSuccess(message))
		{
			return;
		}
		PlayerData.InventoryKey familiarKey = GetInventoryKey(message);
		InventoryItemBase newData = GetInventoryData(message, familiarKey);
		if (messageId == "FamiliarFeed")
		{
			StaticPlayer.playerData.RemoveItemsFromInventory(PlayerData.InventoryKey.IntToInventoryKey(message[foodKey].int32Value), 1);
		}
		FamiliarInfoUI familiarInfoUI = ControllerHelper.rootUI != null ? ControllerHelper.rootUI.GetUIElementOfType<FamiliarInfoUI>() : null;
		if (familiarInfoUI != null)
		{
			if (messageId == "FamiliarFeed")
			{
				familiarInfoUI.FamiliarFed(familiarKey, newData);
			}
			else
			{
				familiarInfoUI.FamiliarRenamed(familiarKey, newData);
			}
		}
		HandleInventoryData(message);
	}

	private void HandleInventoryData(BSONObject message)
	{
		InventoryItemBase inventoryItemBase = StaticPlayer.playerData.GetInventoryData(GetInventoryKey(message));
		if (inventoryItemBase != null && message.ContainsKey(NetStrings.InventoryDataKey))
		{
			inventoryItemBase.SetViaBSON((BSONObject)message[NetStrings.InventoryDataKey]);
		}
	}
}
