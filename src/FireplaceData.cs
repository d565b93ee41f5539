/*
 * Fireplace record with no extra fields: GetAsBSON and SetViaBSON only call the base write and
 * read helpers, with the runtime type name as the label.
 */
using Kernys.Bson;

public class FireplaceData : WorldItemBase
{
    public FireplaceData()
        : base(0, World.BlockType.Fireplace)
    {
    }

    public FireplaceData(int itemId)
        : base(itemId, World.BlockType.Fireplace)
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
    /// Always true, so DoesValidate accepts any document for a fireplace.
    /// </summary>
    private bool ValidateKeys(BSONObject bson)
    {
        return true;
    }
}
