/*
 * Keeps a metal hatch's locked flag and moves it through BSON after the base data. DoesValidate
 * demands the isLocked key, and GetAsBSON always supplies it, so the class's own output passes.
 */
using Kernys.Bson;

public class HatchMetalData : WorldItemBase, IDoor
{
    private static readonly string isLockedKey = "isLocked";

    /// <summary>
    /// New metal hatches start locked, and SetViaBSON leaves that default alone when the key is
    /// missing.
    /// </summary>
    public bool isLocked = true;

    public HatchMetalData()
        : base(0, World.BlockType.HatchMetal)
    {
    }

    public HatchMetalData(int itemId)
        : base(itemId, World.BlockType.HatchMetal)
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
        // Checks only that the key is there, not the type of its value.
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
