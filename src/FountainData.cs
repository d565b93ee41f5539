/*
 * Fountain record that holds nothing beyond the base item, so its document round trip is exactly
 * the base write and read, labelled with GetType().Name.
 */
using Kernys.Bson;

public class FountainData : WorldItemBase
{
    public FountainData()
        : base(0, World.BlockType.Fountain)
    {
    }

    public FountainData(int itemId)
        : base(itemId, World.BlockType.Fountain)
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
    /// Accepts every document, since there is no fountain key to look for.
    /// </summary>
    private bool ValidateKeys(BSONObject bson)
    {
        return true;
    }
}
