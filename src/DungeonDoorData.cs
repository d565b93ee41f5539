/*
 * Stores whether a dungeon door is locked and moves that flag through a BSON document: GetAsBSON
 * writes the base data and then isLocked, SetViaBSON reads them back, and DoesValidate requires
 * the isLocked key.
 */
using Kernys.Bson;

public class DungeonDoorData : WorldItemBase, IDoor
{
    private static readonly string isLockedKey = "isLocked";

    /// <summary>
    /// Starts true, and SetViaBSON keeps it true when the key is absent, so a door read from an
    /// incomplete document stays locked.
    /// </summary>
    public bool isLocked = true;

    public DungeonDoorData()
        : base(0, World.BlockType.DungeonDoor)
    {
    }

    public DungeonDoorData(int itemId)
        : base(itemId, World.BlockType.DungeonDoor)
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
