/*
 * Records whether a seat is closed, whether a player occupies it, and which player, on top of the
 * shared base item data. Saving writes all three under fixed keys, loading reads back only those
 * present, and validation fails unless every one is there. Because each setter updates a single
 * field, callers must set isPlayerIn and playerId together to keep them consistent.
 */
using Kernys.Bson;
using UnityEngine;

public class MetalChairPinkData : WorldItemBase, IReservedPosition
{
    private static readonly string isClosedKey = "isClosed";
    private static readonly string isPlayerInKey = "isPlayerIn";
    private static readonly string playerIdKey = "playerId";
    
    public bool isClosed = false;
    public bool isPlayerIn = false;
    /// <summary>
    /// Empty means no occupant id is stored; SetViaBSON overwrites it only when its key is present.
    /// </summary>
    public string playerId = string.Empty;

    public MetalChairPinkData() : base(0, World.BlockType.MetalChairPink)
    {

    }

    public MetalChairPinkData(int itemId) : base(itemId, World.BlockType.MetalChairPink)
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
        // Base data comes first; a seat key that is missing keeps the current field value rather
        // than a default.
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
        // Tests key presence alone, so wrongly typed values still pass validation.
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
        // The sprite flag belongs to WorldItemBase; GetAsBSON in this class does not save it under
        // its own key.
        useAnotherSprite = newValue;
    }

    public bool GetUseAnotherSprite()
    {
        return useAnotherSprite;
    }

    #endregion
}
