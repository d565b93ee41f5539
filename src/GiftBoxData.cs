using Kernys.Bson;

public class GiftBoxData : WorldItemBase, IGiftBox
{
	/// <summary>
	/// Stored as an int and converted through PlayerData.InventoryKey whenever it is compared or
	/// returned.
	/// </summary>
	public int itemInventoryKeyAsInt = 0;
	public int itemAmount = 0;	
	public InventoryItemBase inventoryData = null;
    public int takeAmount = 1;

    private static readonly string itemInventoryKeyAsIntKey = "itemInventoryKeyAsInt";
	private static readonly string itemAmountKey = "itemAmount";
	private static readonly string inventoryDataKey = "inventoryData";
	private static readonly string takeAmountKey = "takeAmount";

	public GiftBoxData() : base(0, World.BlockType.GiftBox)
	{
	}

	public GiftBoxData(int itemId) : base(itemId, World.BlockType.GiftBox)
	{
	}

	public override BSONObject GetAsBSON()
	{
		BSONObject bson = new BSONObject();
		WriteBaseDataToBSON(bson, GetType().Name);
		bson[itemInventoryKeyAsIntKey] = itemInventoryKeyAsInt;
		bson[itemAmountKey] = itemAmount;
		// The item is written only when present, so ValidateKeys leaves out its key.
		if (inventoryData != null)
        {
            bson[inventoryDataKey] = inventoryData.GetAsBSON();
        }
		bson[takeAmountKey] = takeAmount;
		return bson;
	}

	public override void SetViaBSON(BSONObject bson)
	{
		ReadBaseDataFromBSON(bson);
		if (bson.ContainsKey(itemInventoryKeyAsIntKey))
		{
			itemInventoryKeyAsInt = (int)bson[itemInventoryKeyAsIntKey];
		}
		if (bson.ContainsKey(itemAmountKey))
		{
			itemAmount = (int)bson[itemAmountKey];
		}
        if (bson.ContainsKey(inventoryDataKey))
        {
            BSONObject inventoryDataAsBSONObject = bson[inventoryDataKey] as BSONObject;
            // Creates a fresh item from the class name in its BSON and fills it from that BSON. A
            // null result from the factory clears the field, and a missing key keeps the current
            // item.
            InventoryItemBase tempData = InventoryDataFactory.SpawnDataClassForEnum(InventoryItemBase.GetBlockTypeViaClassNameInBSON(inventoryDataAsBSONObject));
            if (tempData != null)
            {
                tempData.SetViaBSON(inventoryDataAsBSONObject);
                inventoryData = tempData;
            }
            else
            {
                inventoryData = null;
            }
        }
		if (bson.ContainsKey(takeAmountKey))
        {
            takeAmount = (int)bson[takeAmountKey];
        }
	}

	public override bool DoesValidate(BSONObject bson)
	{
		if (!ValidateKeys(bson))
		{
			return false;
		}
		return true;
	}
	private bool ValidateKeys(BSONObject bson)
	{
		return bson.ContainsKey(itemInventoryKeyAsIntKey) && bson.ContainsKey(itemAmountKey) && bson.ContainsKey(takeAmountKey);
	}

	public bool GetIsSomethingIn()
	{
		// Decides from the amount alone, not from the key or the stored item.
		return itemAmount > 0;
	}

	public PlayerData.InventoryKey GetItemInventoryKey()
	{
		return PlayerData.InventoryKey.IntToInventoryKey(itemInventoryKeyAsInt);
	}

	public void AddItemToGiftBox(PlayerData.InventoryKey itemIk, int amount, InventoryItemBase inventoryItemBase)
	{
		// The box counts as empty only when it holds the none key and the amount is 0. For
		// example, a box holding 5 of key K becomes 8 after adding 3 of K, while adding a
		// different key changes nothing.
		if (itemInventoryKeyAsInt == PlayerData.InventoryKey.InventoryKeyToInt(PlayerData.InventoryKey.GetNoneBlockKey()) && this.itemAmount == 0)
		{
			itemInventoryKeyAsInt = PlayerData.InventoryKey.InventoryKeyToInt(itemIk);
			itemAmount = amount;
		}
		else if (PlayerData.InventoryKey.IntToInventoryKey(itemInventoryKeyAsInt) == itemIk)
		{
			this.itemAmount += amount;
		}
		else
		{
			return;
		}
        // Reached only after a fill or a top-up, so the stored item is replaced by the latest
        // caller's item.
        this.inventoryData = inventoryItemBase;
	}

    public void RemoveItemFromGiftBox()
    {
        itemInventoryKeyAsInt = PlayerData.InventoryKey.InventoryKeyToInt(PlayerData.InventoryKey.GetNoneBlockKey());
        itemAmount = 0;
        inventoryData = null;
    }

    public void SetTakeAmount(int takeAmount)
    {
        // For example, with 10 items stored, a request of 4 sets 4, while a request of 12 or of 0
        // sets 0.
        if (this.itemAmount >= takeAmount && takeAmount > 0)
            this.takeAmount = takeAmount;
        else
            this.takeAmount = 0;
    }

    public int GetTakeAmount()
    {
        // A value outside 1 to maxItemsPerSlot is reset to 1 and saved. This means the 0 left by
        // SetTakeAmount reads back as 1.
        if (takeAmount > 0 && takeAmount <= ConfigData.maxItemsPerSlot)
            return this.takeAmount;
        takeAmount = 1;
        return this.takeAmount;
    }

    public void AdjustAmountInGiftBox(int newAmount)
    {
        // Overwrites the amount without checks and leaves the key as it is, even when the new
        // amount is 0.
        this.itemAmount = newAmount;
    }

	public int GetItemAmount()
	{
		return itemAmount;
	}

    public InventoryItemBase GetInventoryData()
    {
        return this.inventoryData;
    }
}
