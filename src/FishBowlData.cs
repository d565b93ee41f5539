/*
 * Carries only base item data for a fish bowl. Serialising writes the base fields tagged with
 * GetType().Name, and deserialising passes the document straight to ReadBaseDataFromBSON.
 */
using Kernys.Bson;

public class FishBowlData : WorldItemBase
{
    public FishBowlData()
        : base(0, World.BlockType.FishBowl)
    {
    }

    public FishBowlData(int itemId)
        : base(itemId, World.BlockType.FishBowl)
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
    /// No keys are required, so validation of a fish bowl document never fails.
    /// </summary>
    private bool ValidateKeys(BSONObject bson)
    {
        return true;
    }
}
