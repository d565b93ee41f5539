/*
 * Red gummy bear record with nothing beyond the base item; both BSON directions are single calls
 * into the base helpers.
 */
using Kernys.Bson;

public class GummyBearRedData : WorldItemBase
{
    public GummyBearRedData()
        : base(0, World.BlockType.GummyBearRed)
    {
    }

    public GummyBearRedData(int itemId)
        : base(itemId, World.BlockType.GummyBearRed)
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
    /// Returns true without reading the document, so every red gummy bear document validates.
    /// </summary>
    private bool ValidateKeys(BSONObject bson)
    {
        return true;
    }
}
