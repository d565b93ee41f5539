using Kernys.Bson;

public class GlowBlockOrangeData : WorldItemBase
{
	public GlowBlockOrangeData() : base(0, World.BlockType.GlowBlockOrange)
	{
	}

	public GlowBlockOrangeData(int itemId) : base(itemId, World.BlockType.GlowBlockOrange)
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
