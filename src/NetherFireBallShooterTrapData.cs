using UnityEngine;
using Kernys.Bson;

public class NetherFireBallShooterTrapData : WorldItemBase, ITrap
{	
	//Vars
	#region VARS
	
	//bson keys
	static readonly string trapFrequencyTypeKey = "trapFrequencyType";
	static readonly string activatedTicksKey = "activatedTicks";
	static readonly string trapSyncIndexKey = "trapSyncIndex";
	
	//vars
	public int trapFrequencyType = 2;
	public long activatedTicks = 0; //UTC time ticks the trap last got activated
	public int trapSyncIndex = 0; //0-N, index to sync the same traps with each other for every X seconds

	#endregion //VARS
	
	
	//Network methods
	#region NETWORK
	
	//constructor required for the WorldDataDictionary
	public NetherFireBallShooterTrapData() : base(0, World.BlockType.NetherFireBallShooterTrap) { }
	
	//constructor required for the WorldItemFactory
	public NetherFireBallShooterTrapData(int itemId) : base(itemId, World.BlockType.NetherFireBallShooterTrap) { }
	
	//methods for network, saving and loading
	public override BSONObject GetAsBSON()
	{
		BSONObject myData = new BSONObject();
		
		WriteBaseDataToBSON(myData, this.GetType().Name);
		
		//custom data for save and load
		myData[trapFrequencyTypeKey] = this.trapFrequencyType;
		myData[activatedTicksKey] = this.activatedTicks;
		myData[trapSyncIndexKey] = this.trapSyncIndex;
		
		return myData;
	}
	
	public override void SetViaBSON(BSONObject bson)
	{
		ReadBaseDataFromBSON(bson);
		
		//custom data for save and load
		if (bson.ContainsKey(trapFrequencyTypeKey)) 
		{
			this.trapFrequencyType = (int)bson[trapFrequencyTypeKey];
		}
		if (bson.ContainsKey(activatedTicksKey)) 
		{
			this.activatedTicks = (long)bson[activatedTicksKey];
		}
		if (bson.ContainsKey(trapSyncIndexKey)) 
		{
			this.trapSyncIndex = (int)bson[trapSyncIndexKey];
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
		return  bson.ContainsKey(trapFrequencyTypeKey) && 
			    bson.ContainsKey(activatedTicksKey) && 
			    bson.ContainsKey(trapSyncIndexKey);
	}
	
	#endregion //NETWORK


    //Methods
    #region METHODS

    public void SetTrapFrequencyType(int newValue)
    {
        this.trapFrequencyType = newValue;
    }

    public int GetTrapFrequencyType()
    {
        return this.trapFrequencyType;
    }

    public void SetActivatedTicks(long newValue)
    {
        this.activatedTicks = newValue;
    }

    public long GetActivatedTicks()
    {
        return this.activatedTicks;
    }

    public void SetTrapSyncIndex(int newValue)
    {
        this.trapSyncIndex = newValue;
    }

    public int GetTrapSyncIndex()
    {
        return this.trapSyncIndex;
    }

    #endregion //METHODS
}
