using System;
using Kernys.Bson;
using UnityEngine;


	public class ThroneData : WorldItemBase, IReservedPosition
{
    private static readonly string isClosedKey = "isClosed";
    private static readonly string isPlayerInKey = "isPlayerIn";
    private static readonly string playerIdKey = "playerId";

    public bool isClosed = false;
    public bool isPlayerIn = false;
    public string playerId = string.Empty;

    public ThroneData() : base(0, World.BlockType.Throne)
    {
    }

    public ThroneData( int itemId ) : base(itemId, World.BlockType.Throne)
    {
    }

    public override BSONObject GetAsBSON()
    {
        BSONObject returnValue = new BSONObject();
        WriteBaseDataToBSON(returnValue, GetType().Name);
        returnValue[isClosedKey] = isClosed;
        returnValue[isPlayerInKey] = isPlayerIn;
        returnValue[playerIdKey] = playerId;
       return returnValue;
    }

    public override void SetViaBSON( BSONObject bson )
    {
        ReadBaseDataFromBSON(bson);
        if(bson.ContainsKey(isClosedKey))
        {
            isClosed = (System.Boolean)bson[isClosedKey];
        }
        if(bson.ContainsKey(isPlayerInKey))
        {
            isPlayerIn = (System.Boolean)bson[isPlayerInKey];
        }
        if(bson.ContainsKey(playerIdKey))
        {
            playerId = (System.String)bson[playerIdKey];
        }
    }

    public override bool DoesValidate(BSONObject bson)
    {
        if (!ValidateKeys(bson))
            return false;

        return true;
    }

    private bool ValidateKeys(BSONObject bson)
    {
        return bson.ContainsKey(isClosedKey)
        && bson.ContainsKey(isPlayerInKey)
        && bson.ContainsKey(playerIdKey);
    }

    
    /// <summary>
    /// Sets if the Throne is closed.
    /// </summary>
    /// <param name="newValue">new closed value.</param>
    public void SetIsClosed(bool newValue)
    {
        isClosed = newValue;
    }
    /// <summary>
    /// Gets if the Throne is closed.
    /// </summary>
    /// <returns><c>true</c>, if closed is closed, <c>false</c> otherwise.</returns>
    public bool GetIsClosed()
    {
        return isClosed;
    }
    
    /// <summary>
    /// Sets if a player is in the Throne.
    /// </summary>
    /// <param name="newValue">new player in value.</param>
    public void SetIsPlayerIn(bool newValue)
    {
        isPlayerIn = newValue;
    }
    /// <summary>
    /// Gets if a player is in the Throne.
    /// </summary>
    /// <returns><c>true</c>, if player in was gotten, <c>false</c> otherwise.</returns>
    public bool GetIsPlayerIn()
    {
        return isPlayerIn;
    }
    
    /// <summary>
    /// Sets the player identifier using the Throne.
    /// </summary>
    /// <param name="newValue">new player id.</param>
    public void SetPlayerId(string newValue)
    {
        playerId = newValue;
    }
    /// <summary>
    /// Gets the player identifier using the Throne.
    /// </summary>
    /// <returns>The player identifier.</returns>
    public string GetPlayerId()
    {
        return playerId;
    }
    
    /// <summary>
    /// Whether the Throne should use a different sprite, useful for rendering a player that's currently sitting.
    /// </summary>
    /// <param name="newValue">new use another sprite value.</param>
    public void SetUseAnotherSprite(bool newValue)
    {
        useAnotherSprite = newValue;
    }
    /// <summary>
    /// Whether the Throne should use a different sprite, useful for rendering a player that's currently sitting.
    /// </summary>
    /// <returns><c>true</c>, if another sprite should be used, <c>false</c> otherwise.</returns>
    public bool GetUseAnotherSprite()
    {
        return useAnotherSprite;
    }
}
