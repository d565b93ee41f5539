/*
 * Tracks whether a seat is closed, whether someone sits in it and who, alongside the shared base
 * item data. GetAsBSON stores the three values under fixed keys, SetViaBSON restores only the keys
 * it finds, and DoesValidate rejects any document lacking one of them. Each setter writes a single
 * field, so the caller has to keep isPlayerIn and playerId agreeing.
 */
using Kernys.Bson;
using UnityEngine;

public class MetalChairYellowData : WorldItemBase, IReservedPosition
{
    private static readonly string isClosedKey = "isClosed";
    private static readonly string isPlayerInKey = "isPlayerIn";
    private static readonly string playerIdKey = "playerId";
    
    public bool isClosed = false;
    public bool isPlayerIn = false;
    /// <summary>
    /// Empty until an id is set or loaded; SetViaBSON changes it only when the playerId key is
    /// present.
    /// </summary>
    public string playerId = string.Empty;

    public MetalChairYellowData() : base(0, World.BlockType.MetalChairYellow)
    {

    }

    public MetalChairYellowData(int itemId) : base(itemId, World.BlockType.MetalChairYellow)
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
        // Base data is read first; for each missing seat key the current field value is kept.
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
        // Only the existence of the three keys decides the result; their value types are not
        // checked.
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
        // Sets the flag inherited from WorldItemBase, which this class does not write under a key
        // of its own in GetAsBSON.
        useAnotherSprite = newValue;
    }

    public bool GetUseAnotherSprite()
    {
        return useAnotherSprite;
    }

    #endregion
}
