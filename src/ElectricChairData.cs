using Kernys.Bson;

public class ElectricChairData : WorldItemBase, IReservedPosition
{
	public bool isClosed = false;
    public bool isPlayerIn = false;
	public string playerId = string.Empty;

	private static readonly string isClosedKey = "isClosed";
	private static readonly string isPlayerInKey = "isPlayerIn";
	private static readonly string playerIdKey = "playerId";

	public ElectricChairData() : base(0, World.BlockType.ElectricChair)
	{
	}

	public ElectricChairData(int itemId) : base(itemId, World.BlockType.ElectricChair)
	{
	}

	public override BSONObject GetAsBSON()
	{
		BSONObject bson = new BSONObject();
		WriteBaseDataToBSON(bson, GetType().Name);
		bson[isClosedKey] = isClosed;
		bson[isPlayerInKey] = isPlayerIn;
		bson[playerIdKey] = playerId;
		return bson;
	}

	public override void SetViaBSON(BSONObject bson)
	{
		ReadBaseDataFromBSON(bson);
		// A missing key leaves the field as it was, which is the default for a new instance.
		if (bson.ContainsKey(isClosedKey))
		{
			isClosed = (bool)bson[isClosedKey];
		}	
		if (bson.ContainsKey(isPlayerInKey))
		{
			isPlayerIn = (bool)bson[isPlayerInKey];
		}
		if (bson.ContainsKey(playerIdKey))
		{
			playerId = (string)bson[playerIdKey];
		}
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
		// All three keys are required, even though SetViaBSON tolerates missing ones.
		return bson.ContainsKey(isClosedKey) && bson.ContainsKey(isPlayerInKey) && bson.ContainsKey(playerIdKey);
	}

	public void SetIsClosed(bool newValue)
	{
		this.isClosed = newValue;
	}
	public bool GetIsClosed()
	{
		return this.isClosed;
	}

	public void SetIsPlayerIn(bool newValue)
	{
		this.isPlayerIn = newValue;
	}
	public bool GetIsPlayerIn()
	{
		return this.isPlayerIn;
	}

	public void SetPlayerId(string newValue)
	{
		this.playerId = newValue;
	}
	public string GetPlayerId()
	{
		return this.playerId;
	}

	/// <summary>
	/// Works on useAnotherSprite, a field not declared in this class and so inherited from
	/// WorldItemBase; this class does not write it to BSON itself.
	/// </summary>
	public void SetUseAnotherSprite(bool newValue)
	{
		this.useAnotherSprite = newValue;
	}
	public bool GetUseAnotherSprite()
	{
		return this.useAnotherSprite;
	}
}
