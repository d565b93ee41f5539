/*
 * Stores a safe's contents as two parallel integer lists: packed inventory keys and their amounts.
 * It also keeps a slot limit and a set of prohibited item types kept as bytes. GetAsBSON writes
 * all four under fixed keys. SetViaBSON restores whichever keys are present, and DoesValidate
 * demands all of them. The IStorage methods read and edit slots by zero-based index and always
 * touch both lists together, so index i in one list matches index i in the other.
 */
using Kernys.Bson;
using System.Collections.Generic;

public class SafeData : WorldItemBase, IStorage {

    /// <summary>
    /// Parallel to storageItemsAmounts: entry i is the packed key whose count is
    /// storageItemsAmounts[i], so both lists must always keep the same length.
    /// </summary>
    public List<int> storageItemsAsInventoryKeys = new List<int>();
    public List<int> storageItemsAmounts = new List<int>();
    /// <summary>
    /// AddItemToStorage does not consult this limit, so callers must compare GetNumberOfItems with
    /// GetMaxNumberOfItems before adding.
    /// </summary>
    public int maxStorageItems = 4;
    /// <summary>
    /// Each byte is an InventoryItemType value; the empty default prohibits nothing.
    /// </summary>
    public byte[] prohibitedItemTypes = new byte[0];

    private static readonly string storageItemsAsInventoryKeysKey = "storageItemsAsInventoryKeys";
    private static readonly string storageItemsAmountsKey = "storageItemsAmounts";
    private static readonly string maxStorageItemsKey = "maxStorageItems";
    private static readonly string prohibitedItemTypesKey = "prohibitedItemTypes";

    public SafeData() : base(0, World.BlockType.Safe) {
    }

    public SafeData(int itemId) : base(itemId, World.BlockType.Safe) {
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
    /// A missing key leaves that field at its current value rather than resetting it. Present lists
    /// and arrays replace the existing ones wholesale.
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
    /// Stricter than SetViaBSON, which tolerates missing keys: all four must exist for a document
    /// to validate.
    /// </summary>
    private bool ValidateKeys(BSONObject bson) { 
        return bson.ContainsKey(storageItemsAsInventoryKeysKey) &&
               bson.ContainsKey(storageItemsAmountsKey) &&
               bson.ContainsKey(maxStorageItemsKey) &&
               bson.ContainsKey(prohibitedItemTypesKey);
    }

    public bool GetIsSomethingIn() {
        // Emptiness is judged from the key list alone, which relies on the two lists staying
        // aligned.
        return storageItemsAsInventoryKeys.Count > 0;
    }

    public int GetMaxNumberOfItems() {
        return maxStorageItems;
    }

    public PlayerData.InventoryItemType[] GetProhibitedItemTypes() {

        PlayerData.InventoryItemType[] returnArray = new PlayerData.InventoryItemType[prohibitedItemTypes.Length];

        for (int i = 0; i < prohibitedItemTypes.Length; i++) {
            // Each byte is cast straight to the enum, so a stored byte 2 becomes the item type
            // whose value is 2.
            returnArray[i] = (PlayerData.InventoryItemType)prohibitedItemTypes[i];
        }

        return returnArray;
    }

    /// <summary>
    /// Linear scan over the decoded prohibited types; an empty list allows every item.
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
        // The index must be below GetNumberOfItems. The stored int is unpacked with
        // IntToInventoryKey, the inverse of the InventoryKeyToInt used when adding.
        return PlayerData.InventoryKey.IntToInventoryKey(storageItemsAsInventoryKeys[zeroBasedSlotNumber]);
    }

    public short GetInventoryAmountOfSlot(int zeroBasedSlotNumber) {
        // Amounts are kept as int but exposed as short. An amount outside the short range would
        // wrap, for example 40000 becomes -25536, but amounts only enter as short values.
        return (short)storageItemsAmounts[zeroBasedSlotNumber];
    }

    /// <summary>
    /// Appends to both lists in one step so the new item and its amount share the same slot index.
    /// </summary>
    public void AddItemToStorage(PlayerData.InventoryKey item, short amount) {
        storageItemsAsInventoryKeys.Add(PlayerData.InventoryKey.InventoryKeyToInt(item));
        storageItemsAmounts.Add(amount);
    }

    /// <summary>
    /// Only the amount changes; setting it to zero keeps the slot, and removal needs
    /// RemoveItemFromStorage.
    /// </summary>
    public void AdjustAmountInStorage(int zeroBasedSlotNumber, short newAmount) {
        storageItemsAmounts[zeroBasedSlotNumber] = newAmount;
    }

    /// <summary>
    /// Removes from both lists so they stay aligned; every later slot shifts down by one index.
    /// </summary>
    public void RemoveItemFromStorage(int zeroBasedSlotNumber) {
        storageItemsAsInventoryKeys.RemoveAt(zeroBasedSlotNumber);
        storageItemsAmounts.RemoveAt(zeroBasedSlotNumber);
    }
}
