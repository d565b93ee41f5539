/*
 * Keeps no state beyond the base item for a flat screen TV, and both BSON directions delegate to
 * the base helpers, writing under the runtime type name.
 */
using Kernys.Bson;

public class FlatScreenTVData : WorldItemBase
{
    public FlatScreenTVData()
        : base(0, World.BlockType.FlatScreenTV)
    {
    }

    public FlatScreenTVData(int itemId)
        : base(itemId, World.BlockType.FlatScreenTV)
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
    /// Nothing is checked here, so an empty document still validates.
    /// </summary>
    private bool ValidateKeys(BSONObject bson)
    {
        return true;
    }
}
