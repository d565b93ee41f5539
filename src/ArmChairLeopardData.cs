/*
 * Stores the saved state of a leopard armchair block on top of the base item data: whether it is
 * closed, whether a player is in it, and that player's id. GetAsBSON writes the base data first
 * and then the three keys. SetViaBSON reads the base data and overwrites each field only when its
 * key is present, so a partial document keeps the current values. DoesValidate requires all three
 * keys.
 */
using Kernys.Bson;

public class ArmChairLeopardData : WorldItemBase, IReservedPosition
{
    private static readonly string isClosedKey = "isClosed";
    private static readonly string isPlayerInKey = "isPlayerIn";
    private static readonly string playerIdKey = "playerId";
    public bool isClosed = false;
    public bool isPlayerIn = false;
    public string playerId = string.Empty;
    public ArmChairLeopardData() : base(0, World.BlockType.ArmChairLeopard) { }
    public ArmChairLeopardData(int itemId) : base(itemId, World.BlockType.ArmChairLeopard) { }
    public override BSONObject GetAsBSON()
    {
        BSONObject returnValue = new BSONObject();
        WriteBaseDataToBSON(returnValue, GetType().Name);
        returnValue[isClosedKey] = isClosed;
        returnValue[isPlayerInKey] = isPlayerIn;
        returnValue[playerIdKey] = playerId;
        return returnValue;
    }
    public override void SetViaBSON(BSONObject bson)
    {
        ReadBaseDataFromBSON(bson);
        if( bson.ContainsKey( isClosedKey ) )
        {
            isClosed = (bool)bson[ isClosedKey ];
        }
        if( bson.ContainsKey( isPlayerInKey ) )
        {
            isPlayerIn = (bool)bson[ isPlayerInKey ];
        }
        if( bson.ContainsKey( playerIdKey ) )
        {
            playerId = (string)bson[ playerIdKey ];
        }
    }
    public override bool DoesValidate(BSONObject bson)
    {
        if(!ValidateKeys(bson) )
        {
            return false;
        }
        return true;
    }
    private bool ValidateKeys(BSONObject bson)
    {
        // All three keys must be present even though SetViaBSON tolerates missing ones. Only
        // presence is checked here, not the type of each value.
        return bson.ContainsKey( isClosedKey ) && bson.ContainsKey( isPlayerInKey ) && bson.ContainsKey( playerIdKey ) ;
    }
    /// <summary>
    /// These accessors assign and return the fields directly. Nothing keeps isPlayerIn and playerId
    /// consistent with each other.
    /// </summary>
    public void SetIsClosed(bool newValue)
    {
        isClosed = newValue;
    }
    public bool GetIsClosed()
    {
        return isClosed;
    }
    public void SetIsPlayerIn(bool newValue)
    {
        isPlayerIn = newValue;
    }
    public bool GetIsPlayerIn()
    {
        return isPlayerIn;
    }
    public void SetPlayerId(string newValue)
    {
        playerId = newValue;
    }
    public string GetPlayerId()
    {
        return playerId;
    }
    /// <summary>
    /// useAnotherSprite is inherited from WorldItemBase. It is not one of the three keys this class
    /// writes itself.
    /// </summary>
    public void SetUseAnotherSprite(bool newValue)
    {
        useAnotherSprite = newValue;
    }

    public bool GetUseAnotherSprite()
    {
        return useAnotherSprite;
    }
}
