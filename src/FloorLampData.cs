/*
 * Floor lamp record with no fields of its own: GetAsBSON creates a fresh document and fills it
 * only through WriteBaseDataToBSON, and SetViaBSON reads only through ReadBaseDataFromBSON.
 */
using Kernys.Bson;

public class FloorLampData : WorldItemBase
{
    public FloorLampData()
        : base(0, World.BlockType.FloorLamp)
    {
    }

    public FloorLampData(int itemId)
        : base(itemId, World.BlockType.FloorLamp)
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
    /// With no keys to check, DoesValidate returns true for every input.
    /// </summary>
    private bool ValidateKeys(BSONObject bson)
    {
        return true;
    }
}
