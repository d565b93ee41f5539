using Kernys.Bson;


// This class holds data for a part of a virtual world that the player can interact with.
public class OpenSignData : WorldItemBase
{
	public OpenSignData () : base(0, World.BlockType.OpenSign) {}
	public OpenSignData (int itemId) : base(itemId, World.BlockType.OpenSign) {}
	
	// Converters/Validators

    public override BSONObject GetAsBSON()
    {
		BSONObject bson = new BSONObject();
		WriteBaseDataToBSON(bson, this.GetType().Name);

		return bson;
    }

    public override void SetViaBSON(BSONObject bson)
    {
		ReadBaseDataFromBSON(bson);
    }

    public override bool DoesValidate(BSONObject bson)
    {
		if (!ValidateKeys(bson)) return false;
		
		return true;
    }
	
	private bool ValidateKeys(BSONObject bson)
	{
		return true;
	}
}
