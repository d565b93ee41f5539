/*
 * Hands each message from the server, by its ID, to the code that waits for it: the handshake
 * steps, the menus' callbacks (the action* fields the screens set), the world (WorldController's
 * Remote* methods) and the other players (NetworkPlayers). A reply carries the ID of the request it
 * answers; messages about other players carry their UserID.
 */
using System.Collections.Generic;
using Kernys.Bson;
using UnityEngine;
using BasicTypes;

public partial class NetworkClient
{
	// Key of the lists of player data (each one PlayerData's BSON bytes) in the menus' replies.
	private static readonly string playerDatasKey = "PlayerDatas";

	private void HandleMessage(BSONObject message)
	{
		string messageId = message[NetStrings.messageId].stringValue;

		switch (messageId)
		{
			// Handshake and connection
			case NetStrings.VersionCheck:
				HandleVersionCheck(message);
				break;
			case NetStrings.SharePublicKey:
				HandleSharePublicKey(message);
				break;
			case NetStrings.CsvCheck:
				HandleCsvCheck(message);
				break;
			case NetStrings.CsvDownload:
				HandleCsvDownload(message);
				break;
			case NetStrings.GetPlayerData:
				HandleGetPlayerData(message);
				break;
			case NetStrings.PlayerDataLoadError:
				Debug.Log("The server could not load the player data.");
				ConnectionRefused();
				break;
			case NetStrings.AlreadyConnectedError:
				ConnectionRefused();
				if (actionAlreadyConnected != null)
				{
					actionAlreadyConnected();
				}
				break;
			case NetStrings.MaintenanceBreakOnConnect:
				ConnectionRefused();
				if (actionShowMaintenanceBreak != null)
				{
					actionShowMaintenanceBreak();
				}
				break;
			case NetStrings.MaintenanceBreak:
				AsynchronousClient.maintenanceStartTime = new System.DateTime(message[NetStrings.DateTime].int64Value);
				Debug.Log("Maintenance break starts at " + AsynchronousClient.maintenanceStartTime);
				if (actionShowMaintenanceBreak != null)
				{
					actionShowMaintenanceBreak();
				}
				else if (ControllerHelper.rootUI != null)
				{
					ControllerHelper.rootUI.OnOrOffMenu(typeof(MaintenanceBreakUI));
				}
				break;
			case NetStrings.DoDisconnect:
				ConnectionLost();
				break;
			case NetStrings.DoReconnect:
				// The world lives on another server: restart there and join the same world.
				AsynchronousClient.serverReconnectAddress = message[NetStrings.OwnerIPKey].stringValue;
				joinWorldOnConnect = currentWorld;
				ConnectionLost();
				break;
			case NetStrings.SyncTime:
				JalvovikTime.SetServerTime(message[NetStrings.Timestamp].int64Value);
				break;
			case NetStrings.Ping:
				break;

			// Main menu
			case NetStrings.GetActiveWorlds:
				if (actionMainMenuActiveWorlds != null) actionMainMenuActiveWorlds(message);
				break;
			case NetStrings.GetFavoriteWorld:
				if (actionMainMenuFavoritedWorlds != null) actionMainMenuFavoritedWorlds(message);
				break;
			case NetStrings.GetRecentWorlds:
				if (actionMainMenuRecentlyVisitedWorlds != null) actionMainMenuRecentlyVisitedWorlds(message);
				break;
			case NetStrings.MenuWorldLoadInfo:
				if (actionMainMenuUpdateLoadWorldInfo != null) actionMainMenuUpdateLoadWorldInfo(message);
				break;
			case NetStrings.RenamePlayer:
				HandleRenamePlayer(message);
				break;
			case NetStrings.BuyInventorySlots:
				if (actionBuyInventorySpace != null) actionBuyInventorySpace(message);
				break;
			case NetStrings.BuyItemPack:
				if (actionOnItemPackBought != null) actionOnItemPackBought(message);
				break;
			case NetStrings.GlobalMessage:
				// The answer to our own global message; another player's line carries the message.
				if (message.ContainsKey(NetStrings.GlobalMessageSendResult) && actionGlobalMessageSent != null)
				{
					actionGlobalMessageSent((GlobalMessageResult)message[NetStrings.GlobalMessageSendResult].int32Value);
				}
				break;
			case NetStrings.GetFriendList:
				HandleFriendList(message);
				break;
			// Friends: the answers to our requests and the others' requests and confirmations, shown
			// in the world's HUD.
			case NetStrings.AddFriend:
				if (ControllerHelper.rootUI != null) FriendsUI.FriendRequestHandled((FriendRequestResult)message[NetStrings.FriendRequestResult].int32Value);
				break;
			case NetStrings.ConfirmFriendRequest:
				if (ControllerHelper.rootUI != null) FriendsUI.FriendConfirmHandled((FriendConfirmResult)message[NetStrings.FriendConfirmResult].int32Value);
				break;
			case NetStrings.FriendRequested:
				if (ControllerHelper.rootUI != null) FriendsUI.FriendRequestReceived(GetUserId(message));
				break;
			case NetStrings.FriendConfirmed:
				if (ControllerHelper.rootUI != null) FriendsUI.FriendConfirmationReceived(GetUserId(message));
				break;
			case NetStrings.Achievement:
				HandleAchievement(message);
				break;
			case NetStrings.QueryAllActiveWorldRandomEvents:
				if (actionGotActiveWorldRandomEvents != null)
				{
					actionGotActiveWorldRandomEvents(message[NetStrings.ActiveWorldRandomEvents].int32ListValue.ConvertAll(type => (WorldRandomEventType)type).ToArray());
				}
				break;
			case NetStrings.GetLockRightsListPlayerDatas:
				if (actionGetOfflineLockPlayerDatas != null)
				{
					actionGetOfflineLockPlayerDatas(message[NetStrings.friendIDs].stringListValue.ToArray(), GetPlayerDatas(message, playerDatasKey));
				}
				break;
			case NetStrings.QueryPlayerInfo:
				HandleQueryPlayerInfo(message);
				break;
			case NetStrings.DropItem:
			case NetStrings.RemoveItemsFromInventory:
				// The server took the dropped or trashed items: they leave the inventory.
				CollectableData removedItems = new CollectableData((BSONObject)message[NetStrings.droppedItem]);
				StaticPlayer.playerData.RemoveItemsFromInventory(removedItems.GetInventoryKey(), removedItems.amount);
				break;
			case NetStrings.GiveGems:
				StaticPlayer.playerData.AddGems(message[NetStrings.Amount].int32Value);
				break;
			case NetStrings.RemoveGems:
				StaticPlayer.playerData.AddGems(-message[NetStrings.Amount].int32Value);
				break;
			case NetStrings.AdminGive:
				StaticPlayer.playerData.AddItemFromBSONBinary(message[NetStrings.adminAddItem].binaryValue);
				break;
			case NetStrings.AdminRemove:
				StaticPlayer.playerData.RemoveItemFromBSONBinary(message[NetStrings.adminRemoveItem].binaryValue);
				break;

			// Joining a world
			case NetStrings.TryToJoinToWorld:
				HandleTryToJoin(message);
				break;
			case NetStrings.GetWorld:
				HandleGetWorld(message);
				break;
			case NetStrings.RequestOtherPlayers:
				// Every player already in the world has come (AddNetworkPlayer); we are in.
				playerConnectionStatus = PlayerConnectionStatus.InRoom;
				OutgoingMessages.ReadyToPlay();
				ControllerHelper.worldController.LocalPlayerReadyToPlay();
				Debug.Log("In world " + currentWorld);
				break;

			// Other players
			case NetStrings.AddNetworkPlayer:
				NetworkPlayers.AddNewNetworkPlayer(message, playerPrefab);
				break;
			case NetStrings.PlayerLeft:
				NetworkPlayers.PlayerLeft(GetUserId(message));
				break;
			case NetStrings.MyPos:
				NetworkPlayers.HandlePositionMessage(GetUserId(message),
					PlayerBsonHelper.ParseVector3PosFromPlayerBSON(message),
					PlayerBsonHelper.GetAnimationFromPlayerBSON(message),
					PlayerBsonHelper.GetDirectionFromPlayerBSON(message),
					PlayerBsonHelper.GetTeleportFromPlayerBSON(message));
				break;
			case NetStrings.PlayPlayerAudio:
				NetworkPlayers.HandleAudioMessage(GetUserId(message),
					message[PlayerBsonHelper.audioTypeKey].int32Value, message[PlayerBsonHelper.audioBlockTypeKey].int32Value);
				break;
			case NetStrings.WearableChange:
				NetworkPlayers.PlayerChangedWearable(GetUserId(message),
					(AnimationHotSpots)message[PlayerBsonHelper.hotSpotIndexKey].int32Value,
					(World.BlockType)message[PlayerBsonHelper.hotSpotBlockTypeKey].int32Value);
				break;
			case NetStrings.WeaponChange:
				NetworkPlayers.PlayerChangedWeapon(GetUserId(message),
					(AnimationHotSpots)message[PlayerBsonHelper.hotSpotIndexKey].int32Value,
					(World.BlockType)message[PlayerBsonHelper.hotSpotBlockTypeKey].int32Value);
				break;
			case NetStrings.ChangeDefaultFace:
				NetworkPlayers.DefaultFaceChange(GetUserId(message), EnumTools.GetAnimationNamesFromBSON(message));
				break;
			case NetStrings.ShowFaceAnimation:
				NetworkPlayers.ShowFaceAnimation(GetUserId(message), EnumTools.GetAnimationNamesFromBSON(message));
				break;
			case NetStrings.PlayerStatusIconUpdate:
				NetworkPlayers.ChangeStatusIcon(GetUserId(message), message[NetStrings.StatusIcon].int32Value);
				break;
			case NetStrings.PlayerActivateOutPortal:
				NetworkPlayers.ActivateOutPortal(GetUserId(message), Vector2i.GetFromBSON(message));
				break;
			case NetStrings.PlayerActivateInPortal:
				NetworkPlayers.ActivateInPortal(GetUserId(message), Vector2i.GetFromBSON(message));
				break;
			case NetStrings.ResurrectPlayer:
				NetworkPlayers.ResurrectPlayer(GetUserId(message), Vector2i.GetFromBSON(message));
				break;
			case NetStrings.ChangeBackground:
				HandleChangeBackground(message);
				break;
			case NetStrings.PlayerInfoUpdate:
				NetworkPlayers.ChangeGender(GetUserId(message), (PlayerData.Gender)message[NetStrings.PlayerInfoGenderKey].int32Value);
				NetworkPlayers.ChangeCountryCode(GetUserId(message), (short)message[NetStrings.PlayerInfoCountryCodeKey].int32Value);
				NetworkPlayers.ChangeSkinColorIndex(GetUserId(message), message[NetStrings.SkinColorIndex].int32Value);
				break;
			case NetStrings.OtherPlayerExperienceLevelUpdate:
				NetworkPlayers.UpdateExperienceLevel(GetUserId(message), message[NetStrings.XPLevelIDKey].int32Value);
				break;
			case NetStrings.AdminSetEditMode:
				NetworkPlayers.AdminEditModeChanged(GetUserId(message), message[NetStrings.AdminSetEditModeValue].boolValue);
				break;
			case NetStrings.AdminSetGoThroughDoorsMode:
				NetworkPlayers.AdminGoThroughDoorsModeChanged(GetUserId(message), message[NetStrings.AdminSetGoThroughDoorsModeValue].boolValue);
				break;
			case NetStrings.HitOtherPlayer:
				// Someone punched someone: show the swing and the one taking the hit (ours takes it itself).
				NetworkPlayers.DoHitAnimation(GetUserId(message), Vector2i.GetFromBSON(message));
				if (message[NetStrings.TargetUserID].stringValue == StaticPlayer.playerData.playerId)
				{
					HandleHitOnLocalPlayer(GetUserId(message));
				}
				else
				{
					NetworkPlayers.DoTakeHitFromOtherPlayer(message[NetStrings.TargetUserID].stringValue, GetUserId(message), true);
				}
				break;
			case NetStrings.GotHitOtherPlayer:
				NetworkPlayers.DoGotHitFromOtherPlayer(GetUserId(message));
				break;
			case NetStrings.UserDead:
				HandleUserDead(message);
				break;
			case NetStrings.RespawnPlayer:
				// Our player died: the server says where it comes back.
				ControllerHelper.worldController.player.AllowResurrect(Vector2i.GetFromBSON(message));
				break;
			case NetStrings.PlayerDeathByCollider:
				NetworkPlayers.PlayerDied(GetUserId(message), ControllerHelper.worldController.world.GetBlockType(Vector2i.GetFromBSON(message)));
				break;
			// An admin's tools: the player killed (the server then lets ours come back), we are
			// summoned to where the admin stands.
			case NetStrings.AdminKillPlayer:
				if (IsFromLocalPlayer(message))
				{
					ControllerHelper.worldController.player.KillPlayer(World.BlockType.None);
				}
				else
				{
					NetworkPlayers.PlayerDied(GetUserId(message), World.BlockType.None);
				}
				break;
			case NetStrings.WarpPlayer:
				ControllerHelper.worldController.player.WarpPlayer(new Vector3((float)message["PlayerPosX"].doubleValue,
					(float)message["PlayerPosY"].doubleValue, ControllerHelper.worldController.player.transform.position.z));
				break;
			// The answer to an expression bought with gems (ExpressionBuyUI waits for it).
			case "BuyExpression":
				if (OnExpressionBuy != null) OnExpressionBuy(message);
				break;
			// The players' reports an admin asked for, and where a reported player is.
			case "QueryReportsByAdmin":
				if (playerReportsUpdate != null) playerReportsUpdate(message["Reports"].stringValue);
				break;
			case "QueryPlayerLocationByAdmin":
				if (playerLocationUpdate != null) playerLocationUpdate(message[NetStrings.LocationStatus].stringValue);
				break;

			// Blocks, collectables and world items
			case NetStrings.SetBlock:
			case NetStrings.SetBlockBackground:
			case NetStrings.SetBlockWater:
				HandleSetBlock(messageId, message);
				break;
			case NetStrings.HitBlock:
			case NetStrings.HitBlockBackground:
			case NetStrings.HitBlockWater:
				HandleHitBlock(messageId, message);
				break;
			case NetStrings.SetSeed:
				HandleSetSeed(message);
				break;
			case NetStrings.DestroyBlockKey:
				HandleDestroyBlock(message);
				break;
			case NetStrings.NewCollectable:
				HandleNewCollectable(message);
				break;
			case NetStrings.CollectedCollectable:
			case NetStrings.RemoveCollectable:
				HandleRemoveCollectable(messageId, message);
				break;
			case NetStrings.TryToSecureWorldItemForEditing:
				if (actionManagedToLockWorldItemForEditing != null)
				{
					actionManagedToLockWorldItemForEditing(message[NetStrings.Success].boolValue);
				}
				break;
			case NetStrings.WorldItemUpdate:
				HandleWorldItemUpdate(message);
				break;
			case NetStrings.ChangeWorldMusic:
				// Another player changed the world's music.
				ControllerHelper.worldController.world.musicIndex = message[NetStrings.musicIndex].int32Value;
				ControllerHelper.audioManager.PlayMusic(ControllerHelper.worldController.world.musicIndex);
				break;
			case "CompressWorldLock":
			case "DeCompressWorldLock":
				HandleWorldLockConversion(messageId, message);
				break;

			// Trade and daily bonus
			case NetStrings.Trade:
				TradeUIUtility.HandleTradeMessage(message);
				break;
			case NetStrings.RollDailyBonus:
				DailyBonusUI.HandleRolledBonus(message);
				break;

			// Crafting, conversion, familiars and quests (NetworkClient.Crafting.cs)
			case "CraftBlueprint":
				if (actionBlueprintItemCrafted != null) actionBlueprintItemCrafted(message);
				break;
			case "ConvertItems":
			case "ConvertShards":
				if (actionShardsConverted != null) actionShardsConverted(message);
				break;
			case "CraftFAMFood":
			case "CollectFAMFood":
			case "InstantBuyFAMFood":
				HandleFAMFoodMachineReply(messageId, message);
				break;
			case "SkipWaitingTime":
				HandleSkipWaitingTime(message);
				break;
			case "StartFamiliarEvolve":
			case "CollectFamiliarFromEvolverator":
				HandleEvolveratorReply(messageId, message);
				break;
			case "FamiliarFeed":
			case "FamiliarRename":
				HandleFamiliarReply(messageId, message);
				break;
			case "GetInventoryData":
				HandleInventoryData(message);
				break;
			case "CompleteQuestPhase":
				HandleQuestPhaseCompleted(message);
				break;
			case "GetDailyQuest":
			case "DiscardDailyQuest":
				HandleDailyQuestSlot(message);
				break;

			// AI enemies: our own hits were shown when we made them
			case NetStrings.AI:
				HandleAIPacket(message);
				break;
			case NetStrings.HitAIEnemy:
				if (!IsFromLocalPlayer(message))
				{
					AIEnemies.DoGotHitFromPlayer(message[NetStrings.AIEnemyID].int32Value, EnumTools.GetTopArmBlockTypeFromBSON(message));
				}
				break;

			// Mini-games and score boards: a solved puzzle's answer carries the prize's key
			case NetStrings.StartMiniGame:
				ArchaeologyGameUI.StartGame(message);
				break;
			case NetStrings.MiniGameAction:
				if (message.ContainsKey(NetStrings.InventoryKey))
				{
					ArchaeologyGameUI.CompleteGame(message);
				}
				else
				{
					ArchaeologyGameUI.HandleGameActionResponse(message);
				}
				break;
			case NetStrings.StopMiniGame:
				ArchaeologyGameUI.StopGame(message);
				break;
			case NetStrings.GetScoreBoardData:
				if (actionGetScoreBoardPlayerDatas != null)
				{
					actionGetScoreBoardPlayerDatas(message[NetStrings.ScoreBoardIDs].stringListValue.ToArray(), message[NetStrings.ScoreBoardNames].stringListValue.ToArray(), GetPlayerDatas(message, playerDatasKey));
				}
				break;
			case NetStrings.GetBattleScoreBoardData:
				if (actionGetBattleScoreBoardPlayerDatas != null)
				{
					actionGetBattleScoreBoardPlayerDatas(message[NetStrings.ScoreBoardIDs].stringListValue.ToArray(), message[NetStrings.BattleKills].int32ListValue.ToArray(), message[NetStrings.BattleDeaths].int32ListValue.ToArray());
				}
				break;

			// World random events, challenges and races (NetworkClient.Events.cs)
			case "WorldRandomEvent":
				HandleWorldRandomEvent(message);
				break;
			case "EventGiftBoxAccessed":
				HandleEventGiftBoxAccessed(message);
				break;
			case NetStrings.HitAir:
				HandleHitAir(message);
				break;
			case "HalloweenTowerNotification":
			case "NetherWorldNotification":
				HandleChallengeNotification(messageId, message);
				break;
			case "NetherWorldData":
				HandleNetherWorldData(message);
				break;
			case "NetherWorldEvent":
				HandleNetherWorldEvent(message);
				break;
			case "NetherWorldEnd":
				HandleNetherWorldEnd(message);
				break;
			case "RaceFinished":
				HandleRaceFinished(message);
				break;
			case "ShowTimedSignMessage":
				HandleTimedSignMessage(message);
				break;

			default:
				Debug.Log("Unhandled message from server: " + messageId);
				break;
		}
	}

	private static string GetUserId(BSONObject message)
	{
		return message[NetStrings.UserID].stringValue;
	}

	private static bool IsFromLocalPlayer(BSONObject message)
	{
		return message.ContainsKey(NetStrings.UserID) && StaticPlayer.playerData != null
			&& GetUserId(message) == StaticPlayer.playerData.playerId;
	}

	// Player data lists travel as arrays of PlayerData BSON bytes.
	private static PlayerData[] GetPlayerDatas(BSONObject message, string key)
	{
		if (!message.ContainsKey(key))
		{
			return null;
		}
		BSONArray array = (BSONArray)message[key];
		PlayerData[] playerDatas = new PlayerData[array.Count];
		for (int i = 0; i < array.Count; i++)
		{
			playerDatas[i] = new PlayerData(array[i].binaryValue);
		}
		return playerDatas;
	}

	#region Menus

	private void HandleRenamePlayer(BSONObject message)
	{
		if (message.ContainsKey(NetStrings.Success) && message[NetStrings.Success].boolValue)
		{
			StaticPlayer.playerName = message[NetStrings.Username].stringValue;
			StaticPlayer.theRealPlayername = StaticPlayer.playerName;
		}
		if (actionMainMenuRenameSucceed != null)
		{
			actionMainMenuRenameSucceed(message);
		}
	}

	// An achievement message carries one of these keys.
	private static void HandleAchievement(BSONObject message)
	{
		if (message.ContainsKey(NetStrings.AchievementProgressUpdate))
		{
			AchievementUtility.UpdateAchievementProgress(message);
		}
		else if (message.ContainsKey(NetStrings.AchievementLevelComplete))
		{
			AchievementUtility.SetAchievementLevel(message);
		}
		else if (message.ContainsKey(NetStrings.AchievementRewardClaimed))
		{
			AchievementUtility.GiveAchievementReward(message);
		}
		else if (message.ContainsKey(NetStrings.AchievementFailure))
		{
			AchievementUtility.HandleAchievementFailure(message);
		}
	}

	private void HandleFriendList(BSONObject message)
	{
		if (actionGetFriendList == null)
		{
			return;
		}
		actionGetFriendList(
			message[NetStrings.FriendRequestNames].stringListValue.ToArray(),
			message[NetStrings.FriendRequests].stringListValue.ToArray(),
			message[NetStrings.friends].stringListValue.ToArray(),
			message[NetStrings.friendIDs].stringListValue.ToArray(),
			message[NetStrings.FriendLocations].stringListValue.ToArray(),
			GetPlayerDatas(message, NetStrings.friendRequestPlayerDatas),
			GetPlayerDatas(message, NetStrings.friendPlayerDatas));
	}

	private void HandleQueryPlayerInfo(BSONObject message)
	{
		if (playerInfoUpdate == null)
		{
			return;
		}
		List<List<string>> values = new List<List<string>>();
		string[] keys = { NetStrings.QueryResult, NetStrings.QueryResult1, NetStrings.QueryResult2, NetStrings.QueryResult3, NetStrings.QueryResult4 };
		for (int i = 0; i < keys.Length && message.ContainsKey(keys[i]); i++)
		{
			values.Add(message[keys[i]].stringListValue);
		}
		playerInfoUpdate(values);
	}

	#endregion

	#region World

	private void HandleTryToJoin(BSONObject message)
	{
		WorldJoinResult result = (WorldJoinResult)message[NetStrings.JoinResponse].int32Value;
		Debug.Log("Join world " + message[NetStrings.WorldKey].stringValue + ": " + result);

		if (result == WorldJoinResult.Ok)
		{
			if (tryToJoinSuccess != null)
			{
				tryToJoinSuccess(result);
			}
		}
		else if (tryToJoinFailed != null)
		{
			tryToJoinFailed(result);
		}
	}

	// The world comes as its BSON document (World.GetEverythingAsBSON's format); the world scene is
	// then built from it and the players already there are asked for.
	private void HandleGetWorld(BSONObject message)
	{
		WorldController worldController = ControllerHelper.worldController;
		if (worldController == null)
		{
			return;
		}

		BSONObject worldBson = SimpleBSON.Load(message[NetStrings.WorldKey].binaryValue);
		worldController.world.SetWorldFromBSON(worldBson);
		currentWorld = worldController.world.worldName;
		AsynchronousClient.serverReconnectAddress = null;
		// The world's events are told as it is entered.
		worldRandomEvents.Clear();
		spirits.Clear();
		WorldRandomEventData.ForceAnyEventsRunningStatus(false);

		GameObject chatClientObject = GameObject.Find("ChatClient");
		if (chatClientObject != null)
		{
			currentChatClient = chatClientObject.GetComponent<ChatClient>();
		}

		Debug.Log("World " + currentWorld + " received (" + worldController.world.worldSizeX + "x" + worldController.world.worldSizeY + ")");
		worldController.ReInit();
	}

	private void HandleChangeBackground(BSONObject message)
	{
		World.LayerBackgroundType backgroundType = EnumTools.GetBackgroundTypeFromBSON(message);
		ControllerHelper.worldController.ChangeBackground(backgroundType);
		if (!IsFromLocalPlayer(message))
		{
			NetworkPlayers.DoChangeBackgroundAnimation(GetUserId(message), backgroundType);
		}
	}

	// A block set by anyone, our own included: our own was drawn as a waiting block until now.
	private void HandleSetBlock(string messageId, BSONObject message)
	{
		WorldController worldController = ControllerHelper.worldController;
		Vector2i mapPoint = Vector2i.GetFromBSON(message);
		World.BlockType blockType = EnumTools.GetBlockTypeFromBSON(message);

		switch (messageId)
		{
			case NetStrings.SetBlock:
				worldController.world.SetIsWaitingForBlock(false, mapPoint, -1, false);
				worldController.RemoteSetBlock(blockType, mapPoint);
				break;
			case NetStrings.SetBlockBackground:
				worldController.world.SetIsWaitingForBackground(false, mapPoint, -1);
				worldController.RemoteSetBlockBackground(blockType, mapPoint);
				break;
			case NetStrings.SetBlockWater:
				worldController.world.SetIsWaitingWater(false, mapPoint, -1);
				worldController.RemoteSetBlockWater(blockType, mapPoint);
				break;
		}
	}

	// Our own hits were played when we made them; the others' are played here.
	private void HandleHitBlock(string messageId, BSONObject message)
	{
		if (IsFromLocalPlayer(message))
		{
			return;
		}

		WorldController worldController = ControllerHelper.worldController;
		Vector2i mapPoint = Vector2i.GetFromBSON(message);
		World.BlockType topArmBlockType = EnumTools.GetTopArmBlockTypeFromBSON(message);
		System.DateTime hitTime = new System.DateTime(message[NetStrings.Timestamp].int64Value);

		switch (messageId)
		{
			case NetStrings.HitBlock:
				worldController.RemoteMineBlock(mapPoint, topArmBlockType, GetUserId(message), hitTime);
				break;
			case NetStrings.HitBlockBackground:
				worldController.RemoteMineBlockBackground(mapPoint, topArmBlockType, GetUserId(message), hitTime);
				break;
			case NetStrings.HitBlockWater:
				worldController.RemoteMineBlockWater(mapPoint, topArmBlockType, GetUserId(message), hitTime);
				break;
		}
	}

	// A seed planted by anyone, our own included (a waiting tree until now), or crossbred with the
	// one already there: the message holds the seed (SeedData's keys), which grows into a tree.
	private void HandleSetSeed(BSONObject message)
	{
		WorldController worldController = ControllerHelper.worldController;
		SeedData seedData = new SeedData(message);
		worldController.world.PlantSeed(seedData);
		worldController.ChangeBlock(World.BlockType.Tree, seedData.position, true, false, 0f);
		worldController.SetupOrResetupVisualTree(seedData.position, seedData.blockType, seedData, true);
	}

	// The last hit broke the block (ours or another player's): it goes from its layer, which its
	// type tells.
	private void HandleDestroyBlock(BSONObject message)
	{
		WorldController worldController = ControllerHelper.worldController;
		Vector2i mapPoint = Vector2i.GetFromBSON(message);
		World.BlockType blockType = (World.BlockType)message[NetStrings.DestroyBlockBlockType].int32Value;
		bool isLocal = message[NetStrings.DestroyBLockIsLocal].boolValue;

		switch (ConfigData.GetBlockTypeInventoryItemType(blockType))
		{
			case PlayerData.InventoryItemType.BlockBackground:
				worldController.DestroyBlock(mapPoint, worldController.world.SetBlockBackground, worldController.ChangeBlockBackground, blockType, isLocal);
				break;
			case PlayerData.InventoryItemType.BlockWater:
				worldController.DestroyBlock(mapPoint, worldController.world.SetBlockWater, worldController.ChangeBlockWater, blockType, isLocal);
				break;
			default:
				worldController.DestroyBlock(mapPoint, worldController.world.SetBlock, worldController.ChangeBlock, blockType, isLocal);
				break;
		}
	}

	// A collectable's fields come in the message itself (CollectableData's BSON keys).
	private void HandleNewCollectable(BSONObject message)
	{
		CollectableData collectableData = new CollectableData(message);
		ControllerHelper.worldController.world.collectables.Add(collectableData);
		ControllerHelper.worldController.DoCollectableBlock(collectableData);
	}

	// CollectedCollectable goes to the one who picked it up (into the inventory); RemoveCollectable
	// to everyone else in the world.
	private void HandleRemoveCollectable(string messageId, BSONObject message)
	{
		WorldController worldController = ControllerHelper.worldController;

		if (messageId == NetStrings.CollectedCollectable)
		{
			worldController.player.ActualCollectedItem(new CollectableData(message));
		}
		else
		{
			int collectableId = CollectableData.GetCollectableIdFromBSON(message);
			worldController.world.RemoveCollectableIfPossible(collectableId);
			worldController.RemoveCollectable(collectableId, false);
		}
	}

	// A lock conversion made: what it took leaves the inventory and the lock made comes in, then
	// the conversion screen plays it. A refused one only ends the wait.
	private void HandleWorldLockConversion(string messageId, BSONObject message)
	{
		if (!message[NetStrings.Success].boolValue)
		{
			Debug.Log("Lock conversion refused: " + messageId);
			LoadingScreenController.HideLoading();
			return;
		}
		StaticPlayer.playerData.RemoveItemFromBSONBinary(message[NetStrings.adminRemoveItem].binaryValue);
		StaticPlayer.playerData.AddItemFromBSONBinary(message[NetStrings.adminAddItem].binaryValue);
		System.Action<BSONObject> conversionDone = messageId == "CompressWorldLock" ? OnWorldLockCompressMessage : OnWorldLockDeCompressMessage;
		if (conversionDone != null)
		{
			conversionDone(message);
		}
	}

	private void HandleWorldItemUpdate(BSONObject message)
	{
		Vector2i mapPoint = Vector2i.GetFromBSON(message);
		BSONObject worldItemBson = (BSONObject)message[NetStrings.WorldItemBase];
		WorldItemBase worldItemBase = ControllerHelper.worldController.world.GetWorldItemData(mapPoint);
		if (worldItemBase != null)
		{
			bool wasBattleOn = ControllerHelper.worldController.world.IsBattleOn(mapPoint);
			worldItemBase.SetViaBSON(worldItemBson);
			if (ControllerHelper.worldController.world.IsBattleOn(mapPoint) != wasBattleOn)
			{
				BattleTurned(!wasBattleOn);
			}
		}
	}

	#endregion
}
