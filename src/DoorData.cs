/*
 * Tracks a door's locked flag and carries it through BSON next to the base data. A document is
 * valid only when it has the isLocked key, which GetAsBSON always writes.
 */
using Kernys.Bson;

public class DoorData : WorldItemBase, IDoor
{
    private static readonly string isLockedKey = "isLocked";

    /// <summary>
    /// A new door is locked, and a document without isLocked leaves this default in place.
    /// </summary>
    public bool isLocked = true;

    public DoorData()
        : base(0, World.BlockType.Door)
    {
    }

    public DoorData(int itemId)
        : base(itemId, World.BlockType.Door)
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
        // Tests only that the key is present; the type of its value is not checked here.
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
