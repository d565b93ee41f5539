using Kernys.Bson;

public class DeathCounterData : WorldItemBase
{
	public DeathCounterData() : base(0, World.BlockType.DeathCounter)
	{
	}

	public DeathCounterData(int itemId) : base(itemId, World.BlockType.DeathCounter)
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
	private bool ValidateKeys(BSONObject bson)
	{
		// Always true, so validation never rejects this block's BSON.
		return true;
	}
}
