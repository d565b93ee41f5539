/*
 * Holds a fire trap's timing state, which is a frequency type, an activation tick count and a sync
 * index, and copies it to and from BSON after the base data. GetAsBSON always writes all three
 * keys, so its own output passes DoesValidate, which demands every one of them.
 */
using Kernys.Bson;

public class FireTrapData : WorldItemBase, ITrap
{
    private static readonly string trapFrequencyTypeKey = "trapFrequencyType";

    private static readonly string activatedTicksKey = "activatedTicks";

    private static readonly string trapSyncIndexKey = "trapSyncIndex";

    /// <summary>
    /// Defaults to 2, and SetViaBSON keeps this value when the document lacks trapFrequencyType.
    /// </summary>
    public int trapFrequencyType = 2;

    /// <summary>
    /// Written and read as a long on both paths, and left at 0 when the document has no
    /// activatedTicks key.
    /// </summary>
    public long activatedTicks;

    public int trapSyncIndex;

    public FireTrapData()
        : base(0, World.BlockType.FireTrap)
    {
    }

    public FireTrapData(int itemId)
        : base(itemId, World.BlockType.FireTrap)
    {
    }

    public override BSONObject GetAsBSON()
    {
        BSONObject bson = new BSONObject();
        WriteBaseDataToBSON(bson, GetType().Name);
        bson[trapFrequencyTypeKey] = trapFrequencyType;
        bson[activatedTicksKey] = activatedTicks;
        bson[trapSyncIndexKey] = trapSyncIndex;
        return bson;
    }

    public override void SetViaBSON(BSONObject bson)
    {
        ReadBaseDataFromBSON(bson);
        // Each key is read only if it is present, so a partial document updates some fields and
        // leaves the rest at their current values.
        if (bson.ContainsKey(trapFrequencyTypeKey))
        {
            trapFrequencyType = (int)bson[trapFrequencyTypeKey];
        }
        if (bson.ContainsKey(activatedTicksKey))
        {
            activatedTicks = (long)bson[activatedTicksKey];
        }
        if (bson.ContainsKey(trapSyncIndexKey))
        {
            trapSyncIndex = (int)bson[trapSyncIndexKey];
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
        // Checks only that the keys exist, not the types of their values.
        return bson.ContainsKey(trapFrequencyTypeKey) && bson.ContainsKey(activatedTicksKey) && bson.ContainsKey(trapSyncIndexKey);
    }

    public void SetTrapFrequencyType(int newValue)
    {
        trapFrequencyType = newValue;
    }

    public int GetTrapFrequencyType()
    {
        return trapFrequencyType;
    }

    public void SetActivatedTicks(long newValue)
    {
        activatedTicks = newValue;
    }

    public long GetActivatedTicks()
    {
        return activatedTicks;
    }

    public void SetTrapSyncIndex(int newValue)
    {
        trapSyncIndex = newValue;
    }

    public int GetTrapSyncIndex()
    {
        return trapSyncIndex;
    }
}
