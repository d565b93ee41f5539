using UnityEngine;
using Kernys.Bson;

public class ManekiNekoLData : WorldItemBase
{	
	//Network methods
	#region NETWORK
	
	//constructor required for the WorldDataDictionary
	public ManekiNekoLData() : base(0, World.BlockType.ManekiNekoL) { }
	
	//constructor required for the WorldItemFactory
	public ManekiNekoLData(int itemId) : base(itemId, World.BlockType.ManekiNekoL) { }
	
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
