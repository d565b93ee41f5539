/*
 * Green gummy bear record with no state of its own; GetAsBSON and SetViaBSON pass the document
 * straight through the base write and read helpers.
 */
using Kernys.Bson;

public class GummyBearGreenData : WorldItemBase
{
    public GummyBearGreenData()
        : base(0, World.BlockType.GummyBearGreen)
    {
    }

    public GummyBearGreenData(int itemId)
        : base(itemId, World.BlockType.GummyBearGreen)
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
    /// No keys are checked, so this validation always passes, even for an empty document.
    /// </summary>
    private bool ValidateKeys(BSONObject bson)
    {
        return true;
    }
}
