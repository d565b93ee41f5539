using Kernys.Bson;


// This class holds data for a part of a virtual world that the player can interact with.
public class ParrotCageData : WorldItemBase
{
	public ParrotCageData () : base(0, World.BlockType.ParrotCage) {}
	public ParrotCageData (int itemId) : base(itemId, World.BlockType.ParrotCage) {}
	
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
