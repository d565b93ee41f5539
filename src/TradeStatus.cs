/*
 * A trade as the server reports it in its Trade messages (TradeStatusUpdate, CompletedTrade,
 * TradeInventoriesWouldBeInvalid): the player who started it, the partner, the items and amounts
 * each of them offers in the four trade slots (inventory keys as ints; missing slots are empty), each
 * side's TraderState, and whether it is a world lock trade (the world key takes slot 0).
 */
using System.Collections.Generic;
using Kernys.Bson;

public class TradeStatus
{
	public static readonly string TradeStarterKey = "TradeStarter";
	public static readonly string StarterItemsKey = "StarterItems";
	public static readonly string StarterAmountsKey = "StarterAmounts";
	public static readonly string StarterStatusKey = "StarterStatus";
	public static readonly string PartnerItemsKey = "PartnerItems";
	public static readonly string PartnerAmountsKey = "PartnerAmounts";
	public static readonly string PartnerStatusKey = "PartnerStatus";
	public static readonly string IsLockTradeKey = "IsLockTrade";

	public string tradeStarterId;
	public string tradePartnerId;
	public PlayerData.InventoryKey[] starterItems;
	public int[] starterAmounts;
	public TraderState starterStatus;
	public PlayerData.InventoryKey[] partnerItems;
	public int[] partnerAmounts;
	public TraderState partnerStatus;
	public bool isLockTrade;

	public TradeStatus(BSONObject message)
	{
		tradeStarterId = message[TradeStarterKey];
		tradePartnerId = message[NetStrings.TradePartner];
		starterItems = GetItems(message[StarterItemsKey]);
		starterAmounts = GetAmounts(message[StarterAmountsKey]);
		starterStatus = (TraderState)(int)message[StarterStatusKey];
		partnerItems = GetItems(message[PartnerItemsKey]);
		partnerAmounts = GetAmounts(message[PartnerAmountsKey]);
		partnerStatus = (TraderState)(int)message[PartnerStatusKey];
		isLockTrade = message.ContainsKey(IsLockTradeKey) && (bool)message[IsLockTradeKey];
	}

	private static PlayerData.InventoryKey[] GetItems(List<int> itemsAsInts)
	{
		PlayerData.InventoryKey[] items = new PlayerData.InventoryKey[TradeOverlayUI.numberOfButtons];
		for (int i = 0; i < items.Length; i++)
		{
			items[i] = i < itemsAsInts.Count ? PlayerData.InventoryKey.IntToInventoryKey(itemsAsInts[i]) : PlayerData.InventoryKey.GetNoneBlockKey();
		}
		return items;
	}

	private static int[] GetAmounts(List<int> amountList)
	{
		int[] amounts = new int[TradeOverlayUI.numberOfButtons];
		for (int i = 0; i < amounts.Length && i < amountList.Count; i++)
		{
			amounts[i] = amountList[i];
		}
		return amounts;
	}
}
