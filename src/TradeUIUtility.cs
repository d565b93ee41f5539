/*
 * The trade flow of the local player with one partner, over OutgoingMessages' Trade commands and the
 * server's Trade messages (HandleTradeMessage, by their TradeCommand).
 *
 * RequestTrade asks a player (AskTrade, AskWorldTrade for a world lock) and opens the trade overlay
 * waiting for that player. A request from another player (AskTrade) is answered with
 * TradeRequestReply, whether we can trade now, and when we can, it waits on a trade bubble over that
 * player: its button accepts (AcceptTrade: AcceptTradeRequest, and the overlay opens), its timeout
 * cancels. StartTrade tells both traders that the trade is on: the accept buttons open up. From then
 * on the overlay sends the items (UpdateTrade) and the locks (LockTradeItems), and each
 * TradeStatusUpdate shows the partner's items and locks; when both sides are locked the confirmation
 * opens, ConfirmTrade commits, and the partner's commit shows there. CompletedTrade moves the items
 * between the inventories and closes the trade; TradeInventoriesWouldBeInvalid shows why the trade
 * cannot be done and unlocks it. CancelTrade ends the trade (or only takes back our acceptance), and
 * the partner's CancelTrade, a refused request or the partner leaving the world end it here too.
 */
using System.Collections.Generic;
using Kernys.Bson;
using UnityEngine;

public static class TradeUIUtility
{
	// The player we trade with (or wait for), and the player whose request waits on a bubble.
	private static string partnerId = string.Empty;
	private static string requesterId = string.Empty;
	private static bool requestIsWorldTrade = false;

	public static void RequestTrade(string playerId, bool isWorldTrade = false)
	{
		if (requesterId == playerId)
		{
			AcceptTrade(isWorldTrade);
			return;
		}
		if (InventoryControl.IsTradeOpen())
		{
			return;
		}

		DeclineRequest();

		partnerId = playerId;
		if (isWorldTrade)
		{
			OutgoingMessages.AskWorldTrade(playerId);
		}
		else
		{
			OutgoingMessages.AskTrade(playerId);
		}
		InventoryControl.ActivateTradeOverlayStatic(true, true, false, GetPlayerName(playerId), isWorldTrade);
	}

	public static void AcceptTrade(bool isWorldTrade)
	{
		if (requesterId == string.Empty)
		{
			return;
		}

		partnerId = requesterId;
		isWorldTrade |= requestIsWorldTrade;
		ClearRequest();

		OutgoingMessages.AcceptTradeRequest(partnerId);
		InventoryControl.ActivateTradeOverlayStatic(true, true, true, GetPlayerName(partnerId), isWorldTrade);
	}

	public static void ConfirmTrade()
	{
		OutgoingMessages.CommitTrade();
	}

	/// <summary>
	/// Ends the trade and a waiting request, telling their players. Forced, the inventory is going
	/// away and closes the overlay itself. With onlyConfirmation only our acceptance is taken back:
	/// our items are sent again unlocked and the trade goes on.
	/// </summary>
	public static void CancelTrade(bool forced = false, bool onlyConfirmation = false)
	{
		if (onlyConfirmation)
		{
			TradeOverlayUI.ItemsChangedStatic(true);
			ControllerHelper.gameplayUI.GetInventoryControl().EnableTradeAcceptButton(true);
			return;
		}

		DeclineRequest();

		if (partnerId != string.Empty)
		{
			OutgoingMessages.CancelTrade(partnerId);
			partnerId = string.Empty;
		}

		if (!forced)
		{
			InventoryControl.ActivateTradeOverlayStatic(false);
		}
	}

	/// <summary>
	/// The other player has cancelled, refused or left: the trade with them ends here.
	/// </summary>
	public static void PlayerCancelledTrade(string otherPlayerId)
	{
		if (otherPlayerId == requesterId)
		{
			ClearRequest();
		}
		if (otherPlayerId != partnerId)
		{
			return;
		}

		string partnerName = GetPlayerName(partnerId);
		partnerId = string.Empty;

		TradeConfirmationUI.PartnerCancelledTrade();
		InventoryControl.ActivateTradeOverlayStatic(false);

		InfoPopupUI.SetupInfoPopup(TextManager.GetText("Trade cancelled"), TextManager.GetText("The trade with ") + partnerName + TextManager.GetText(" was cancelled."));
		InfoPopupUI.ForceShowMenu();
	}

	public static void HandleTradeMessage(BSONObject message)
	{
		string command = message[NetStrings.TradeCommand];

		if (command == NetStrings.AskTrade || command == NetStrings.AskWorldTrade)
		{
			TradeRequested(message[NetStrings.TradePartner], command == NetStrings.AskWorldTrade);
		}
		else if (command == NetStrings.TradeRequestReply)
		{
			if (!(bool)message[NetStrings.TradeRequestReplyValue])
			{
				PlayerCancelledTrade(message[NetStrings.TradePartner]);
			}
		}
		else if (command == NetStrings.StartTrade)
		{
			if (InventoryControl.IsTradeOpen())
			{
				ControllerHelper.gameplayUI.GetInventoryControl().EnableTradeAcceptButton(true);
			}
		}
		else if (command == NetStrings.TradeStatusUpdate)
		{
			TradeStatusUpdated(new TradeStatus(message));
		}
		else if (command == NetStrings.CompletedTrade)
		{
			TradeCompleted(new TradeStatus(message));
		}
		else if (command == NetStrings.TradeInventoriesWouldBeInvalid)
		{
			TradeStatus status = new TradeStatus(message);
			TradeConfirmationUI.PartnerCancelledTrade();
			TradeOverlayUI.HandleIllegalTradeState(status.tradeStarterId, status.tradePartnerId,
				(AfterTradeIllegalState)(int)message[NetStrings.TradeInvalidReason],
				GetKeyList(message[NetStrings.TradeInvalidItemsForStarter]), GetKeyList(message[NetStrings.TradeInvalidItemsForPartner]));
		}
		else if (command == NetStrings.CancelTrade)
		{
			PlayerCancelledTrade(message[NetStrings.TradePartner]);
		}
	}

	private static void TradeRequested(string playerId, bool isWorldTrade)
	{
		GameObject requester = NetworkPlayers.GetOtherPlayerGameObject(playerId);
		bool available = requester != null && partnerId == string.Empty && requesterId == string.Empty && !InventoryControl.IsTradeOpen();

		OutgoingMessages.SendTradeRequestReply(playerId, available);
		if (!available)
		{
			return;
		}

		requesterId = playerId;
		requestIsWorldTrade = isWorldTrade;
		requester.GetComponent<Player>().ShowTradeBubble();
	}

	private static void TradeStatusUpdated(TradeStatus status)
	{
		TradeOverlayUI.RemoteTradeItemsChanged(status);

		bool iAmTradeStarter = status.tradeStarterId == StaticPlayer.playerData.playerId;
		TraderState myState = iAmTradeStarter ? status.starterStatus : status.partnerStatus;
		TraderState partnersState = iAmTradeStarter ? status.partnerStatus : status.starterStatus;

		if (partnersState == TraderState.Confirmed)
		{
			TradeConfirmationUI.PartnerConfirmedTrade();
		}
		else if (myState == TraderState.ItemsLocked && partnersState == TraderState.ItemsLocked && !TradeConfirmationUI.IsOpen())
		{
			TradeOverlayUI.OpenConfirmationMenu(status);
		}
	}

	private static void TradeCompleted(TradeStatus status)
	{
		TradeOverlayUI.UpdateInventoryAfterTrade(status);

		partnerId = string.Empty;
		TradeConfirmationUI.TradeWasConfirmed();
		InventoryControl.ActivateTradeOverlayStatic(false);

		if (ControllerHelper.particleManager != null)
		{
			ControllerHelper.particleManager.DoTradeVisualization(status.tradeStarterId, status.tradePartnerId, status.starterItems, status.partnerItems);
		}
	}

	// Refuses a request waiting on a bubble.
	private static void DeclineRequest()
	{
		if (requesterId != string.Empty)
		{
			OutgoingMessages.CancelTrade(requesterId);
			ClearRequest();
		}
	}

	private static void ClearRequest()
	{
		GameObject requester = NetworkPlayers.GetOtherPlayerGameObject(requesterId);
		if (requester != null)
		{
			requester.GetComponent<Player>().HideTradeBubble();
		}
		requesterId = string.Empty;
		requestIsWorldTrade = false;
	}

	private static string GetPlayerName(string playerId)
	{
		List<PlayerIdName> players = NetworkPlayers.GetPlayerIdAndNameOfOtherPlayers();
		for (int i = 0; i < players.Count; i++)
		{
			if (players[i].playerId == playerId)
			{
				return players[i].playerName;
			}
		}
		return "Unknown";
	}

	private static List<PlayerData.InventoryKey> GetKeyList(List<int> keysAsInts)
	{
		List<PlayerData.InventoryKey> keys = new List<PlayerData.InventoryKey>(keysAsInts.Count);
		for (int i = 0; i < keysAsInts.Count; i++)
		{
			keys.Add(PlayerData.InventoryKey.IntToInventoryKey(keysAsInts[i]));
		}
		return keys;
	}
}
