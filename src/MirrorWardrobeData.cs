/*
 * Stores a wardrobe block's contents as two parallel lists: inventory keys packed to ints, and
 * their amounts, where the same index in both describes one slot. GetAsBSON and SetViaBSON move
 * these lists, the slot cap and the blocked type codes to and from BSON. DoesValidate checks that
 * all four keys exist. The IStorage methods read and change the lists in place, so slot numbers
 * shift after a removal.
 */
using System.Collections.Generic;
using Kernys.Bson;

// This class holds data for a part of a virtual world that the player can interact with.
public class MirrorWardrobeData : WorldItemBase, IStorage
{
	/// <summary>
	/// Index i here pairs with index i of storageItemsAmounts, and every add and remove touches
	/// both lists together so they stay the same length.
	/// </summary>
	public List<int>	storageItemsAsInventoryKeys		= new List<int>();
	public List<int>	storageItemsAmounts				= new List<int>();
	public int			maxStorageItems					= 4;
	public byte[]		prohibitedItemTypes				= new byte[]{0, 1, 2, 3, 5, 6, 7};
	
	static private readonly string storageItemsAsInventoryKeysKey	= "storageItemsAsInventoryKeys";
	static private readonly string storageItemsAmountsKey			= "storageItemsAmounts";
	static private readonly string maxStorageItemsKey				= "maxStorageItems";
	static private readonly string prohibitedItemTypesKey			= "prohibitedItemTypes";

	public MirrorWardrobeData () : base(0, World.BlockType.MirrorWardrobe) {}
	public MirrorWardrobeData (int itemId) : base(itemId, World.BlockType.MirrorWardrobe) {}

	// Converters/Validators

    public override BSONObject GetAsBSON()
    {
		BSONObject bson = new BSONObject();
		WriteBaseDataToBSON(bson, this.GetType().Name);

		bson[storageItemsAsInventoryKeysKey] = storageItemsAsInventoryKeys;
		bson[storageItemsAmountsKey] = storageItemsAmounts;
		bson[maxStorageItemsKey] = maxStorageItems;
		bson[prohibitedItemTypesKey] = prohibitedItemTypes;

		return bson;
    }

    /// <summary>
    /// A key missing from the object leaves the current field value in place, so a partial object
    /// only overwrites what it carries; DoesValidate is the stricter check that demands all four.
    /// </summary>
    public override void SetViaBSON(BSONObject bson)
    {
		ReadBaseDataFromBSON(bson);

		if (bson.ContainsKey(storageItemsAsInventoryKeysKey))	storageItemsAsInventoryKeys	= (List<int>)bson[storageItemsAsInventoryKeysKey];
		if (bson.ContainsKey(storageItemsAmountsKey))			storageItemsAmounts			= (List<int>)bson[storageItemsAmountsKey];
		if (bson.ContainsKey(maxStorageItemsKey))				maxStorageItems				= (int)bson[maxStorageItemsKey];
		if (bson.ContainsKey(prohibitedItemTypesKey))			prohibitedItemTypes			= (byte[])bson[prohibitedItemTypesKey];
    }

    public override bool DoesValidate(BSONObject bson)
    {
		if (!ValidateKeys(bson)) return false;
		
		return true;
    }
	
	private bool ValidateKeys(BSONObject bson)
	{
		return (	bson.ContainsKey(storageItemsAsInventoryKeysKey) &&
					bson.ContainsKey(storageItemsAmountsKey) &&
					bson.ContainsKey(maxStorageItemsKey) &&
					bson.ContainsKey(prohibitedItemTypesKey));
	}

	//
	// IStorage
	//

	#region IStorage implementation

	public bool GetIsSomethingIn ()
	{
		return (storageItemsAsInventoryKeys.Count > 0);
	}

	public int GetMaxNumberOfItems ()
	{
		return maxStorageItems;
	}

	public PlayerData.InventoryItemType[] GetProhibitedItemTypes ()
	{
		PlayerData.InventoryItemType[] prohibitedTypes = new PlayerData.InventoryItemType[prohibitedItemTypes.Length];
		for (int i = 0; i < prohibitedItemTypes.Length; i++) prohibitedTypes[i] = (PlayerData.InventoryItemType)prohibitedItemTypes[i];
		return prohibitedTypes;
	}
	
	/// <summary>
	/// Rebuilds the converted array on every call and returns false at the first type equal to the
	/// key's itemType; an empty prohibited array allows every item.
	/// </summary>
	public bool IsAllowedToStoreItem (PlayerData.InventoryKey ik)
	{
		PlayerData.InventoryItemType[] prohibitedTypes = GetProhibitedItemTypes();
		for (int i = 0; i < prohibitedTypes.Length; i++)
			if (prohibitedTypes[i] == ik.itemType)
				return false;
		
		return true;
	}

	public int GetNumberOfItems ()
	{
		return storageItemsAsInventoryKeys.Count;
	}
	
	public PlayerData.InventoryKey GetInventoryKeyOfSlot (int zeroBasedSlotNumber)
	{
		// Slot numbers are zero-based list indices, and one outside 0..Count-1 makes the List
		// indexer throw ArgumentOutOfRangeException.
		return PlayerData.InventoryKey.IntToInventoryKey(storageItemsAsInventoryKeys[zeroBasedSlotNumber]);
	}
	
	public short GetInventoryAmountOfSlot (int zeroBasedSlotNumber)
	{
		// Amounts are kept as int but returned as short, so only the low 16 bits survive; for
		// example, a stored 70000 comes back as 4464.
		return (short)storageItemsAmounts[zeroBasedSlotNumber];
	}

	public void AddItemToStorage (PlayerData.InventoryKey item, short amount)
	{
		storageItemsAsInventoryKeys.Add(PlayerData.InventoryKey.InventoryKeyToInt(item));
		storageItemsAmounts.Add(amount);
	}
	
	public void AdjustAmountInStorage (int zeroBasedSlotNumber, short newAmount)
	{
		storageItemsAmounts[zeroBasedSlotNumber] = newAmount;
	}

	public void RemoveItemFromStorage (int zeroBasedSlotNumber)
	{
		// Removing from both lists keeps the pairing, and every later slot moves down one; for
		// example, removing slot 1 of 3 turns the old slot 2 into slot 1.
		storageItemsAsInventoryKeys.RemoveAt(zeroBasedSlotNumber);
		storageItemsAmounts.RemoveAt(zeroBasedSlotNumber);
	}

	#endregion

}
