/*
 * Serializes a yard lamp world item using only the shared base fields; no lamp-specific keys are
 * written or read.
 */
using Kernys.Bson;

public class YardLampData : WorldItemBase
{
    /// <summary>
    /// Without an id, the item starts with item id 0.
    /// </summary>
    public YardLampData()
        : base(0, World.BlockType.YardLamp)
    {
    }

    public YardLampData(int itemId)
        : base(itemId, World.BlockType.YardLamp)
    {
    }

    public override BSONObject GetAsBSON()
    {
        BSONObject ret = new BSONObject();
        // GetType().Name gives the runtime class name, so a derived class would be tagged with its
        // own name.
        WriteBaseDataToBSON(ret, GetType().Name);
        return ret;
    }

    public override void SetViaBSON(BSONObject bson)
    {
        ReadBaseDataFromBSON(bson);
    }

    public override bool DoesValidate(BSONObject bson)
    {
        if (!ValidateKeys(bson))
            return false;

        return true;
    }

    private bool ValidateKeys(BSONObject bson)
    {
        return true;
    }
}
