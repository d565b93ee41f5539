/*
 * Wooden hatch record whose only own state is isLocked, which GetAsBSON writes after the base data
 * and SetViaBSON reads back. A document missing isLocked fails DoesValidate.
 */
using Kernys.Bson;

public class HatchWoodenData : WorldItemBase, IDoor
{
    private static readonly string isLockedKey = "isLocked";

    /// <summary>
    /// True by default, so a wooden hatch stays locked until SetIsLocked(false) or a document with
    /// isLocked set to false changes it.
    /// </summary>
    public bool isLocked = true;

    public HatchWoodenData()
        : base(0, World.BlockType.HatchWooden)
    {
    }

    public HatchWoodenData(int itemId)
        : base(itemId, World.BlockType.HatchWooden)
    {
    }

    public override BSONObject GetAsBSON()
    {
        BSONObject bson = new BSONObject();
        WriteBaseDataToBSON(bson, GetType().Name);
        bson[isLockedKey] = isLocked;
        return bson;
    }

    public override void SetViaBSON(BSONObject bson)
    {
        ReadBaseDataFromBSON(bson);
        // Reading is guarded by ContainsKey, so an unvalidated document without the key is applied
        // without touching the flag.
        if (bson.ContainsKey(isLockedKey))
        {
            isLocked = (bool)bson[isLockedKey];
        }
    }

    public override bool DoesValidate(BSONObject bson)
    {
        if (!ValidateKeys(bson))
        {
            return false;
        }
        return true;
    }

    private bool ValidateKeys(BSONObject bson)
    {
        return bson.ContainsKey(isLockedKey);
    }

    public void SetIsLocked(bool newValue)
    {
        isLocked = newValue;
    }

    public bool GetIsLocked()
    {
        return isLocked;
    }
}
