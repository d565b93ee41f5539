/*
 * Huge metal fan record with no extra state; reading and writing BSON are handed entirely to the
 * base helpers, with GetType().Name as the label.
 */
using Kernys.Bson;

public class HugeMetalFanData : WorldItemBase
{
    public HugeMetalFanData()
        : base(0, World.BlockType.HugeMetalFan)
    {
    }

    public HugeMetalFanData(int itemId)
        : base(itemId, World.BlockType.HugeMetalFan)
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
    /// Always returns true, so a fan document never fails validation.
    /// </summary>
    private bool ValidateKeys(BSONObject bson)
    {
        return true;
    }
}
