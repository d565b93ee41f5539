/*
 * The daily bonus prize table from DailyBonuses.csv: for each roll id its items; entries flagged
 * "first" are the ones shown for that roll. Amounts, chances and the roll itself are the server's
 * (OutgoingMessages.RequestDailyBonusRoll). giveAwayGems is the VIP log-in give-away's gem count,
 * set from the server's DailyBonusGiveAway answer.
 */
public static class RollDailyBonus
{
	public static int giveAwayGems;

	private static DailyBonusRollId[] rollIds = new DailyBonusRollId[0];
	private static bool[] isFirst = new bool[0];
	private static World.BlockType[] blockTypes = new World.BlockType[0];
	private static PlayerData.InventoryItemType[] inventoryItemTypes = new PlayerData.InventoryItemType[0];

	public static void InitRollDailyBonus(DailyBonusRollId[] ids, bool[] isFirstList, World.BlockType[] blockTypeList,
	                                      PlayerData.InventoryItemType[] inventoryItemTypeList, int[] dropAmountList, int[] dropPercentageList)
	{
		rollIds = ids;
		isFirst = isFirstList;
		blockTypes = blockTypeList;
		inventoryItemTypes = inventoryItemTypeList;
	}

	/// <summary>
	/// The roll's "first" entry, else its first entry; an empty key when the roll id has none.
	/// </summary>
	public static PlayerData.InventoryKey GetRewardInventoryKey(DailyBonusRollId rollId)
	{
		int found = -1;
		for (int i = 0; i < rollIds.Length; i++)
		{
			if (rollIds[i] == rollId)
			{
				if (isFirst[i])
				{
					found = i;
					break;
				}
				if (found < 0)
				{
					found = i;
				}
			}
		}
		if (found < 0)
		{
			return new PlayerData.InventoryKey(World.BlockType.None, PlayerData.InventoryItemType.Block);
		}
		return new PlayerData.InventoryKey(blockTypes[found], inventoryItemTypes[found]);
	}
}
