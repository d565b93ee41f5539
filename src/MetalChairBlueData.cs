/*
 * Stores a seat's reservation state beside the shared base item data: whether the seat is closed,
 * whether a player is in it, and that player's id. GetAsBSON writes the three values under fixed
 * keys, SetViaBSON reads back whichever are present, and DoesValidate requires all three. The
 * IReservedPosition setters change each value on its own, so callers must keep isPlayerIn and
 * playerId in step themselves.
 */
using Kernys.Bson;
using UnityEngine;

public class MetalChairBlueData : WorldItemBase, IReservedPosition
{
    private static readonly string isClosedKey = "isClosed";
    private static readonly string isPlayerInKey = "isPlayerIn";
    private static readonly string playerIdKey = "playerId";
    
    public bool isClosed = false;
    public bool isPlayerIn = false;
    /// <summary>
    /// Empty while no player is recorded; SetViaBSON replaces it only when the playerId key exists.
    /// </summary>
    public string playerId = string.Empty;

    public MetalChairBlueData() : base(0, World.BlockType.MetalChairBlue)
    {

    }

    public MetalChairBlueData(int itemId) : base(itemId, World.BlockType.MetalChairBlue)
    {

    }

    #region Interfaces implementations

    public override BSONObject GetAsBSON()
    {
        BSONObject tBSONObject = new BSONObject();

        WriteBaseDataToBSON(tBSONObject, GetType().Name);
        
        tBSONObject[isClosedKey] = isClosed;
        tBSONObject[isPlayerInKey] = isPlayerIn;
        tBSONObject[playerIdKey] = playerId;

        return tBSONObject;
    }

    public override void SetViaBSON(BSONObject bson)
    {
        // Base data is loaded first. A missing key leaves its field unchanged instead of resetting
        // it.
        ReadBaseDataFromBSON(bson);
        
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
        // Checks only that the three keys are present, not what type their values have.
        return bson.ContainsKey(isClosedKey)
               && bson.ContainsKey(isPlayerInKey)
               && bson.ContainsKey(playerIdKey);
    }

    #endregion
    
    #region IReservedPosition implementation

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

    public void SetUseAnotherSprite(bool newValue)
    {
        // useAnotherSprite is inherited from WorldItemBase and is not among the keys this class's
        // GetAsBSON writes.
        useAnotherSprite = newValue;
    }

    public bool GetUseAnotherSprite()
    {
        return useAnotherSprite;
    }

    #endregion
}
