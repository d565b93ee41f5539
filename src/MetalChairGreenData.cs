/*
 * Keeps a seat's occupancy state together with the base item data: a closed flag, a player-in flag
 * and the occupant's id. The three values are saved under fixed keys and loaded back when present,
 * and DoesValidate insists on all three keys. Each IReservedPosition setter touches one field
 * only, so keeping isPlayerIn and playerId consistent is up to the caller.
 */
using Kernys.Bson;
using UnityEngine;

public class MetalChairGreenData : WorldItemBase, IReservedPosition
{
    private static readonly string isClosedKey = "isClosed";
    private static readonly string isPlayerInKey = "isPlayerIn";
    private static readonly string playerIdKey = "playerId";
    
    public bool isClosed = false;
    public bool isPlayerIn = false;
    /// <summary>
    /// Stays empty until a player id is set or loaded; loading changes it only if the playerId key
    /// exists.
    /// </summary>
    public string playerId = string.Empty;

    public MetalChairGreenData() : base(0, World.BlockType.MetalChairGreen)
    {

    }

    public MetalChairGreenData(int itemId) : base(itemId, World.BlockType.MetalChairGreen)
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
        // The base data is restored before the seat keys; any seat key that is absent leaves its
        // field as it was.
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
        // Only key presence is tested; the values and their types are not inspected.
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
        // Writes the inherited useAnotherSprite field, which this class's GetAsBSON does not write
        // itself.
        useAnotherSprite = newValue;
    }

    public bool GetUseAnotherSprite()
    {
        return useAnotherSprite;
    }

    #endregion
}
