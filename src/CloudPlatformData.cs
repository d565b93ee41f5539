using Kernys.Bson;

public class CloudPlatformData : WorldItemBase
{
	public CloudPlatformData() : base(0, World.BlockType.CloudPlatform)
	{
	}

	public CloudPlatformData(int itemId) : base(itemId, World.BlockType.CloudPlatform)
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
		// Always true, so DoesValidate accepts any BSON object for this block.
		return true;
	}
}
