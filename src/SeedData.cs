/*
 * A seed planted in the world: what grows (blockType), where (position), when it is grown
 * (growthEndTime, server time) and how long the whole growth takes, and whether it already got
 * its second seed (crossbred). The map cell itself holds BlockType.Tree.
 */
using System;
using Kernys.Bson;
using BasicTypes;

public class SeedData
{
    public static readonly string blockTypeKey = "blockType";
    public static readonly string growthEndTimeKey = "growthEndTime";
    public static readonly string growthDurationInSecondsKey = "growthDurationInSeconds";
    public static readonly string isAlreadyCrossBredKey = "isAlreadyCrossBred";

    public World.BlockType blockType = World.BlockType.None;
    public Vector2i position;
    public DateTime growthEndTime = DateTime.MinValue;
    public int growthDurationInSeconds;
    public bool isAlreadyCrossBred;

    public SeedData()
    {
    }

    public SeedData(World.BlockType blockType, Vector2i position, DateTime growthEndTime, int growthDurationInSeconds)
    {
        this.blockType = blockType;
        this.position = position;
        this.growthEndTime = growthEndTime;
        this.growthDurationInSeconds = growthDurationInSeconds;
    }

    public SeedData(BSONObject bson)
    {
        SetViaBSON(bson);
    }

    /// <summary>
    /// A second seed can be planted onto a tree only while it still grows.
    /// </summary>
    public DateTime GetLastPossibleCrossbreedTime()
    {
        return growthEndTime;
    }

    public BSONObject GetAsBSON()
    {
        BSONObject bson = new BSONObject();
        bson[blockTypeKey] = (int)blockType;
        position.StoreToBSON(bson);
        bson[growthEndTimeKey] = growthEndTime;
        bson[growthDurationInSecondsKey] = growthDurationInSeconds;
        bson[isAlreadyCrossBredKey] = isAlreadyCrossBred;
        return bson;
    }

    /// <summary>
    /// A missing key keeps the current value.
    /// </summary>
    public void SetViaBSON(BSONObject bson)
    {
        if (bson.ContainsKey(blockTypeKey))
        {
            blockType = (World.BlockType)bson[blockTypeKey].int32Value;
        }
        if (bson.ContainsKey(Vector2i.xKey) && bson.ContainsKey(Vector2i.yKey))
        {
            position = Vector2i.GetFromBSON(bson);
        }
        if (bson.ContainsKey(growthEndTimeKey))
        {
            growthEndTime = bson[growthEndTimeKey].dateTimeValue;
        }
        if (bson.ContainsKey(growthDurationInSecondsKey))
        {
            growthDurationInSeconds = bson[growthDurationInSecondsKey].int32Value;
        }
        if (bson.ContainsKey(isAlreadyCrossBredKey))
        {
            isAlreadyCrossBred = bson[isAlreadyCrossBredKey].boolValue;
        }
    }
}
