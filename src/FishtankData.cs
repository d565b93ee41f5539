/*
 * Fish tank record that adds nothing to the base item, so its BSON form is whatever the base
 * writer produces under the class's runtime name.
 */
using Kernys.Bson;

public class FishtankData : WorldItemBase
{
    public FishtankData()
        : base(0, World.BlockType.Fishtank)
    {
    }

    public FishtankData(int itemId)
        : base(itemId, World.BlockType.Fishtank)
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
    /// Returns true without looking at the document, so DoesValidate always succeeds.
    /// </summary>
    private bool ValidateKeys(BSONObject bson)
    {
        return true;
    }
}
