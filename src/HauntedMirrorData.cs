/*
 * Haunted mirror record with no fields of its own; each GetAsBSON call builds a new document that
 * only the base writer fills, under the runtime type name.
 */
using Kernys.Bson;

public class HauntedMirrorData : WorldItemBase
{
    public HauntedMirrorData()
        : base(0, World.BlockType.HauntedMirror)
    {
    }

    public HauntedMirrorData(int itemId)
        : base(itemId, World.BlockType.HauntedMirror)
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
    /// There is nothing to require, so DoesValidate accepts any haunted mirror document.
    /// </summary>
    private bool ValidateKeys(BSONObject bson)
    {
        return true;
    }
}
