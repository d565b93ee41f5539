using UnityEngine;
using Kernys.Bson;

public class NetherGiftBoxData : WorldItemBase, IGiftBox
{	
	//Vars
	#region VARS
	
	//bson keys
	static readonly string itemInventoryKeyAsIntKey = "itemInventoryKeyAsInt";
	static readonly string itemAmountKey = "itemAmount";
    static readonly string inventoryDataKey = "inventoryData";
    static readonly string takeAmountKey = "takeAmount";
	
	//vars
	public int itemInventoryKeyAsInt = 0;
	public int itemAmount = 0;
    public InventoryItemBase inventoryData;
    public int takeAmount = 1;

    #endregion //VARS
	
	
	//Network methods
	#region NETWORK
	
	//constructor required for the WorldDataDictionary
	public NetherGiftBoxData() : base(0, World.BlockType.NetherGiftBox) { }
	
	//constructor required for the WorldItemFactory
	public NetherGiftBoxData(int itemId) : base(itemId, World.BlockType.NetherGiftBox) { }
	
	//methods for network, saving and loading
	public override BSONObject GetAsBSON()
	{	
		BSONObject myData = new BSONObject();
		
		WriteBaseDataToBSON(myData, this.GetType().Name);
		
		//custom data for save and load
		myData[itemInventoryKeyAsIntKey] = this.itemInventoryKeyAsInt;
		myData[itemAmountKey] = this.itemAmount;

        if(this.inventoryData != null)
        {
            myData[inventoryDataKey] = this.inventoryData.GetAsBSON();
        }

        myData[takeAmountKey] = this.takeAmount;
        
		return myData;
	}
	
	public override void SetViaBSON(BSONObject bson)
	{
		ReadBaseDataFromBSON(bson);
		
		//custom data for save and load
		if (bson.ContainsKey(itemInventoryKeyAsIntKey)) 
		{
			this.itemInventoryKeyAsInt = (int)bson[itemInventoryKeyAsIntKey];
		}
		if (bson.ContainsKey(itemAmountKey)) 
		{
			this.itemAmount = (int)bson[itemAmountKey];
		}

        if (bson.ContainsKey(inventoryDataKey))
        {
            BSONObject inventoryData = bson[inventoryDataKey] as BSONObject;
            var data = InventoryDataFactory.SpawnDataClassForEnum(InventoryItemBase.GetBlockTypeViaClassNameInBSON(inventoryData));
            if (data != null)
            {
                data.SetViaBSON(inventoryData);
                this.inventoryData = data;
            }
            else
            {
                this.inventoryData = null;
            }
        }

        if (bson.ContainsKey(takeAmountKey))
        {
            this.takeAmount = (int)bson[takeAmountKey];
        }
    }
	
	//validates a BSON from the server to be no manipulated with "cheating" values
	public override bool DoesValidate(BSONObject bson)
	{
		if (!ValidateKeys(bson))
		{
			return false;
		}
		
		return true;
	}
	
	//used internal for validation above
	bool ValidateKeys(BSONObject bson)
	{
		return bson.ContainsKey(itemInventoryKeyAsIntKey) && 
			   bson.ContainsKey(itemAmountKey) &&
               bson.ContainsKey(takeAmountKey);
	}
	
	#endregion //NETWORK


	//Methods
	#region METHODS

    public bool GetIsSomethingIn()
    {
        return itemAmount > 0;
    }

    //gets the stored item inventory key
    public PlayerData.InventoryKey GetItemInventoryKey()
    {
        return PlayerData.InventoryKey.IntToInventoryKey(itemInventoryKeyAsInt);
    }

    //adds an item to the gift box
    public void AddItemToGiftBox(PlayerData.InventoryKey itemIk, int amount, InventoryItemBase inventoryItemBase)
    {
        //if the giftbox is empty we can add
        if(itemInventoryKeyAsInt == PlayerData.InventoryKey.InventoryKeyToInt(PlayerData.InventoryKey.GetNoneBlockKey()) && itemAmount == 0)
        {         
            //set the new key
            this.itemInventoryKeyAsInt = PlayerData.InventoryKey.InventoryKeyToInt(itemIk);

            //set the amount
            this.itemAmount = amount;

            this.inventoryData = inventoryItemBase;
        }

        //add or subtract the amount when its the same key
        else if(GetItemInventoryKey() == itemIk)
        {
            this.itemAmount = this.itemAmount + amount;

            this.inventoryData = inventoryItemBase;
        }
    }

    //removes an item from the giftbox
    public void RemoveItemFromGiftBox()
    {
        this.itemInventoryKeyAsInt = PlayerData.InventoryKey.InventoryKeyToInt(PlayerData.InventoryKey.GetNoneBlockKey());
        this.itemAmount = 0;
        this.inventoryData = null;
    }

    public void SetTakeAmount(int takeAmount)
    {
        if(this.itemAmount >= takeAmount && takeAmount > 0)
        {
            this.takeAmount = takeAmount;
        }
        else
        {
            this.takeAmount = 0;
        }
    }

    public int GetTakeAmount()
    {
        if(this.takeAmount > 0 && this.takeAmount <= ConfigData.maxItemsPerSlot)
        {
            return this.takeAmount;
        }
        else
        {
            this.takeAmount = 1;
            return this.takeAmount;
        }
    }

    public void AdjustAmountInGiftBox(int newAmount)
    {
        this.itemAmount = newAmount;
    }

    public int GetItemAmount()
    {
        return this.itemAmount;
    }

    public InventoryItemBase GetInventoryData()
    {
        return this.inventoryData;
    }

	#endregion //METHODS
}
