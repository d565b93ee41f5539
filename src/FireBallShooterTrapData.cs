using Kernys.Bson;

public class FireBallShooterTrapData : WorldItemBase, ITrap
{
	/// <summary>
	/// Starts at 2 for new instances; SetTrapFrequencyType accepts any int without checking its
	/// range.
	/// </summary>
	public int trapFrequencyType = 2;
	public long activatedTicks = 0;
    public int trapSyncIndex = 0;

    private static readonly string trapFrequencyTypeKey = "trapFrequencyType";
	private static readonly string activatedTicksKey = "activatedTicks";
    private static readonly string trapSyncIndexKey = "trapSyncIndex";

    public FireBallShooterTrapData() : base(0, World.BlockType.FireBallShooterTrap)
	{
	}

	public FireBallShooterTrapData(int itemId) : base(itemId, World.BlockType.FireBallShooterTrap)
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
		// Missing keys keep the defaults above, so older or partial BSON still loads.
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
		// All three keys must be present for validation to pass.
		return bson.ContainsKey(trapFrequencyTypeKey) && bson.ContainsKey(activatedTicksKey) && bson.ContainsKey(trapSyncIndexKey);
	}

	public void SetTrapFrequencyType(int newValue)
	{
		this.trapFrequencyType = newValue;
	}
	public int GetTrapFrequencyType()
	{
		return this.trapFrequencyType;
	}

	public void SetActivatedTicks(long newValue)
	{
		this.activatedTicks = newValue;
	}
	public long GetActivatedTicks()
	{
		return this.activatedTicks;
	}

    public void SetTrapSyncIndex(int newValue)
    {
        this.trapSyncIndex = newValue;
    }
    public int GetTrapSyncIndex()
    {
        return this.trapSyncIndex;
    }
}
