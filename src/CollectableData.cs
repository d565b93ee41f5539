/*
 * A pile lying in the world that a player can pick up: its id in the world, what it is (block type
 * and inventory item type, or a gem of some GemType), how many, and where, in map units (posX,
 * posY may fall between tiles). Its BSON form names each field by its CollectableKeys member, e.g.
 * "CollectableIDKey", "BlockTypeKey", "PosXKey".
 */
using Kernys.Bson;

public class CollectableData
{
    public int id = -1;
    public World.BlockType blockType = World.BlockType.None;
    public short amount;
    public PlayerData.InventoryItemType inventoryItemType = PlayerData.InventoryItemType.Block;
    public float posX;
    public float posY;
    public bool isGem;
    public World.GemType gemType = World.GemType.Gem1;

    public CollectableData()
    {
    }

    /// <summary>
    /// An item pile with no place yet, as a drop or trash message names it.
    /// </summary>
    public CollectableData(World.BlockType blockType, short amount, PlayerData.InventoryItemType inventoryItemType)
    {
        this.blockType = blockType;
        this.amount = amount;
        this.inventoryItemType = inventoryItemType;
    }

    public CollectableData(int id, World.BlockType blockType, short amount, PlayerData.InventoryItemType inventoryItemType, float posX, float posY)
    {
        this.id = id;
        this.blockType = blockType;
        this.amount = amount;
        this.inventoryItemType = inventoryItemType;
        this.posX = posX;
        this.posY = posY;
    }

    public CollectableData(int id, short amount, float posX, float posY, World.GemType gemType)
    {
        this.id = id;
        this.amount = amount;
        this.posX = posX;
        this.posY = posY;
        this.isGem = true;
        this.gemType = gemType;
    }

    public CollectableData(BSONObject bson)
    {
        SetViaBSON(bson);
    }

    public BSONObject GetAsBSON()
    {
        BSONObject bson = new BSONObject();
        bson[Key(CollectableKeys.CollectableIDKey)] = id;
        bson[Key(CollectableKeys.BlockTypeKey)] = (int)blockType;
        bson[Key(CollectableKeys.AmountKey)] = (int)amount;
        bson[Key(CollectableKeys.InventoryTypeKey)] = (int)inventoryItemType;
        bson[Key(CollectableKeys.PosXKey)] = (double)posX;
        bson[Key(CollectableKeys.PosYKey)] = (double)posY;
        bson[Key(CollectableKeys.IsGemKey)] = isGem;
        bson[Key(CollectableKeys.GemType)] = (int)gemType;
        return bson;
    }

    /// <summary>
    /// A missing key keeps the current value.
    /// </summary>
    public void SetViaBSON(BSONObject bson)
    {
        if (bson.ContainsKey(Key(CollectableKeys.CollectableIDKey)))
        {
            id = bson[Key(CollectableKeys.CollectableIDKey)].int32Value;
        }
        if (bson.ContainsKey(Key(CollectableKeys.BlockTypeKey)))
        {
            blockType = (World.BlockType)bson[Key(CollectableKeys.BlockTypeKey)].int32Value;
        }
        if (bson.ContainsKey(Key(CollectableKeys.AmountKey)))
        {
            amount = (short)bson[Key(CollectableKeys.AmountKey)].int32Value;
        }
        if (bson.ContainsKey(Key(CollectableKeys.InventoryTypeKey)))
        {
            inventoryItemType = (PlayerData.InventoryItemType)bson[Key(CollectableKeys.InventoryTypeKey)].int32Value;
        }
        if (bson.ContainsKey(Key(CollectableKeys.PosXKey)))
        {
            posX = (float)bson[Key(CollectableKeys.PosXKey)].doubleValue;
        }
        if (bson.ContainsKey(Key(CollectableKeys.PosYKey)))
        {
            posY = (float)bson[Key(CollectableKeys.PosYKey)].doubleValue;
        }
        if (bson.ContainsKey(Key(CollectableKeys.IsGemKey)))
        {
            isGem = (bool)bson[Key(CollectableKeys.IsGemKey)];
        }
        if (bson.ContainsKey(Key(CollectableKeys.GemType)))
        {
            gemType = (World.GemType)bson[Key(CollectableKeys.GemType)].int32Value;
        }
    }

    public PlayerData.InventoryKey GetInventoryKey()
    {
        return new PlayerData.InventoryKey(blockType, inventoryItemType);
    }

    public static void StoreCollectableIdToBSON(int id, BSONObject bson)
    {
        bson[Key(CollectableKeys.CollectableIDKey)] = id;
    }

    public static int GetCollectableIdFromBSON(BSONObject bson)
    {
        return bson[Key(CollectableKeys.CollectableIDKey)].int32Value;
    }

    private static string Key(CollectableKeys key)
    {
        return key.ToString();
    }
}
