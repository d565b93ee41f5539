/*
 * Stores a small chest's contents as two parallel integer lists: packed inventory keys and their
 * amounts. It also keeps a slot limit and prohibited item types kept as bytes. All four are
 * written to BSON under fixed keys. Loading restores whichever keys are present, and validation
 * insists on all of them. The IStorage methods address slots by zero-based index and change both
 * lists together so their indexes stay matched.
 */
using Kernys.Bson;
using System.Collections.Generic;

public class SmallChestData : WorldItemBase, IStorage {

    /// <summary>
    /// Entry i is the packed key whose count sits at storageItemsAmounts[i]; both lists must keep
    /// equal length.
    /// </summary>
    public List<int> storageItemsAsInventoryKeys = new List<int>();
    public List<int> storageItemsAmounts = new List<int>();
    /// <summary>
    /// AddItemToStorage ignores this limit, so callers must check GetNumberOfItems against
    /// GetMaxNumberOfItems first.
    /// </summary>
    public int maxStorageItems = 4;
    /// <summary>
    /// Holds InventoryItemType values as bytes; the empty default forbids nothing.
    /// </summary>
    public byte[] prohibitedItemTypes = new byte[0];

    private static readonly string storageItemsAsInventoryKeysKey = "storageItemsAsInventoryKeys";
    private static readonly string storageItemsAmountsKey = "storageItemsAmounts";
    private static readonly string maxStorageItemsKey = "maxStorageItems";
    private static readonly string prohibitedItemTypesKey = "prohibitedItemTypes";

    public SmallChestData() : base(0, World.BlockType.SmallChest) {
    }

    public SmallChestData(int itemId) : base(itemId, World.BlockType.SmallChest) {
    }

    public override BSONObject GetAsBSON() {
        BSONObject bson = new BSONObject();
        WriteBaseDataToBSON(bson, GetType().Name);
        bson[storageItemsAsInventoryKeysKey] = storageItemsAsInventoryKeys;
        bson[storageItemsAmountsKey] = storageItemsAmounts;
        bson[maxStorageItemsKey] = maxStorageItems;
        bson[prohibitedItemTypesKey] = prohibitedItemTypes;
        return bson;
    }

    /// <summary>
    /// Missing keys leave fields at their current values. Present lists and arrays replace the old
    /// ones outright.
    /// </summary>
    public override void SetViaBSON(BSONObject bson) {
        ReadBaseDataFromBSON(bson);

        if (bson.ContainsKey(storageItemsAsInventoryKeysKey)) {
            storageItemsAsInventoryKeys = (List<int>)bson[storageItemsAsInventoryKeysKey];
        }
        if (bson.ContainsKey(storageItemsAmountsKey)) {
            storageItemsAmounts = (List<int>)bson[storageItemsAmountsKey];
        }
        if (bson.ContainsKey(maxStorageItemsKey)) { 
            maxStorageItems = (int)bson[maxStorageItemsKey];
        }
        if (bson.ContainsKey(prohibitedItemTypesKey)) { 
            prohibitedItemTypes = (byte[])bson[prohibitedItemTypesKey];
        }
    }

    public override bool DoesValidate(BSONObject bson) {
        if (!ValidateKeys(bson)) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Requires every storage key, which is stricter than SetViaBSON's tolerance for missing ones.
    /// </summary>
    private bool ValidateKeys(BSONObject bson) { 
        return bson.ContainsKey(storageItemsAsInventoryKeysKey) &&
               bson.ContainsKey(storageItemsAmountsKey) &&
               bson.ContainsKey(maxStorageItemsKey) &&
               bson.ContainsKey(prohibitedItemTypesKey);
    }

    public bool GetIsSomethingIn() {
        // Only the key list is checked, which depends on both lists staying aligned.
        return storageItemsAsInventoryKeys.Count > 0;
    }

    public int GetMaxNumberOfItems() {
        return maxStorageItems;
    }

    public PlayerData.InventoryItemType[] GetProhibitedItemTypes() {

        PlayerData.InventoryItemType[] returnArray = new PlayerData.InventoryItemType[prohibitedItemTypes.Length];

        for (int i = 0; i < prohibitedItemTypes.Length; i++) {
            // Each byte is cast directly, so a stored byte 1 maps to the item type whose enum
            // value is 1.
            returnArray[i] = (PlayerData.InventoryItemType)prohibitedItemTypes[i];
        }

        return returnArray;
    }

    /// <summary>
    /// Checks the item type against every prohibited type in turn; with no prohibited types
    /// everything is allowed.
    /// </summary>
    public bool IsAllowedToStoreItem(PlayerData.InventoryKey ik) {
        PlayerData.InventoryItemType[] prohibitedItems = GetProhibitedItemTypes();
        for (int i = 0; i < prohibitedItems.Length; i++) {
            if (prohibitedItems[i] == ik.itemType) {
                return false;
            }
        }
        return true;
    }

    public int GetNumberOfItems() {
        return storageItemsAsInventoryKeys.Count;
    }

    public PlayerData.InventoryKey GetInventoryKeyOfSlot(int zeroBasedSlotNumber) {
        // The index must be below GetNumberOfItems. IntToInventoryKey reverses the
        // InventoryKeyToInt packing done in AddItemToStorage.
        return PlayerData.InventoryKey.IntToInventoryKey(storageItemsAsInventoryKeys[zeroBasedSlotNumber]);
    }

    public short GetInventoryAmountOfSlot(int zeroBasedSlotNumber) {
        // The int amount is narrowed to short. Values beyond the short range would wrap, for
        // example 40000 to -25536, but amounts only arrive as shorts.
        return (short)storageItemsAmounts[zeroBasedSlotNumber];
    }

    /// <summary>
    /// Adds the key and its amount at the same new index at the end of both lists.
    /// </summary>
    public void AddItemToStorage(PlayerData.InventoryKey item, short amount) {
        storageItemsAsInventoryKeys.Add(PlayerData.InventoryKey.InventoryKeyToInt(item));
        storageItemsAmounts.Add(amount);
    }

    /// <summary>
    /// Changes only the count; a zero amount leaves the slot in place until RemoveItemFromStorage
    /// is called.
    /// </summary>
    public void AdjustAmountInStorage(int zeroBasedSlotNumber, short newAmount) {
        storageItemsAmounts[zeroBasedSlotNumber] = newAmount;
    }

    /// <summary>
    /// Removes the slot from both lists so they remain aligned; every later slot's index drops by
    /// one.
    /// </summary>
    public void RemoveItemFromStorage(int zeroBasedSlotNumber) {
        storageItemsAsInventoryKeys.RemoveAt(zeroBasedSlotNumber);
        storageItemsAmounts.RemoveAt(zeroBasedSlotNumber);
    }
}
