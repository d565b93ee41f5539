/*
 * The base of every world item record (the *Data classes): the item's id in its world, its block
 * type, the direction it faces, whether its animation runs and whether it shows its other sprite.
 * Each record writes these with WriteBaseDataToBSON next to its own fields, tagged with its class
 * name, and reads them back with ReadBaseDataFromBSON. World loads an item from such a document by
 * its block type through DataFactory, or by the class name when the block type has no record.
 */
using System;
using System.Xml.Serialization;
using Kernys.Bson;

public abstract class WorldItemBase
{
    public static readonly string classKey = "class";
    public static readonly string itemIdKey = "itemId";
    public static readonly string blockTypeKey = "blockType";
    public static readonly string blockDirectionKey = "blockDirection";
    public static readonly string isAnimationOnKey = "animOn";
    public static readonly string useAnotherSpriteKey = "anotherSprite";

    public int itemId;
    public World.BlockType blockType;
    public BlockDirection blockDirection = BlockDirection.None;
    public bool isAnimationOn;
    public bool useAnotherSprite;
    /// <summary>
    /// While a trap's animation is in its damaging frames (set by SpriteAnimation); not stored.
    /// </summary>
    [XmlIgnore]
    public bool doDamageNow;

    public WorldItemBase(int itemId, World.BlockType blockType)
    {
        this.itemId = itemId;
        this.blockType = blockType;
    }

    protected void WriteBaseDataToBSON(BSONObject bson, string className)
    {
        bson[classKey] = className;
        bson[itemIdKey] = itemId;
        bson[blockTypeKey] = (int)blockType;
        bson[blockDirectionKey] = (int)blockDirection;
        bson[isAnimationOnKey] = isAnimationOn;
        bson[useAnotherSpriteKey] = useAnotherSprite;
    }

    /// <summary>
    /// A missing key keeps the current value.
    /// </summary>
    protected void ReadBaseDataFromBSON(BSONObject bson)
    {
        if (bson.ContainsKey(itemIdKey))
        {
            itemId = bson[itemIdKey].int32Value;
        }
        if (bson.ContainsKey(blockTypeKey))
        {
            blockType = (World.BlockType)bson[blockTypeKey].int32Value;
        }
        if (bson.ContainsKey(blockDirectionKey))
        {
            blockDirection = (BlockDirection)bson[blockDirectionKey].int32Value;
        }
        if (bson.ContainsKey(isAnimationOnKey))
        {
            isAnimationOn = (bool)bson[isAnimationOnKey];
        }
        if (bson.ContainsKey(useAnotherSpriteKey))
        {
            useAnotherSprite = (bool)bson[useAnotherSpriteKey];
        }
    }

    public virtual BSONObject GetAsBSON()
    {
        BSONObject bson = new BSONObject();
        WriteBaseDataToBSON(bson, GetType().Name);
        return bson;
    }

    public virtual void SetViaBSON(BSONObject bson)
    {
        ReadBaseDataFromBSON(bson);
    }

    public virtual bool DoesValidate(BSONObject bson)
    {
        return true;
    }

    /// <summary>
    /// Builds the record a document describes: by its block type through DataFactory, else by its
    /// class name. Returns null when neither names a record.
    /// </summary>
    public static WorldItemBase CreateFromBSON(BSONObject bson)
    {
        WorldItemBase item = null;
        if (bson.ContainsKey(blockTypeKey))
        {
            item = DataFactory.SpawnDataClassForEnum((World.BlockType)bson[blockTypeKey].int32Value);
        }
        if (item == null && bson.ContainsKey(classKey))
        {
            Type type = Type.GetType((string)bson[classKey]);
            if (type != null && typeof(WorldItemBase).IsAssignableFrom(type) && !type.IsAbstract)
            {
                item = (WorldItemBase)Activator.CreateInstance(type);
            }
        }
        if (item != null)
        {
            item.SetViaBSON(bson);
        }
        return item;
    }
}
