/*
 * Holds localized text in static lookup tables filled from flat string lists and builds lookup
 * keys for store packs, item packs and categories. InitGenericEntries and InitItemEntries must run
 * before the getters. Generic lookups fall back to the key itself, so untranslated text still
 * shows. Block lookups throw for any block type that was not loaded. Achievement titles and
 * descriptions, and the consumable warnings, are fixed English strings that skip the tables.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

public static class TextManager
{
	/// <summary>
	/// Generic key-to-text table. Rebuilt by InitGenericEntries and read only through GetText.
	/// </summary>
	static Dictionary<string, string> genericLocalizationEntries = new Dictionary<string, string>();
	/// <summary>
	/// The three block tables share the same keys, because InitItemEntries fills all three from the
	/// same record.
	/// </summary>
	static Dictionary<World.BlockType, string> blockTypeNames = new Dictionary<World.BlockType, string>();
	static Dictionary<World.BlockType, string> blockDescriptions = new Dictionary<World.BlockType, string>();
	static Dictionary<World.BlockType, string> blockTiers = new Dictionary<World.BlockType, string>();

	/// <summary>
	/// Reads the list as key, value pairs, so "A","x","B","y" maps A to x and B to y. The list must
	/// hold an even number of strings. A repeated key makes Add throw partway through, leaving the
	/// table only partly filled.
	/// </summary>
	public static void InitGenericEntries(List<string> newEntries)
	{
		// Clearing first makes a reload replace the earlier language instead of clashing with its
		// keys.
		genericLocalizationEntries.Clear();
		
		for (int i = 0; i < newEntries.Count; i += 2)
		{
			genericLocalizationEntries.Add(newEntries[i], newEntries[i + 1]);
		}
	}

	/// <summary>
	/// Reads records of six strings. Field 0 is the numeric block type, 1 the name, 3 the
	/// description and 5 the tier. Fields 2 and 4 are skipped. For example,
	/// "7","Name","-","Desc","-","Tier" stores Name, Desc and Tier under block type 7.
	/// </summary>
	public static void InitItemEntries(List<string> newEntries)
	{
		blockTypeNames.Clear();
		blockDescriptions.Clear();
		blockTiers.Clear();

		for (int i = 0; i < newEntries.Count; i += 6)
		{
			// int.Parse throws on non-numeric text. Any number casts to the enum, even one with no
			// named member.
			World.BlockType type = (World.BlockType)(int.Parse(newEntries[i]));
			blockTypeNames.Add(type, newEntries[i + 1]);
			blockDescriptions.Add(type, newEntries[i + 3]);
			blockTiers.Add(type, newEntries[i + 5]);
		}
	}

	/// <summary>
	/// An unknown key comes back unchanged. This is why callers pass readable English text as keys.
	/// </summary>
	public static string GetText(string key)
	{
		if (genericLocalizationEntries.ContainsKey(key))
		{
			return genericLocalizationEntries[key];
		}
		else
		{
			return key;
		}
	}
	
	public static string GetIAPDescription(string sku)
	{
		// For sku "abc" the key is "IAPPACK_abc_DESCRIPTION". If that key is missing, the caller
		// gets this key string back rather than a blank.
		string key = "IAPPACK_" + sku + "_DESCRIPTION";
		
		return GetText(key);
	}

	public static string GetIAPTitle(string sku)
	{
		string key = "IAPPACK_" + sku + "_TITLE";
		
		return GetText(key);
	}
	
	/// <summary>
	/// Uses the indexer, so a type absent from the loaded item list throws KeyNotFoundException
	/// instead of falling back like GetText.
	/// </summary>
	public static string GetBlockTypeName(World.BlockType bt)
	{
		return blockTypeNames[bt];
	}

	public static string GetBlockTypeDescription(World.BlockType bt)
	{
		return blockDescriptions[bt];
	}

	public static string GetBlockTier(World.BlockType bt)
	{
		return blockTiers[bt];
	}

	/// <summary>
	/// A seed's name is its block's name followed by the word Seed, e.g. "Tree Seed".
	/// </summary>
	public static string GetBlockTypeOrSeedName(PlayerData.InventoryKey ik)
	{
		if (ik.itemType == PlayerData.InventoryItemType.Seed)
		{
			return GetBlockTypeName(ik.blockType) + " " + GetText("Seed");
		}

		return GetBlockTypeName(ik.blockType);
	}

	public static string GetRarityText(ShardRarity rarity)
	{
		switch (rarity)
		{
		case ShardRarity.Common:
			return GetText("Common");
		case ShardRarity.Uncommon:
			return GetText("Uncommon");
		case ShardRarity.Rare:
			return GetText("Rare");
		case ShardRarity.UltraRare:
			return GetText("Ultra Rare");
		case ShardRarity.Legendary:
			return GetText("Legendary");
		}

		return string.Empty;
	}

	/// <summary>
	/// The rarity text of the shard the item gives (by its complexity).
	/// </summary>
	public static string GetShardRarity(World.BlockType bt)
	{
		return GetRarityText(ConfigData.GetShardRarity(bt));
	}

	/// <summary>
	/// An item's rarity grade follows the rarity of the shard it gives.
	/// </summary>
	public static ItemRollValuation GetGenericItemRarity(PlayerData.InventoryKey ik)
	{
		switch (ConfigData.GetShardRarity(ik.blockType))
		{
		case ShardRarity.Uncommon:
			return ItemRollValuation.Uncommon;
		case ShardRarity.Rare:
			return ItemRollValuation.Rare;
		case ShardRarity.UltraRare:
			return ItemRollValuation.UltraRare;
		case ShardRarity.Legendary:
			return ItemRollValuation.Legendary;
		}

		return ItemRollValuation.Common;
	}

	/// <summary>
	/// Groups of three digits split by spaces, e.g. 1234567 gives "1 234 567". Fractions are rounded.
	/// </summary>
	public static string SeparateThousandsWithSpaces(double value)
	{
		return value.ToString("#,0", thousandsWithSpacesFormat);
	}

	static System.Globalization.NumberFormatInfo thousandsWithSpacesFormat = new System.Globalization.NumberFormatInfo { NumberGroupSeparator = " " };

	/// <summary>
	/// At most maxUnits units from the largest non-zero one, of those shown, e.g. "2d 5h" or "4m 9s".
	/// A unit that is not shown adds its time to the next smaller unit that is shown (no days: "50h").
	/// A span that is over or shorter than the smallest unit shown gives 0 of that unit, e.g. "0s".
	/// </summary>
	public static string ParseTimespan(System.TimeSpan timeSpan, int maxUnits, bool showDays = true, bool showHours = true, bool showMinutes = true, bool showSeconds = true)
	{
		long secondsLeft = timeSpan.Ticks > 0 ? (long)timeSpan.TotalSeconds : 0;
		bool[] shown = { showDays, showHours, showMinutes, showSeconds };
		long[] unitSeconds = { 86400, 3600, 60, 1 };
		string[] units = { LocalizationHelper.GetDay(), LocalizationHelper.GetHour(), LocalizationHelper.GetMinute(), LocalizationHelper.GetSecond() };
		string result = string.Empty;
		int written = 0;
		int smallestShown = -1;

		for (int i = 0; i < units.Length; i++)
		{
			if (!shown[i])
			{
				continue;
			}

			smallestShown = i;
			long value = secondsLeft / unitSeconds[i];
			secondsLeft %= unitSeconds[i];

			if (written < maxUnits && (written > 0 || value > 0))
			{
				result += (written > 0 ? " " : string.Empty) + value + units[i];
				written++;
			}
		}

		if (written == 0 && smallestShown >= 0)
		{
			result = "0" + units[smallestShown];
		}

		return result;
	}

	/// <summary>
	/// Clock style minutes and seconds, e.g. 65 gives "01:05"; an hour or more leads with the hours, "1:01:05".
	/// </summary>
	public static string GetTimerStringFromSeconds(int seconds)
	{
		System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(Mathf.Max(0, seconds));

		if (timeSpan.TotalHours >= 1)
		{
			return string.Format("{0}:{1:00}:{2:00}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
		}

		return string.Format("{0:00}:{1:00}", timeSpan.Minutes, timeSpan.Seconds);
	}

	/// <summary>
	/// Minutes, seconds and milliseconds of a run, e.g. 65432 gives "01:05.432".
	/// </summary>
	public static string GetTimerStringFromMilliseconds(int milliseconds)
	{
		System.TimeSpan timeSpan = System.TimeSpan.FromMilliseconds(Mathf.Max(0, milliseconds));

		return string.Format("{0:00}:{1:00}.{2:000}", (int)timeSpan.TotalMinutes, timeSpan.Seconds, timeSpan.Milliseconds);
	}

	public static string GetItemPackDesc(string itemPackID)
	{
		return GetText("ITEMPACK_" + itemPackID + "_DESCRIPTION");
	}

	public static string GetItemPackCategoryDesc(string categoryID)
	{
		// Returns the category id as is, without any table lookup.
		return categoryID;
	}

	public static string GetItemPackCategoryTitle(string categoryID)
	{
		string key = "ITEMCATEGORY_" + categoryID + "_TITLE";
		
		return GetText(key);
	}

	public static string GetItemPackTitle(string itemPackID)
	{
		return GetText("ITEMPACK_" + itemPackID + "_TITLE");
	}

	public static string GetConsumableWarningText(World.BlockType type)
	{
		// The range test depends on the enum declaring all coloured background orbs between Red
		// and Yellow. The plain OrbCandyBackground is checked separately.
		if((type >= World.BlockType.OrbCandyBackgroundRed && type <= World.BlockType.OrbCandyBackgroundYellow) || 
		   type == World.BlockType.OrbCandyBackground) {
			return "Are you sure you want to change the world background? This Orb will be consumed.";
		}

		return "Are you sure you want to consume this item? It will be gone forever!";
	}

	public static string GetSelectFromInventoryTopic(ItemActionVerb verb)
	{
		// Each verb's English label doubles as its lookup key.
		switch(verb)
		{
		case ItemActionVerb.Store:
			return GetText("STORE ITEMS");
		case ItemActionVerb.Pick:
			return GetText("TAKE ITEMS");
		case ItemActionVerb.Trade:
			return GetText("TRADE ITEMS");
		case ItemActionVerb.Trash:
			// The colour tag is part of the key, so a translation must use the tagged string as
			// its key.
			return GetText("<#ED1C24FF>TRASH ITEMS</color>");
		case ItemActionVerb.Drop:
			return GetText("DROP ITEMS");
		case ItemActionVerb.Move:
			return GetText("MOVE ITEMS");
		}

		// Reached only for a verb not listed above.
		return "ERROR ERROR ERROR!";
	}

	public static string GetSelectFromInventoryBody(ItemActionVerb verb)
	{
		switch(verb)
		{
		case ItemActionVerb.Store:
			// The {0} placeholders are left for the caller to fill with string.Format.
			return GetText("Set amount to store in {0}.");
		case ItemActionVerb.Pick:
			return GetText("Set amount to pick from {0}.");
		case ItemActionVerb.Trade:
			return GetText("Set amount of items to offer.");
		case ItemActionVerb.Trash:
			return GetText("Please note that trashed items are destroyed for good.");
		case ItemActionVerb.Drop:
			return GetText("Please note that anyone can take dropped items. For trading we recommend using Wrench and activating Trade Interface.");
		case ItemActionVerb.Move:
			return GetText("Modify contents of {0}.");
		}

		return "ERROR ERROR ERROR!";
	}

	/// <summary>
	/// isHidden only changes the Secret1 result. For every other achievement it is ignored.
	/// </summary>
	public static string GetAchievementTitle(PlayerData.Achievement achievement, bool isHidden = false)
	{
		switch (achievement)
		{
		case PlayerData.Achievement.Total:
			return "Total";
		case PlayerData.Achievement.Smasher:
			return "Smasher";
		case PlayerData.Achievement.Hoarder:
			return "Hoarder";
		case PlayerData.Achievement.MyWorld:
			return "My World";
		case PlayerData.Achievement.GemFarmer:
			return "Gem Farmer";
		case PlayerData.Achievement.WellConnected:
			return "Well Connected";
		case PlayerData.Achievement.Fashionista:
			return "Fashionista";
		case PlayerData.Achievement.TrustedFriend:
			return "Trusted Friend";
		case PlayerData.Achievement.Instagram:
			return "Instagram";
		case PlayerData.Achievement.Youtube:
			return "Youtube";
		case PlayerData.Achievement.Secret1:
			if (isHidden) return "Secret Achievement 1";
			return "Nothing to Wear";
		case PlayerData.Achievement.Achievement_Count:
			return "ERROR";
		default:
			return "ERROR";
		}
	}

	public static string GetAchievementDescription(PlayerData.Achievement achievement, bool isHidden = false)
	{
		switch (achievement)
		{
		case PlayerData.Achievement.Total:
			// Most descriptions carry a {0} target count for the caller to format in.
			return "Unlock {0} achievements.";
		case PlayerData.Achievement.Smasher:
			return "Break {0} blocks.";
		case PlayerData.Achievement.Hoarder:
			return "Have {0} slots in your inventory.";
		case PlayerData.Achievement.MyWorld:
			return "Use a World Lock to claim a world as yours.";
		case PlayerData.Achievement.GemFarmer:
			return "Collect {0} gems.";
		case PlayerData.Achievement.WellConnected:
			return "Have {0} players on your friend list.";
		case PlayerData.Achievement.Fashionista:
			return "Have {0} different wearables in your inventory.";
		case PlayerData.Achievement.TrustedFriend:
			return "Gain rights to someone's World Lock.";
		case PlayerData.Achievement.Instagram:
			return "Check out Pixel Worlds on Instagram. And please follow!";
		case PlayerData.Achievement.Youtube:
			return "Check out Pixel Worlds' Youtube Channel. And please subscribe!";
		case PlayerData.Achievement.Secret1:
			if (isHidden) return "What could it be?";
			return "All wearable slots have an item, including a hand held item.";
		case PlayerData.Achievement.Achievement_Count:
			return "You should not be seeing this.";
		default:
			return "ERROR";
		}
	}
}
