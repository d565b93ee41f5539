/*
 * Holds the reservation data of a seat item: the closed flag, the player-in flag and the seated
 * player's id, beside the base item data. All three are saved under fixed keys, loading restores
 * only the keys it finds, and DoesValidate requires every key. The setters are independent, so
 * clearing an occupant means calling both SetIsPlayerIn and SetPlayerId.
 */
using Kernys.Bson;
using UnityEngine;

public class MetalChairRedData : WorldItemBase, IReservedPosition
{
    private static readonly string isClosedKey = "isClosed";
    private static readonly string isPlayerInKey = "isPlayerIn";
    private static readonly string playerIdKey = "playerId";
    
    public bool isClosed = false;
    public bool isPlayerIn = false;
    /// <summary>
    /// Empty when no occupant is recorded; loading replaces it only if the playerId key is found.
    /// </summary>
    public string playerId = string.Empty;

    public MetalChairRedData() : base(0, World.BlockType.MetalChairRed)
    {

    }

    public MetalChairRedData(int itemId) : base(itemId, World.BlockType.MetalChairRed)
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
        // The base item data is restored before these keys, and any key not present leaves its
        // field untouched.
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
        // Presence of the three keys is all that is checked; their values are not.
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
        // useAnotherSprite is a WorldItemBase field, and this class's GetAsBSON writes no key for
        // it.
        useAnotherSprite = newValue;
    }

    public bool GetUseAnotherSprite()
    {
        return useAnotherSprite;
    }

    #endregion
}
