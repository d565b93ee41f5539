/*
 * Glowing container record with no extra state: BSON writing and reading both go straight to the
 * base helpers, with the runtime class name passed as the label.
 */
using Kernys.Bson;

public class GlowingContainerData : WorldItemBase
{
    public GlowingContainerData()
        : base(0, World.BlockType.GlowingContainer)
    {
    }

    public GlowingContainerData(int itemId)
        : base(itemId, World.BlockType.GlowingContainer)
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
    /// No keys are required, so any document, including an empty one, is accepted.
    /// </summary>
    private bool ValidateKeys(BSONObject bson)
    {
        return true;
    }
}
