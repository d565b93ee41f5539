/*
 * Record for a fire barrel with no state of its own: writing and reading go entirely through the
 * base helpers, with GetType().Name passed as the type label.
 */
using Kernys.Bson;

public class FireBarrelData : WorldItemBase
{
    public FireBarrelData()
        : base(0, World.BlockType.FireBarrel)
    {
    }

    public FireBarrelData(int itemId)
        : base(itemId, World.BlockType.FireBarrel)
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
    /// Checks no keys, so every document, even an empty one, passes DoesValidate.
    /// </summary>
    private bool ValidateKeys(BSONObject bson)
    {
        return true;
    }
}
