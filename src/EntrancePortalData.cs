/*
 * Wraps the entrance portal in the shared base record and adds no fields, so its document holds
 * only what WriteBaseDataToBSON writes under the runtime type name.
 */
using Kernys.Bson;

public class EntrancePortalData : WorldItemBase
{
    public EntrancePortalData()
        : base(0, World.BlockType.EntrancePortal)
    {
    }

    public EntrancePortalData(int itemId)
        : base(itemId, World.BlockType.EntrancePortal)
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
    /// Requires no keys, so DoesValidate returns true for any document.
    /// </summary>
    private bool ValidateKeys(BSONObject bson)
    {
        return true;
    }
}
