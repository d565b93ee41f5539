using System;
using System.Collections.Generic;
using Kernys.Bson;
using UnityEngine;


	public class WardrobeData : WorldItemBase, IStorage
{
    

	private static readonly string storageItemsAsInventoryKeysKey = "storageItemsAsInventoryKeys";
	private static readonly string storageItemsAmountsKey = "storageItemsAmounts";
	private static readonly string maxStorageItemsKey = "maxStorageItems";
    private static readonly string prohibitedItemTypesKey = "prohibitedItemTypes";

    public List<int> storageItemsAsInventoryKeys = new List<int>();
    public List<int> storageItemsAmounts = new List<int>();
    public int maxStorageItems = 4;
    public byte[] prohibitedItemTypes = new byte[] { (byte)PlayerData.InventoryItemType.Gear,
                                                   (byte)PlayerData.InventoryItemType.Block,
                                                   (byte)PlayerData.InventoryItemType.Plant,
                                                   (byte)PlayerData.InventoryItemType.Consumable,
                                                   (byte)PlayerData.InventoryItemType.Decoration,
                                                   (byte)PlayerData.InventoryItemType.Music,
                                                   (byte)PlayerData.InventoryItemType.FightingGear}; //if new item types were to be added, previously longterm storages with empty lists would no longer be valid by default

    public WardrobeData() : base(0, World.BlockType.Wardrobe)
    {
    }

    public WardrobeData( int itemId ) : base(itemId, World.BlockType.Wardrobe)
    {
    }

    public override BSONObject GetAsBSON()
    {
        BSONObject returnValue = new BSONObject();
        WriteBaseDataToBSON(returnValue, GetType().Name);
        returnValue[storageItemsAsInventoryKeysKey] = storageItemsAsInventoryKeys;
        returnValue[storageItemsAmountsKey] = storageItemsAmounts;
        returnValue[maxStorageItemsKey] = maxStorageItems;
        returnValue[prohibitedItemTypesKey] = prohibitedItemTypes;
       return returnValue;
    }

    public override void SetViaBSON( BSONObject bson )
    {
        ReadBaseDataFromBSON(bson);
        if(bson.ContainsKey(storageItemsAsInventoryKeysKey))
        {
            storageItemsAsInventoryKeys = (List<System.Int32>)bson[storageItemsAsInventoryKeysKey];
        }
        if(bson.ContainsKey(storageItemsAmountsKey))
        {
            storageItemsAmounts = (List<System.Int32>)bson[storageItemsAmountsKey];
        }
        if(bson.ContainsKey(maxStorageItemsKey))
        {
            maxStorageItems = (System.Int32)bson[maxStorageItemsKey];
        }
        if(bson.ContainsKey(prohibitedItemTypesKey))
        {
            prohibitedItemTypes = (Byte[])bson[prohibitedItemTypesKey];
        }
    }

    public override bool DoesValidate(BSONObject bson)
    {
        if (!ValidateKeys(bson))
            return false;

        return true;
    }

    private bool ValidateKeys(BSONObject bson)
    {
        return bson.ContainsKey(storageItemsAsInventoryKeysKey)
        && bson.ContainsKey(storageItemsAmountsKey)
        && bson.ContainsKey(maxStorageItemsKey)
        && bson.ContainsKey(prohibitedItemTypesKey);
    }

    
    /// <summary>
    /// Gets if something is in storage.
    /// </summary>
    /// <returns><c>true</c>, if is something is in storage, <c>false</c> otherwise.</returns>
    public bool GetIsSomethingIn()
    {
        return storageItemsAsInventoryKeys.Count > 0;
    }
    
    /// <summary>
    /// Gets the max number of items allowed in storage.
    /// </summary>
    /// <returns>The max number of items allowed in storage.</returns>
    public int GetMaxNumberOfItems()
    {
        return maxStorageItems;
    }
    
    /// <summary>
    /// Gets the prohibited item types.
    /// </summary>
    /// <returns>The prohibited item types.</returns>
    public PlayerData.InventoryItemType[] GetProhibitedItemTypes()
    {
        PlayerData.InventoryItemType[] returnValue = new PlayerData.InventoryItemType[prohibitedItemTypes.Length];
        for(int i = 0; i < prohibitedItemTypes.Length; i++)
        {
            returnValue[i] = (PlayerData.InventoryItemType)prohibitedItemTypes[i];
        }
        return returnValue;
    }
    
     /// <summary>
    /// Determines whether this instance is allowed to store item the specified ik.
    /// </summary>
    /// <returns><c>true</c> if this instance is allowed to store item the specified ik; otherwise, <c>false</c>.</returns>
    public bool IsAllowedToStoreItem(PlayerData.InventoryKey ik)
    {
        PlayerData.InventoryItemType[] types = GetProhibitedItemTypes();
        for(int i = 0; i < types.Length; i++)
        {
            if(types[i] == ik.itemType)
            {
                return false;
            }
        }
        return true;
    }
    
    /// <summary>
    /// Gets the number of items within storage.
    /// </summary>
    /// <returns>The number of items.</returns>
    public int GetNumberOfItems()
    {
        return storageItemsAsInventoryKeys.Count;
    }
    
    /// <summary>
    /// Gets the inventory key of a slot.
    /// </summary>
    /// <returns>The inventory key of slot.</returns>
    /// <param name="zeroBasedSlotNumber">6 for slot 7.</param>
    public PlayerData.InventoryKey GetInventoryKeyOfSlot(int zeroBasedSlotNumber)
    {
        return PlayerData.InventoryKey.IntToInventoryKey(storageItemsAsInventoryKeys[zeroBasedSlotNumber]);
    }
    
    /// <summary>
    /// Gets the amount of inventory of a slot.
    /// </summary>
    /// <returns>The inventory amount of slot.</returns>
    /// <param name="zeroBasedSlotNumber">6 for slot 7.</param>
    public short GetInventoryAmountOfSlot(int zeroBasedSlotNumber)
    {
        return (short)storageItemsAmounts[zeroBasedSlotNumber];
    }
    
    /// <summary>
    /// Adds an inventory item to storage.
    /// </summary>
    /// <param name="item">The InventoryKey to add.</param>
    /// <param name="amount">The amount of the item to add.</param>
    public void AddItemToStorage(PlayerData.InventoryKey item, short amount)
    {
        storageItemsAsInventoryKeys.Add(PlayerData.InventoryKey.InventoryKeyToInt(item));
        storageItemsAmounts.Add((int)amount);
    }
    
    /// <summary>
    /// Adjusts the amount of an inventory item already in storage.
    /// </summary>
    /// <param name="zeroBasedSlotNumber">The slot number.</param>
    /// <param name="newAmount">new amount.</param>
    public void AdjustAmountInStorage(int zeroBasedSlotNumber, short newAmount)
    {
        storageItemsAmounts[zeroBasedSlotNumber] = (int)newAmount;
    }
    
    /// <summary>
    /// Removes an item from storage.
    /// </summary>
    /// <param name="zeroBasedSlotNumber">The slot number.</param>
    public void RemoveItemFromStorage(int zeroBasedSlotNumber)
    {
        storageItemsAsInventoryKeys.RemoveAt(zeroBasedSlotNumber);
        storageItemsAmounts.RemoveAt(zeroBasedSlotNumber);
    }
}
