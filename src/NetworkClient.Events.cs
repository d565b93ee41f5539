/*
 * What the server tells of the world's events, challenges, battles and races. A world random event
 * starting shows its message (the halloween tower's data becomes the HUD's event data, the halloween
 * spirits fly their path, and a punch in the air hits one there) and ending shows the player's
 * results: the tower's challenge results, or the event's reward. The halloween tower's and the nether world's banners, the nether round's data,
 * what happens in it and its end (counted and recorded); a gift box opened in an event. In a battle a
 * hit on our player is taken and told back, another's hit is shown, and a kill shows on the HUD; a
 * race's end updates the world's score board and shows it to the racer; a timed sign message.
 */
using System.Collections.Generic;
using Kernys.Bson;
using UnityEngine;
using BasicTypes;

public partial class NetworkClient
{
	private static readonly string eventDataKey = "EventData";
	private static readonly string modeKey = "Mode";
	private static readonly string waitTimeKey = "WaitTime";
	private static readonly string eventTypeKey = "EventType";
	private static readonly string totalKey = "Total";
	private static readonly string killerKey = "KillerUserID";
	private static readonly string secondsKey = "Seconds";

	// The world random events as the server last told them: running, or when they come next.
	public List<WorldRandomEventData> worldRandomEvents = new List<WorldRandomEventData>();
	private readonly List<Spirit> spirits = new List<Spirit>();
	private readonly List<Component> setUpNotifications = new List<Component>();

	private void HandleWorldRandomEvent(BSONObject message)
	{
		WorldRandomEventData eventData = new WorldRandomEventData(message);
		WorldRandomEventType eventType = eventData.GetEventType();
		worldRandomEvents.RemoveAll(known => known.GetEventType() == eventType);
		worldRandomEvents.Add(eventData);
		WorldRandomEventData.UpdateAnyEventsRunningStatus(worldRandomEvents);
		OutgoingMessages.QueryAllActiveWorldRandomEvents();
		GameplayUI gameplayUI = ControllerHelper.gameplayUI;
		if (gameplayUI == null)
		{
			return;
		}

		if (eventData.IsRunning())
		{
			List<int> data = message[eventDataKey].int32ListValue;
			gameplayUI.worldRandomEventClientCustomData = null;
			if (eventType == WorldRandomEventType.HalloweenTower)
			{
				gameplayUI.worldRandomEventClientCustomData = new HalloweenTowerClientCustomData();
				gameplayUI.worldRandomEventClientCustomData.InitializeEventData(data);
			}
			else if (eventType == WorldRandomEventType.HalloweenSpirits && data.Count > 0)
			{
				AddSpirit(eventType, data);
			}
			WorldRandomEventMessageUI.SetupWorldRandomEventMessageUI(eventType, null, TextManager.GetText("A world event has started!"),
				WorldRandomEventSpriteLoader.LoadEventStartSprites(eventType));
			ShowMenu(typeof(WorldRandomEventMessageUI));
			return;
		}

		foreach (Spirit spirit in spirits)
		{
			spirit.DoDestroyParticle(false);
			spirit.Destroy();
		}
		spirits.Clear();
		if (gameplayUI.worldRandomEventClientCustomData != null)
		{
			// One who got to the top has seen the results at its last gift box.
			if (!message[NetStrings.Success].boolValue)
			{
				gameplayUI.StartCoroutine(gameplayUI.ShowResultsUI(true));
			}
		}
		else if (message.ContainsKey(NetStrings.InventoryKey))
		{
			PlayerData.InventoryKey reward = GetInventoryKey(message);
			int amount = message[NetStrings.Amount].int32Value;
			StaticPlayer.playerData.AddItemToInventory(reward, (short)amount);
			WorldRandomEventRewardClaimUI.SetupValues(WorldRandomEventRewardClaimUI.ClaimPopupType.Claim, eventType, reward, TextManager.GetText("Event completed!"),
				TextManager.GetText("You got"), "x" + amount, rewardAmount: amount, actionButtonText: TextManager.GetText("Claim"));
			ShowMenu(typeof(WorldRandomEventRewardClaimUI));
		}
	}

	// A spirit (the world controller's prefab: a parent that moves and the spirit's sprite in it)
	// flying the path of map points.
	private void AddSpirit(WorldRandomEventType eventType, List<int> path)
	{
		List<Vector2i> mapPoints = new List<Vector2i>();
		for (int i = 0; i + 1 < path.Count; i += 2)
		{
			mapPoints.Add(new Vector2i(path[i], path[i + 1]));
		}
		GameObject spiritObject = Instantiate(ControllerHelper.worldController.spiritPrefab, ControllerHelper.worldController.ConvertMapPointToWorldPoint(mapPoints[0]), Quaternion.identity);
		Spirit spirit = spiritObject.GetComponentInChildren<Spirit>();
		spirit.MyStart(eventType);
		spirit.UpdateTargetPosition(mapPoints);
		spirits.Add(spirit);
	}

	// A punch in the air while an event runs (ours too): an event spirit at that map point takes it.
	private void HandleHitAir(BSONObject message)
	{
		Vector2i mapPoint = Vector2i.GetFromBSON(message);
		foreach (Spirit spirit in spirits)
		{
			if (spirit.GetCurrentMapPoint() == mapPoint)
			{
				spirit.DoTakeHitEffect(EnumTools.GetTopArmBlockTypeFromBSON(message));
			}
		}
	}

	private static void ShowMenu(System.Type menu)
	{
		BaseMenuUI shown = ControllerHelper.rootUI.GetMenufromCache(menu);
		if (shown == null || shown.GetTweenState() == MenuTweenState.Hidden)
		{
			ControllerHelper.rootUI.OnOrOffMenu(menu);
		}
	}

	// A gift box opened in an event: its items come into the inventory and count for the event.
	private void HandleEventGiftBoxAccessed(BSONObject message)
	{
		CollectableData items = new CollectableData(message);
		Vector2i mapPoint = Vector2i.GetFromBSON(message);
		StaticPlayer.playerData.AddItemToInventory(items.GetInventoryKey(), items.amount);
		GameplayUI gameplayUI = ControllerHelper.gameplayUI;
		if (gameplayUI.worldRandomEventClientCustomData != null)
		{
			gameplayUI.worldRandomEventClientCustomData.EventGiftBoxAccessed(mapPoint, items);
		}
		if (gameplayUI.worldClientSpecialData != null)
		{
			gameplayUI.worldClientSpecialData.EventGiftBoxAccessed(mapPoint, items);
		}
	}

	// A challenge's banner: the halloween tower's or the nether world's, shown again with the new
	// values when it is up.
	private void HandleChallengeNotification(string messageId, BSONObject message)
	{
		HalloweenTowerNotificationUI.ChallengeNotificationType mode = (HalloweenTowerNotificationUI.ChallengeNotificationType)message[modeKey].int32Value;
		float waitTime = (float)message[waitTimeKey].doubleValue;
		bool tower = messageId == "HalloweenTowerNotification";
		if (tower)
		{
			HalloweenTowerNotificationUI.SetHalloweenNotificationUIValues(mode, waitTime);
		}
		else
		{
			NetherWorldNotificationUI.SetNetherWorldNotificationUIValues(mode, waitTime);
		}
		System.Type menu = tower ? typeof(HalloweenTowerNotificationUI) : typeof(NetherWorldNotificationUI);
		BaseMenuUI shown = ControllerHelper.rootUI.GetMenufromCache(menu);
		if (shown != null && shown.GetTweenState() == MenuTweenState.Visible)
		{
			shown.StartCoroutine(tower ? ((HalloweenTowerNotificationUI)shown).HideAndShow(waitTime) : ((NetherWorldNotificationUI)shown).HideAndShow(waitTime));
			return;
		}
		ShowMenu(menu);
	}

	private void HandleNetherWorldData(BSONObject message)
	{
		NetherWorldClientSpecialData data = new NetherWorldClientSpecialData();
		data.InitializeEventData(message[eventDataKey].int32ListValue);
		ControllerHelper.gameplayUI.worldClientSpecialData = data;
		UnityAnalyticsHelper.TrackNetherStart();
	}

	// A player's kill, death, treasure or key in the nether round (a death that leaves no life is
	// the player's elimination), counted and shown on the HUD.
	private void HandleNetherWorldEvent(BSONObject message)
	{
		NetherWorldClientSpecialData data = (NetherWorldClientSpecialData)ControllerHelper.gameplayUI.worldClientSpecialData;
		string userId = GetUserId(message);
		bool local = userId == StaticPlayer.playerData.playerId;
		NetherWorldNotification.EventInfo info = new NetherWorldNotification.EventInfo(local ? StaticPlayer.theRealPlayername : NetworkPlayers.GetNameWithId(userId),
			local ? StaticPlayer.playerData : NetworkPlayers.GetNetworkPlayerData(userId));
		int amount = message[NetStrings.Amount].int32Value;
		int total = message[totalKey].int32Value;
		switch ((NetherWorldNotification.EventInfo.EventType)message[eventTypeKey].int32Value)
		{
			case NetherWorldNotification.EventInfo.EventType.Kill:
				data.AddPlayerKill(userId);
				info.SetupAsKill(amount, total);
				break;
			case NetherWorldNotification.EventInfo.EventType.Elimination:
				data.AddPlayerDeath(userId);
				if (data.GetPlayerLivesLeft(userId) > 0)
				{
					return;
				}
				info.SetupAsElimination();
				break;
			case NetherWorldNotification.EventInfo.EventType.Treasure:
				data.SetGemAmountTotal(data.GetTotalGemsCollected() + amount);
				info.SetupAsTreasureFound(amount);
				break;
			case NetherWorldNotification.EventInfo.EventType.Key:
				data.SetKeysCollected(amount, total);
				info.SetupAsKeyFound(amount, total);
				break;
			case NetherWorldNotification.EventInfo.EventType.Complete:
				data.EventPlayerComplete(userId);
				info.SetupAsPlayerComplete();
				break;
		}
		HudNotification<NetherWorldNotification>(notification => notification.Setup()).ShowWhenPossible(info);
	}

	// The round is over: recorded with the gems and the crystals the player got.
	private void HandleNetherWorldEnd(BSONObject message)
	{
		NetherWorldClientSpecialData data = (NetherWorldClientSpecialData)ControllerHelper.gameplayUI.worldClientSpecialData;
		bool survived = message[NetStrings.Success].boolValue;
		UnityAnalyticsHelper.TrackNetherEnd(survived, data.GetTotalGemsCollected(), data.GetCrystalsCollected());
		if (survived)
		{
			UnityAnalyticsHelper.TrackNetherEndSuccess(data.GetTotalGemsCollected(), data.GetCrystalsCollected());
		}
		else
		{
			UnityAnalyticsHelper.TrackNetherEndFail(data.GetCrystalsCollected());
		}
	}

	// A notification of the HUD, set up the first time this HUD shows it.
	private T HudNotification<T>(System.Action<T> setup) where T : Component
	{
		T notification = ControllerHelper.gameplayUI.GetComponentInChildren<T>(true);
		if (!setUpNotifications.Contains(notification))
		{
			setUpNotifications.Add(notification);
			setup(notification);
		}
		return notification;
	}

	// Another player's hit on ours: ours takes it and tells the server.
	private void HandleHitOnLocalPlayer(string strikerId)
	{
		Player player = ControllerHelper.worldController.player;
		if (!player.IsPlayerDead())
		{
			player.TakeHitFromOtherPlayer(strikerId, true, true);
			OutgoingMessages.SendGotHitOtherPlayerMessage(strikerId);
		}
	}

	// A battle's kill: the one killed dies, and the killer and the one killed see who it was.
	private void HandleUserDead(BSONObject message)
	{
		string deadId = GetUserId(message);
		string killerId = message[killerKey].stringValue;
		string localId = StaticPlayer.playerData.playerId;
		if (deadId == localId)
		{
			ControllerHelper.worldController.player.KillPlayer(World.BlockType.None);
		}
		else
		{
			NetworkPlayers.PlayerDied(deadId, World.BlockType.None);
		}
		if (deadId == localId || killerId == localId)
		{
			string otherId = deadId == localId ? killerId : deadId;
			HudNotification<BattleKillNotification>(notification => notification.Setup()).ShowWhenPossible(
				new BattleKillNotification.KillInfo(killerId == localId, NetworkPlayers.GetNameWithId(otherId), NetworkPlayers.GetNetworkPlayerData(otherId)));
		}
	}

	// The battle went on or off where a lock rules; at its end its results show.
	private void BattleTurned(bool on)
	{
		HudNotification<BattleOnOffNotification>(notification => notification.Setup()).ShowWhenPossible(on);
		if (!on)
		{
			ShowMenu(typeof(BattleScoreBoardResultsUI));
		}
	}

	// A race ended: the world's score board has the results; the racer sees it.
	private void HandleRaceFinished(BSONObject message)
	{
		ControllerHelper.worldController.world.SetRaceScoresFromBSON(message);
		if (!IsFromLocalPlayer(message))
		{
			return;
		}
		ScoreBoardResultsUI.UpdateLocalBestTime(message[World.raceTimeKey].doubleValue);
		ScoreBoardResultsUI.SetScoreBoardResultsUIValues(Vector2i.GetFromBSON(message));
		ShowMenu(typeof(ScoreBoardResultsUI));
		ScoreBoardResultsUI.UpdateScores();
	}

	private void HandleTimedSignMessage(BSONObject message)
	{
		ControllerHelper.worldController.ShowRemoteTimedSignMessage(Vector2i.GetFromBSON(message), (float)message[secondsKey].doubleValue);
	}
}
