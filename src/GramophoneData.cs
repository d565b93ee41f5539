/*
 * Gramophone record that implements IMusicPlayer but adds no fields, so its BSON form is only the
 * base data written under the runtime type name.
 */
using Kernys.Bson;

public class GramophoneData : WorldItemBase, IMusicPlayer
{
    public GramophoneData()
        : base(0, World.BlockType.Gramophone)
    {
    }

    public GramophoneData(int itemId)
        : base(itemId, World.BlockType.Gramophone)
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
    /// Requires nothing, so DoesValidate returns true for every gramophone document.
    /// </summary>
    private bool ValidateKeys(BSONObject bson)
    {
        return true;
    }
}
