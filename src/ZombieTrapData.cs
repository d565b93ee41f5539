/// <summary>
/// Stores a zombie trap's frequency type, activation time in ticks and sync index as plain values
/// with getters and setters. GetAsBSON writes the base data and then the three fields. SetViaBSON
/// restores each field whose key exists. DoesValidate accepts a record only when all three keys are
/// present.
/// </summary>
public class ZombieTrapData : WorldItemBase, ITrap
{
    private static readonly string trapFrequencyTypeKey = "trapFrequencyType";

    private static readonly string activatedTicksKey = "activatedTicks";

    private static readonly string trapSyncIndexKey = "trapSyncIndex";

    /// <summary>
    /// The defaults are frequency type 1, activation ticks 0 and sync index 0. They remain in place
    /// when a loaded record lacks the matching key.
    /// </summary>
    public int trapFrequencyType = 1;

    public long activatedTicks = 0;

    public int trapSyncIndex = 0;

    public ZombieTrapData() : base(0, World.BlockType.ZombieTrap)
    {
    }

    public ZombieTrapData(int itemId) : base(itemId, World.BlockType.ZombieTrap)
    {
    }

    public override Kernys.Bson.BSONObject GetAsBSON()
    {
        Kernys.Bson.BSONObject bson = new Kernys.Bson.BSONObject();
        base.WriteBaseDataToBSON(bson, base.GetType().Name);
        // The fields are added to a new BSON object, after the base data written just above.
        bson.Add(ZombieTrapData.trapFrequencyTypeKey, trapFrequencyType);
        bson.Add(ZombieTrapData.activatedTicksKey, activatedTicks);
        bson.Add(ZombieTrapData.trapSyncIndexKey, trapSyncIndex);
        return bson;
    }

    public override void SetViaBSON(Kernys.Bson.BSONObject bson)
    {
        base.ReadBaseDataFromBSON(bson);

        // Each key is optional on load, so a missing value keeps whatever the field already holds.
        if (bson.ContainsKey(ZombieTrapData.trapFrequencyTypeKey))
            trapFrequencyType = (int)bson[ZombieTrapData.trapFrequencyTypeKey];
        if (bson.ContainsKey(ZombieTrapData.activatedTicksKey))
            activatedTicks = (long)bson[ZombieTrapData.activatedTicksKey];
        if (bson.ContainsKey(ZombieTrapData.trapSyncIndexKey))
            trapSyncIndex = (int)bson[ZombieTrapData.trapSyncIndexKey];
    }

    public override bool DoesValidate(Kernys.Bson.BSONObject bson)
    {
        if (!this.ValidateKeys(bson))
            return false;

        return true;
    }

    private bool ValidateKeys(Kernys.Bson.BSONObject bson)
    {
        // All three trap keys must exist for validation to pass. Their value types are not
        // inspected.
        return bson.ContainsKey(ZombieTrapData.trapFrequencyTypeKey) && bson.ContainsKey(ZombieTrapData.activatedTicksKey) &&
                bson.ContainsKey(ZombieTrapData.trapSyncIndexKey);
    }

    public void SetTrapFrequencyType(int newValue)
    {
        // Stores the value as given, with no range check.
        trapFrequencyType = newValue;
    }

    public int GetTrapFrequencyType()
    {
        return trapFrequencyType;
    }

    public void SetActivatedTicks(long newValue)
    {
        // Overwrites the activation time directly. The caller chooses what the tick value is
        // measured against.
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
