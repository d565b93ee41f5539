using UnityEngine;
using Kernys.Bson;

public class NetherExitData : WorldItemBase
{	
	//Vars
	#region VARS
	
	//bson keys
	static readonly string isOpenKey = "isOpen";
	static readonly string collectedKeysCountKey = "collectedKeysCount";
	
	//vars
	public bool isOpen = false; //example for a world that has an open/close state
	public int collectedKeysCount = 0;
	
	#endregion //VARS
	
	
	//Network methods
	#region NETWORK
	
	//constructor required for the WorldDataDictionary
	public NetherExitData() : base(0, World.BlockType.NetherExit) { }
	
	//constructor required for the WorldItemFactory
	public NetherExitData(int itemId) : base(itemId, World.BlockType.NetherExit) { }
	
	//methods for network, saving and loading
	public override BSONObject GetAsBSON()
	{
		BSONObject myData = new BSONObject();
		
		WriteBaseDataToBSON(myData, this.GetType().Name);
		
		//custom data for save and load
		myData[isOpenKey] = this.isOpen;
		myData[collectedKeysCountKey] = this.collectedKeysCount;
		
		return myData;
	}
	
	public override void SetViaBSON(BSONObject bson)
	{
		ReadBaseDataFromBSON(bson);
		
		//custom data for save and load
		if (bson.ContainsKey(isOpenKey)) 
		{
			this.isOpen = (bool)bson[isOpenKey];
		}
		if (bson.ContainsKey(collectedKeysCountKey)) 
		{
			this.collectedKeysCount = (int)bson[collectedKeysCountKey];
		}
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
		return  bson.ContainsKey(isOpenKey) && 
			    bson.ContainsKey(collectedKeysCountKey);
	}
	
	#endregion //NETWORK
}
