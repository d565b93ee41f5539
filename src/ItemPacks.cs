/*
 * Keeps the shop's item packs in memory, grouped by category, and answers lookups by pack id; each
 * lookup scans every category in turn. Packs are registered through AddNewItemPack.
 * CouldPackFitToInventory then estimates how many free slots a purchase needs.
 * RollItemsFromPackAndAddToInventory grants the guaranteed items, draws weighted picks from both
 * pools and records the drawn indexes, and AddRolledItemsToInventory grants a given set of
 * indexes. Unseen-pack tracking keeps a comma-joined id list per category in PlayerPrefs:
 * SaveDefaultItemPackInfo seeds it, CheckNewItems queues packs missing from it into newItemPacks,
 * and SaveItemPackInfoSeen appends to it and drains that queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ItemPacks {
	/// <summary>
	/// What watching an ad does for a pack: nothing, gives the pack for free, or gives extra items.
	/// </summary>
	public enum AdSupportType {
		NONE,
		FREE_WITH_AD,
		EXTRA_ITEMS
	}

	/// <summary>
	/// One pack's data. Each drop array runs in parallel with its amount and weight arrays, so
	/// index i of randomDropsBucket1 pairs with index i of randomDropAmountsBucket1 and
	/// randomDropWeightsBucket1. The grant and fit code indexes these arrays together, so they must
	/// have the same length.
	/// </summary>
	public struct ItemPack {
		public string id;
		public string categoryId;
		public string pictureURL;
		/// <summary>
		/// How many distinct entries are drawn from bucket 1 per purchase; CouldPackFitToInventory
		/// also uses it to cap its slot estimate for that bucket.
		/// </summary>
		public byte numberOfRandomDropsBucket1;
		public byte numberOfRandomDropsBucket2;
		public int priceInGems;
		/// <summary>
		/// Subtracted from priceInGems in GetFinalSumInGems.
		/// </summary>
		public int discountInGems;
		public PlayerData.InventoryKey[] sureDrops;
		public byte[] sureDropAmounts;
		public PlayerData.InventoryKey[] randomDropsBucket1;
		public byte[] randomDropAmountsBucket1;
		public int[] randomDropWeightsBucket1; // a weighted value for each lottery, can be thought of as how many times the same item will appear in the pot, should be at least 1
		public ItemRollValuation[] randomDropValuationsBucket1;
		public PlayerData.InventoryKey[] randomDropsBucket2;
		public byte[] randomDropAmountsBucket2;
		public int[] randomDropWeightsBucket2;
		public ItemRollValuation[] randomDropValuationsBucket2;
		public AdSupportType adSupportType;
		/// <summary>
		/// True when a pack can be bought only once per player.
		/// </summary>
		public bool isOneTimeOnly;
		/// <summary>
		/// True when one draw never gives the same bucket entry twice.
		/// </summary>
		public bool isExclusiveRandom;

		/// <summary>
		/// How many items the draw from bucket 1 gives.
		/// </summary>
		public int howManyWeGive {
			get { return numberOfRandomDropsBucket1; }
		}

		public ItemPack(string itemPackId, string categoryID, string imageURL, byte randomDropsAmountBucket1, byte randomDropsAmountBucket2, 
			int price, int discount, PlayerData.InventoryKey[] guaranteedDrops, byte[] guaranteedAmounts, 
			PlayerData.InventoryKey[] lotteryDrops1, byte[] lotteryAmounts1, int[] lotteryWeights1, ItemRollValuation[] lotteryItemRollValuations1,
			PlayerData.InventoryKey[] lotteryDrops2, byte[] lotteryAmounts2, int[] lotteryWeights2, ItemRollValuation[] lotteryItemRollValuations2) {
			id = itemPackId;
			categoryId = categoryID;
			pictureURL = imageURL;
			numberOfRandomDropsBucket1 = randomDropsAmountBucket1;
			numberOfRandomDropsBucket2 = randomDropsAmountBucket2;
			priceInGems = price;
			discountInGems = discount;
			sureDrops = guaranteedDrops;
			sureDropAmounts = guaranteedAmounts;
			randomDropsBucket1 = lotteryDrops1;
			randomDropWeightsBucket1 = lotteryWeights1;
			randomDropValuationsBucket1 = lotteryItemRollValuations1;
			randomDropAmountsBucket1 = lotteryAmounts1;
			randomDropsBucket2 = lotteryDrops2;
			randomDropWeightsBucket2 = lotteryWeights2;
			randomDropValuationsBucket2 = lotteryItemRollValuations2;
			randomDropAmountsBucket2 = lotteryAmounts2;
			adSupportType = AdSupportType.NONE;
			isOneTimeOnly = false;
			isExclusiveRandom = true;
		}
	}

	/// <summary>
	/// Maps a category id to its packs in registration order; every lookup by pack id reads only
	/// from here.
	/// </summary>
	private static Dictionary<string, List<ItemPack>> itemPacks = new Dictionary<string, List<ItemPack>>();

	public static Dictionary<string, List<string>> DefaultItemPackValues = new Dictionary<string, List<string>> {
		{
			"Themes",
			new List<string> {
				"MedievalPack",
				"GangstaPack",
				"scifipack"
			}
		},
		{
			"FashionPack",
			new List<string> {
				"BasicClothes",
				"ProClothes",
				"PixieWings",
				"WingsDemon"
			}
		},
		{
			"Locks",
			new List<string> {
				"SmallLock",
				"MediumLock",
				"LargeLock",
				"WorldLock"
			}
		},
		{
			"Orbs",
			new List<string> {
				"NightOrb",
				"StarOrb",
				"ForestOrb"
			}
		},
		{
			"Seeds",
			new List<string> {
				"Water",
				"SandPack",
				"RockPack",
				"BasicSeeds",
				"AdvancedSeeds"
			}
		}
	};

	/// <summary>
	/// Packs whose ids were missing from their category's stored list, keyed by category;
	/// CheckNewItems fills it and SaveItemPackInfoSeen drains it.
	/// </summary>
	public static Dictionary<string, List<ItemPack>> newItemPacks = new Dictionary<string, List<ItemPack>>();

	public static void AddNewItemPack(string itemPackId, string categoryID, string imageURL, byte randomDropsAmount1, byte randomDropsAmount2, int price, int discount, 
		PlayerData.InventoryKey[] guaranteedDrops, byte[] guaranteedAmounts, 
		PlayerData.InventoryKey[] lotteryDrops1, byte[] lotteryAmounts1, int[] lotteryWeights1, ItemRollValuation[] lotteryItemRollValuations1,
		PlayerData.InventoryKey[] lotteryDrops2, byte[] lotteryAmounts2, int[] lotteryWeights2, ItemRollValuation[] lotteryItemRollValuations2) {
		// A category's list is created with its first pack, so every category key holds at least
		// one pack; ids are not checked for duplicates here.
		if (itemPacks.ContainsKey (categoryID)) {
			itemPacks[categoryID].Add(new ItemPack(itemPackId, categoryID, imageURL, randomDropsAmount1, randomDropsAmount2, 
				price, discount, guaranteedDrops, guaranteedAmounts, 
				lotteryDrops1, lotteryAmounts1, lotteryWeights1, lotteryItemRollValuations1, 
				lotteryDrops2, lotteryAmounts2, lotteryWeights2, lotteryItemRollValuations2));
		}
		else {
			var newList = new List<ItemPack>();
			newList.Add(new ItemPack(itemPackId, categoryID, imageURL, randomDropsAmount1, randomDropsAmount2, 
				price, discount, guaranteedDrops, guaranteedAmounts, 
				lotteryDrops1, lotteryAmounts1, lotteryWeights1, lotteryItemRollValuations1, 
				lotteryDrops2, lotteryAmounts2, lotteryWeights2, lotteryItemRollValuations2));
			itemPacks.Add (categoryID, newList);
		}

	}

	/// <summary>
	/// Empties only the pack registry; newItemPacks and the PlayerPrefs lists are left as they are.
	/// </summary>
	public static void ClearItemPacks() {
		itemPacks.Clear ();
	}

	public static bool DoesItemPackWithIdExist(string itemPackId) {
		foreach (KeyValuePair<string, List<ItemPack>> entry in itemPacks) {
			for (int i = 0; i < entry.Value.Count; ++i) {
				if (entry.Value[i].id.CompareTo(itemPackId) == 0) {
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Returns the empty string when no pack has this id.
	/// </summary>
	public static string GetPictureURLof(string itemPackId) {
		string result = string.Empty;

		foreach (KeyValuePair<string, List<ItemPack>> entry in itemPacks) {
			var children = entry.Value;
			for (int i = 0; i < children.Count; ++i) {
				if (children[i].id.CompareTo(itemPackId) == 0) {
					var itemPack = children[i];
					return itemPack.pictureURL;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Unlike the bucket 2 getter, this keeps scanning after a match, so the last pack with the id
	/// wins; it returns 0 when there is none.
	/// </summary>
	public static byte GetNumberOfRandomDropsOfBucket1(string itemPackId) {
		byte result = 0;

		foreach (KeyValuePair<string, List<ItemPack>> entry in itemPacks) {
			var children = entry.Value;
			for (int i = 0; i < children.Count; ++i) {
				if (children[i].id.CompareTo(itemPackId) == 0) {
                    result = children[i].numberOfRandomDropsBucket1;
                }
			}
		}

		return result;
	}

	/// <summary>
	/// Returns 0 when no pack has this id.
	/// </summary>
	public static byte GetNumberOfRandomDropsOfBucket2(string itemPackId) {
		byte result = 0;

		foreach (KeyValuePair<string, List<ItemPack>> entry in itemPacks) {
			var children = entry.Value;
			for (int i = 0; i < children.Count; ++i) {
				if (children[i].id == itemPackId) {
					var itemPack = children[i];
					return itemPack.numberOfRandomDropsBucket2;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Counts the pack items that the inventory holds none of, since each such item needs a new
	/// slot, and returns Ok when the free slots cover that count. problematicItem reports an item
	/// whose full amount cannot be picked up, but it does not change the return value.
	/// </summary>
	public static ItemPackFitResult CouldPackFitToInventory(string itemPackId, PlayerData inventoryToCheck, out int emptySlotsNeeded, out PlayerData.InventoryKey problematicItem, AdSupportType adSupportType = AdSupportType.NONE) {
		emptySlotsNeeded = 0;

		int itemProfitNotAlreadyInInventory = 0;

		// Stays the none-block key unless some item fails the pick check; a later failure
		// overwrites an earlier one.
		problematicItem = PlayerData.InventoryKey.GetNoneBlockKey ();

		var sureDrops = ItemPacks.GetSureDrops(itemPackId);
		var sureDropAmounts = ItemPacks.GetSureDropAmounts(itemPackId);

		for (int i = 0; i < sureDrops.Length; ++i) {
			var pr = inventoryToCheck.CanPlayerPick(sureDrops[i], sureDropAmounts[i]);
			if (!CanPlayerPickItemCorrectly(pr, sureDrops[i])) {
				problematicItem = sureDrops[i];
			}

			//Because there is only one of each item, we can only get new item once if we don't already have the item
			if (inventoryToCheck.GetCount(sureDrops[i]) < 1) {
				itemProfitNotAlreadyInInventory++;
			}
		}

		int itemProfitNotAlreadyInInventoryRandom1 = 0;
		// The sureDrops and sureDropAmounts locals are reused for each bucket's arrays.
		sureDrops = ItemPacks.GetRandomDropsOfBucket1(itemPackId);
		sureDropAmounts = ItemPacks.GetRandomDropAmountsOfBucket1(itemPackId);

		for (int i = 0; i < sureDrops.Length; ++i) {
			var pr = inventoryToCheck.CanPlayerPick(sureDrops[i], sureDropAmounts[i]);

			if (!CanPlayerPickItemCorrectly(pr, sureDrops[i])) {
				problematicItem = sureDrops[i];
			}

			//Because there is only one of each item, we can only get new item once if we don't already have the item
			if (inventoryToCheck.GetCount(sureDrops[i]) < 1) {
				itemProfitNotAlreadyInInventoryRandom1++;
			}
		}

		int itemProfitNotAlreadyInInventoryRandom2 = 0;
		sureDrops = ItemPacks.GetRandomDropsOfBucket2(itemPackId);
		sureDropAmounts = ItemPacks.GetRandomDropAmountsOfBucket2(itemPackId);

		for (int i = 0; i < sureDrops.Length; ++i) {
			var pr = inventoryToCheck.CanPlayerPick(sureDrops[i], sureDropAmounts[i]);
			if (!CanPlayerPickItemCorrectly(pr, sureDrops[i])) {
				problematicItem = sureDrops[i];
			}

			//Because there is only one of each item, we can only get new item once if we don't already have the item
			if (inventoryToCheck.GetCount(sureDrops[i]) < 1) {
				itemProfitNotAlreadyInInventoryRandom2++;
			}
		}

		// Only numberOfRandomDrops entries come out of a bucket, so at most that many new items
		// can arrive from it. Example: bucket 1 has 5 items, 3 of them unowned, and 2 are drawn,
		// giving min(3, 2) = 2.
		// The extra items of an ad come from bucket 1 too.
		itemProfitNotAlreadyInInventoryRandom1 = Math.Min (itemProfitNotAlreadyInInventoryRandom1, GetNumberOfRandomDropsOfBucket1 (itemPackId) * (adSupportType == AdSupportType.EXTRA_ITEMS ? 2 : 1));
		itemProfitNotAlreadyInInventoryRandom2 = Math.Min (itemProfitNotAlreadyInInventoryRandom2, GetNumberOfRandomDropsOfBucket2 (itemPackId));

		int slotsNeeded = itemProfitNotAlreadyInInventory + itemProfitNotAlreadyInInventoryRandom1 + itemProfitNotAlreadyInInventoryRandom2;
		emptySlotsNeeded = slotsNeeded;

		// Example: 1 unowned guaranteed item, 2 from bucket 1 and 1 from bucket 2 need 4 slots;
		// with 3 free slots the result is NotEnoughSpace.
		if (inventoryToCheck.GetCurrentFreeSlotsCount () >= slotsNeeded) {
			return ItemPackFitResult.Ok;
		} else {
			return ItemPackFitResult.NotEnoughSpace;
		}
	}

	/// <summary>
	/// False when some item of the pack cannot be added in full to its stack in the local player's
	/// inventory; stackFullItem is then that item (else the none-block key).
	/// </summary>
	public static bool DoesItemPackFitInExistingStacks(string itemPackId, out PlayerData.InventoryKey stackFullItem) {
		int emptySlotsNeeded;
		CouldPackFitToInventory(itemPackId, StaticPlayer.playerData, out emptySlotsNeeded, out stackFullItem);
		return stackFullItem.blockType == World.BlockType.None;
	}

	/// <summary>
	/// Returns a copy of the struct, but its arrays are shared with the stored pack. With no match
	/// it returns a default ItemPack whose strings and arrays are null.
	/// </summary>
	public static ItemPack GetItemPack(string itempackID) {
		foreach (KeyValuePair<string, List<ItemPack>> entry in itemPacks) {
			var children = entry.Value;
			for (int i = 0; i < children.Count; ++i) {
				if (children[i].id.CompareTo(itempackID) == 0) {
					return children[i];
				}
			}
		}

		return new ItemPack();
	}

	/// <summary>
	/// Returns the stored list itself, so changes to it change the registry; returns null for an
	/// unknown category.
	/// </summary>
	public static List<ItemPack> GetItemPacksList(string categoryID) {
		return itemPacks.ContainsKey (categoryID) ? itemPacks [categoryID] : null;
	}

	/// <summary>
	/// Returns a new list, so callers can change it without touching the registry.
	/// </summary>
	public static List<string> GetCategoryIDs() {
		return new List<string> (itemPacks.Keys);
	}

	/// <summary>
	/// Only PickUpResult.All counts, so a partial pick is treated the same as no pick.
	/// </summary>
	private static bool CanPlayerPickItemCorrectly(PickUpResult pr, PlayerData.InventoryKey ik) {
		if (pr != PickUpResult.All) {
			return false;
		}
		return true;
	}

	public static int GetTotalItemPackCount() {
		int count = 0;

		foreach (KeyValuePair<string, List<ItemPack>> entry in itemPacks) {
			count += entry.Value.Count;
		}

		return count;
	}

	/// <summary>
	/// Compares each category's packs with the category's stored id list and queues every pack
	/// whose id is absent into newItemPacks. The stored list is only read here; it is written by
	/// SaveDefaultItemPackInfo and SaveItemPackInfoSeen.
	/// </summary>
	public static void CheckNewItems() {
		foreach (KeyValuePair<string, List<ItemPack>> entry in itemPacks) {
			List<string> defaultValue = GetDefaultValue (entry.Key);
			bool found = false;
			// Walks backward so that RemoveAt does not shift entries that have not been visited
			// yet.
			for (int i = defaultValue.Count - 1; i >= 0; i--) {
				for (int j = 0; j < entry.Value.Count; j++) {
					if (entry.Value [j].id.CompareTo (defaultValue [i]) == 0) {
						found = true;
						break;
					}
				}
				if (!found) {
					defaultValue.RemoveAt (i);
					found = false;
				}
			}
			for (int j = 0; j < entry.Value.Count; j++) {
				// Adding the id to the local list stops a repeated id in the same category from
				// being queued twice in one pass.
				if (!defaultValue.Contains (entry.Value [j].id)) {
					defaultValue.Add (entry.Value [j].id);
					if (newItemPacks.ContainsKey (entry.Key)) {
						// List.Contains on the struct compares field values, with arrays compared
						// by reference, so a pack already queued by an earlier call is not added
						// again.
						if (!newItemPacks [entry.Key].Contains (entry.Value [j])) {
							newItemPacks [entry.Key].Add (entry.Value [j]);
						}
					} else {
						newItemPacks.Add (entry.Key, new List<ItemPack> {
							entry.Value[j]
						});
					}
				}
			}
		}
	}

	/// <summary>
	/// Finds the first queued pack whose id equals key. It appends that pack's id to the
	/// category's stored list, removes that pack from the queue, and drops the
	/// category once its queue is empty.
	/// </summary>
	public static void SaveItemPackInfoSeen(string key) {
		foreach (KeyValuePair<string, List<ItemPack>> entry in newItemPacks) {
			for (int i = 0; i < entry.Value.Count; i++) {
				if (entry.Value [i].id.CompareTo (key) == 0) {
					string defaultValue = PlayerPrefs.GetString ("ItemPack_" + entry.Key + "_Info");
					defaultValue = defaultValue + "," + entry.Value [i].id;
					newItemPacks [entry.Key].RemoveAt (i);
					PlayerPrefs.SetString ("ItemPack_" + entry.Key + "_Info", defaultValue);
					// entry.Value is the list that was just shortened, so an emptied category is
					// removed from newItemPacks.
					if (entry.Value.Count == 0) {
						newItemPacks.Remove (entry.Key);
					}
					// This return is required: newItemPacks has just been changed, and continuing
					// the foreach over it would throw.
					return;
				}
			}
		}
	}

	/// <summary>
	/// Reads the category's stored list and splits it on commas; the returned list is a fresh copy,
	/// so changes to it are not saved.
	/// </summary>
	public static List<string> GetDefaultValue(string key) {
		string itemPackInfo = PlayerPrefs.GetString ("ItemPack_" + key + "_Info");
		return new List<string>(itemPackInfo.Split (','));
	}

	/// <summary>
	/// Writes the current pack ids only for categories with no stored list. On a first run every
	/// existing pack therefore counts as seen, and only packs registered later appear in
	/// CheckNewItems. Existing lists are never overwritten here.
	/// </summary>
	public static void SaveDefaultItemPackInfo() {
		foreach (KeyValuePair<string, List<ItemPack>> entry in itemPacks) {
			if (!PlayerPrefs.HasKey ("ItemPack_" + entry.Key + "_Info")) {
				List<string> itemPackIDs = new List<string> ();
				for (int i = 0; i < entry.Value.Count; i++) {
					itemPackIDs.Add (entry.Value [i].id);
				}
				string defaultValue = String.Join (",", itemPackIDs.ToArray ());
				PlayerPrefs.SetString ("ItemPack_" + entry.Key + "_Info", defaultValue);
			}
		}
		// Writes the PlayerPrefs changes to disk right away instead of waiting for the application
		// to quit.
		PlayerPrefs.Save ();
	}

	public static bool HasSeenItemPackInfo(string key) {
		if (PlayerPrefs.HasKey ("ItemPack_Info_Seen" + key)) {
			return PlayerPrefs.GetInt ("ItemPack_Info_Seen" + key) > 1;
		}
		return false;
	}

	/// <summary>
	/// Returns -1 when no pack has this id.
	/// </summary>
	public static int GetRegularPriceInGems(string itemPackId) {
		int result = -1;

		foreach (KeyValuePair<string, List<ItemPack>> entry in itemPacks) {
			var children = entry.Value;
			for (int i = 0; i < children.Count; ++i) {
				if (children[i].id == itemPackId) {
					var itemPack = children[i];
					return itemPack.priceInGems;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Returns -1 when no pack has this id.
	/// </summary>
	public static int GetDiscountInGems(string itemPackId) {
		int result = -1;

		foreach (KeyValuePair<string, List<ItemPack>> entry in itemPacks) {
			var children = entry.Value;
			for (int i = 0; i < children.Count; ++i) {
				if (children[i].id == itemPackId) {
					var itemPack = children[i];
					return itemPack.discountInGems;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Example: a price of 100 with a discount of 20 gives 80; returns -1 when no pack has the id.
	/// </summary>
	public static int GetFinalSumInGems(string itemPackId) {
		int result = -1;

		foreach (KeyValuePair<string, List<ItemPack>> entry in itemPacks) {
			var children = entry.Value;
			for (int i = 0; i < children.Count; ++i) {
				if (children[i].id == itemPackId) {
					var itemPack = children[i];
					return itemPack.priceInGems - itemPack.discountInGems;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// The break leaves only the inner loop, so the scan continues through later categories and the
	/// last matching pack wins; returns null when there is none.
	/// </summary>
	public static PlayerData.InventoryKey[] GetSureDrops(string itemPackId) {
		PlayerData.InventoryKey[] result = null;

		foreach (KeyValuePair<string, List<ItemPack>> entry in itemPacks) {
			var children = entry.Value;
			for (int i = 0; i < children.Count; ++i) {
				if (children[i].id == itemPackId) {
					result = children[i].sureDrops;
					break;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Returns null when no pack has this id; callers index it in step with GetSureDrops.
	/// </summary>
	public static byte[] GetSureDropAmounts(string itemPackId) {
		byte[] result = null;

		foreach (KeyValuePair<string, List<ItemPack>> entry in itemPacks) {
			var children = entry.Value;
			for (int i = 0; i < children.Count; ++i) {
				if (children[i].id == itemPackId) {
					var itemPack = children[i];
					return itemPack.sureDropAmounts;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Returns null when no pack has this id.
	/// </summary>
	public static PlayerData.InventoryKey[] GetRandomDropsOfBucket1(string itemPackId) {
		PlayerData.InventoryKey[] result = null;

		foreach (KeyValuePair<string, List<ItemPack>> entry in itemPacks) {
			var children = entry.Value;
			for (int i = 0; i < children.Count; ++i) {
				if (children[i].id == itemPackId) {
					var itemPack = children[i];
					return itemPack.randomDropsBucket1;
				}
			}
		}

		return result;
	}

	public static byte[] GetRandomDropAmountsOfBucket1(string itemPackId) {
		byte[] result = null;

		foreach (KeyValuePair<string, List<ItemPack>> entry in itemPacks) {
			var children = entry.Value;
			for (int i = 0; i < children.Count; ++i) {
				if (children[i].id == itemPackId) {
					var itemPack = children[i];
					return itemPack.randomDropAmountsBucket1;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Returns null when no pack has this id.
	/// </summary>
	public static int[] GetRandomDropWeightsOfBucket1(string itemPackId) {
		int[] result = null;

		foreach (KeyValuePair<string, List<ItemPack>> entry in itemPacks) {
			var children = entry.Value;
			for (int i = 0; i < children.Count; ++i) {
				if (children[i].id == itemPackId) {
					var itemPack = children[i];
					return itemPack.randomDropWeightsBucket1;
				}
			}
		}

		return result;
	}

	public static ItemRollValuation[] GetRandomDropRollValuationsOfBucket1(string itemPackId) {
		ItemRollValuation[] result = null;

		foreach (KeyValuePair<string, List<ItemPack>> entry in itemPacks) {
			var children = entry.Value;
			for (int i = 0; i < children.Count; ++i) {
				if (children[i].id == itemPackId) {
					var itemPack = children[i];
					return itemPack.randomDropValuationsBucket1;
				}
			}
		}

		return result;
	}

	public static PlayerData.InventoryKey[] GetRandomDropsOfBucket2(string itemPackId) {
		PlayerData.InventoryKey[] result = null;

		foreach (KeyValuePair<string, List<ItemPack>> entry in itemPacks) {
			var children = entry.Value;
			for (int i = 0; i < children.Count; ++i) {
				if (children[i].id == itemPackId) {
					var itemPack = children[i];
					return itemPack.randomDropsBucket2;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Returns null when no pack has this id.
	/// </summary>
	public static byte[] GetRandomDropAmountsOfBucket2(string itemPackId) {
		byte[] result = null;

		foreach (KeyValuePair<string, List<ItemPack>> entry in itemPacks) {
			var children = entry.Value;
			for (int i = 0; i < children.Count; ++i) {
				if (children[i].id == itemPackId) {
					var itemPack = children[i];
					return itemPack.randomDropAmountsBucket2;
				}
			}
		}

		return result;
	}

	public static int[] GetRandomDropWeightsOfBucket2(string itemPackId) {
		int[] result = null;

		foreach (KeyValuePair<string, List<ItemPack>> entry in itemPacks) {
			var children = entry.Value;
			for (int i = 0; i < children.Count; ++i) {
				if (children[i].id == itemPackId) {
					var itemPack = children[i];
					return itemPack.randomDropWeightsBucket2;
				}
			}
		}

		return result;
	}

	public static ItemRollValuation[] GetRandomDropRollValuationsOfBucket2(string itemPackId) {
		ItemRollValuation[] result = null;

		foreach (KeyValuePair<string, List<ItemPack>> entry in itemPacks) {
			var children = entry.Value;
			for (int i = 0; i < children.Count; ++i) {
				if (children[i].id == itemPackId) {
					var itemPack = children[i];
					return itemPack.randomDropValuationsBucket2;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Grants all guaranteed items plus the bucket entries at the given indexes, such as the lists
	/// that RollItemsFromPackAndAddToInventory fills. Amounts are added in full, with no limit to
	/// what the inventory can take. An index outside a bucket's array throws.
	/// </summary>
	public static void AddRolledItemsToInventory(string itemPackId, PlayerData inventoryToAdd, List<int> rolledIndexesForBucket1, List<int> rolledIndexesForBucket2) {
		// add guaranteed drops
		var sureDrops = ItemPacks.GetSureDrops(itemPackId);
		var sureDropAmounts = ItemPacks.GetSureDropAmounts(itemPackId);

		for (int i = 0; i < sureDrops.Length; ++i) {
			inventoryToAdd.AddItemToInventory(sureDrops[i], sureDropAmounts[i]);
		}

		// add bucket 1 rolled drops
		sureDrops = ItemPacks.GetRandomDropsOfBucket1(itemPackId);
		sureDropAmounts = ItemPacks.GetRandomDropAmountsOfBucket1(itemPackId);

		for (int i = 0; i < rolledIndexesForBucket1.Count; ++i) {
			int index = rolledIndexesForBucket1[i];
			inventoryToAdd.AddItemToInventory(sureDrops[index], sureDropAmounts[index]);
		}

		// add bucket 2 rolled drops
		sureDrops = ItemPacks.GetRandomDropsOfBucket2(itemPackId);
		sureDropAmounts = ItemPacks.GetRandomDropAmountsOfBucket2(itemPackId);

		for (int i = 0; i < rolledIndexesForBucket2.Count; ++i) {
			int index = rolledIndexesForBucket2[i];
			inventoryToAdd.AddItemToInventory(sureDrops[index], sureDropAmounts[index]);
		}
	}

	/// <summary>
	/// Grants the guaranteed items, then draws from bucket 1 and then bucket 2, adding each drawn
	/// index to randomBucket1 or randomBucket2. The pack id must exist: for an unknown id,
	/// GetItemPack returns null arrays and sureDrops.Length throws.
	/// </summary>
	public static void RollItemsFromPackAndAddToInventory(string itemPackId, PlayerData inventoryToAdd, List<int> randomBucket1, List<int> randomBucket2, bool isExclusiveRandom = true) {
		var packToAdd = GetItemPack (itemPackId);

		//Add sure drops
		var sureDrops = packToAdd.sureDrops;
		var sureDropAmounts = packToAdd.sureDropAmounts;

		for (int i = 0; i < sureDrops.Length; ++i) {
			short canAdd = inventoryToAdd.HowMuchCanPlayerPick(sureDrops[i]);
			// Limits the grant to what the inventory can still take. Example: with room for 3 and
			// 5 in the pack, only 3 are added.
			short amountToAdd = Math.Min(canAdd, sureDropAmounts[i]);
			inventoryToAdd.AddItemToInventory(sureDrops[i], amountToAdd);
		}

		//Add random bucket 1 drops
		var numberToRoll = packToAdd.numberOfRandomDropsBucket1;
		var randomBucketDrops = packToAdd.randomDropsBucket1;
		var randomBucketDropWeigths = packToAdd.randomDropWeightsBucket1;
		var randomBucketDropAmounts = packToAdd.randomDropAmountsBucket1;

		HelperRollItemsFromPackAndAddToInventory (randomBucketDrops, randomBucketDropWeigths, randomBucketDropAmounts, numberToRoll, inventoryToAdd, randomBucket1, isExclusiveRandom);

		//Add random bucket 2 drops
		numberToRoll = packToAdd.numberOfRandomDropsBucket2;
		randomBucketDrops = packToAdd.randomDropsBucket2;
		randomBucketDropWeigths = packToAdd.randomDropWeightsBucket2;
		randomBucketDropAmounts = packToAdd.randomDropAmountsBucket2;

		HelperRollItemsFromPackAndAddToInventory (randomBucketDrops, randomBucketDropWeigths, randomBucketDropAmounts, numberToRoll, inventoryToAdd, randomBucket2, isExclusiveRandom);
	}

	/// <summary>
	/// Fills a shuffle bag with each entry's index at that entry's weight. It then pulls indexes,
	/// grants an index the first time it comes up and records it in randomBucket, until
	/// numberOfRandomDropsBucket distinct items have been granted.
	/// </summary>
	private static void HelperRollItemsFromPackAndAddToInventory(PlayerData.InventoryKey[] randomDropsBucket, int[] randomDropWeightsBucket, byte[] randomDropAmountsBucket,
		byte numberOfRandomDropsBucket, PlayerData inventoryToAdd, List<int> randomBucket, bool isExclusiveRandom) {
		// Add random drops
		if (randomDropsBucket.Length > 0 && numberOfRandomDropsBucket > 0) {
			int totalWeight = 0;
			var shuffleBag = new ShuffleBagInt();
			for (int i = 0; i < randomDropsBucket.Length; ++i) {
				shuffleBag.Add (i, randomDropWeightsBucket [i]);
				totalWeight += randomDropWeightsBucket [i];
			}

			byte numberOfItemsRolled = 0;
			// Capping the loop at totalWeight draws bounds it even when repeats keep coming up, so
			// fewer distinct items than requested can result. Example: weights {3, 1} allow at
			// most 4 draws.
			for (int i = 0; i < totalWeight; ++i) {
				int dropIndex = shuffleBag.Next ();
				// randomBucket is read as well as filled, so any index already in the list passed
				// in is never granted again by this call.
				if (!isExclusiveRandom || !randomBucket.Contains (dropIndex)) {
					randomBucket.Add (dropIndex);
					var itemToAdd = randomDropsBucket [dropIndex];
					short canAdd = inventoryToAdd.HowMuchCanPlayerPick (itemToAdd);
					// Limits the grant to what the inventory can still take, the same as for
					// guaranteed items.
					short amountToAdd = Math.Min (canAdd, randomDropAmountsBucket [dropIndex]);
					inventoryToAdd.AddItemToInventory (itemToAdd, amountToAdd);
					numberOfItemsRolled += 1;
					if (numberOfItemsRolled >= numberOfRandomDropsBucket) {
						break;
					}
				}
			}
		}
	}
}
