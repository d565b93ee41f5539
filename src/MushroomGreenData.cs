using UnityEngine;
using Kernys.Bson;

public class MushroomGreenData : WorldItemBase
{	
	//Network methods
	#region NETWORK
	
	//constructor required for the WorldDataDictionary
	public MushroomGreenData() : base(0, World.BlockType.MushroomGreen) { }
	
	//constructor required for the WorldItemFactory
	public MushroomGreenData(int itemId) : base(itemId, World.BlockType.MushroomGreen) { }
	
	//methods for network, saving and loading
	public override BSONObject GetAsBSON()
	{
		BSONObject myData = new BSONObject();
		
		WriteBaseDataToBSON(myData, this.GetType().Name);
		
		return myData;
	}
	
	public override void SetViaBSON(BSONObject bson)
	{
		ReadBaseDataFromBSON(bson);
	}
	
	//validates a BSON from the server to be no manipulated with "cheating" values
	public override bool DoesValidate(BSONObject bson)
	{
		if (!ValidateKeys(bson))
		{
			return false;
		}
		
		return true;
	}
	
	//used internal for validation above
	bool ValidateKeys(BSONObject bson)
	{
		return  true;
	}
	
	#endregion //NETWORK
}
