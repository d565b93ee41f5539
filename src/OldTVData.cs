using Kernys.Bson;


// This class holds data for a part of a virtual world that the player can interact with.
public class OldTVData : WorldItemBase
{
	public OldTVData () : base(0, World.BlockType.OldTV) {}
	public OldTVData (int itemId) : base(itemId, World.BlockType.OldTV) {}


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
