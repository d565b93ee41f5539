using UnityEngine;
using Kernys.Bson;

public class NetherDeathCounterData : WorldItemBase
{	
	//Network methods
	#region NETWORK
	
	//constructor required for the WorldDataDictionary
	public NetherDeathCounterData() : base(0, World.BlockType.NetherDeathCounter) { }
	
	//constructor required for the WorldItemFactory
	public NetherDeathCounterData(int itemId) : base(itemId, World.BlockType.NetherDeathCounter) { }
	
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
