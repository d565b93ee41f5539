/*
 * Orange gummy bear record holding only base item data; serialising tags it with GetType().Name,
 * and deserialising is a single call to ReadBaseDataFromBSON.
 */
using Kernys.Bson;

public class GummyBearOrangeData : WorldItemBase
{
    public GummyBearOrangeData()
        : base(0, World.BlockType.GummyBearOrange)
    {
    }

    public GummyBearOrangeData(int itemId)
        : base(itemId, World.BlockType.GummyBearOrange)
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
    /// Always true, since the record has no keys of its own, so an orange gummy bear document
    /// cannot fail DoesValidate.
    /// </summary>
    private bool ValidateKeys(BSONObject bson)
    {
        return true;
    }
}
