using Kernys.Bson;

public class GlowBlockBlueData : WorldItemBase
{
	public GlowBlockBlueData() : base(0, World.BlockType.GlowBlockBlue)
	{
	}

	public GlowBlockBlueData(int itemId) : base(itemId, World.BlockType.GlowBlockBlue)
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
