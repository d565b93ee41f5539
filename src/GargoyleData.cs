/*
 * Gargoyle record without fields of its own; each GetAsBSON call builds a new BSONObject that the
 * base writer fills, using the runtime type name.
 */
using Kernys.Bson;

public class GargoyleData : WorldItemBase
{
    public GargoyleData()
        : base(0, World.BlockType.Gargoyle)
    {
    }

    public GargoyleData(int itemId)
        : base(itemId, World.BlockType.Gargoyle)
    {
    }

    public override BSONObject GetAsBSON()
    {
        BSONObject bson = new BSONObject();
        WriteBaseDataToBSON(bson, GetType().Name);
        return bson;
    }

    public override void SetViaBSON(BSONObject bson)
    {
        ReadBaseDataFromBSON(bson);
    }

    public override bool DoesValidate(BSONObject bson)
    {
        if (!ValidateKeys(bson))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns true unconditionally, so DoesValidate never rejects a gargoyle document.
    /// </summary>
    private bool ValidateKeys(BSONObject bson)
    {
        return true;
    }
}
