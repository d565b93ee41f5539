/*
 * Holds the state of a lifeguard chair block (whether it is closed, whether a player is in it, and
 * that player's id) and moves it to and from BSON. GetAsBSON always writes all three keys after
 * the base data. SetViaBSON keeps the current value of any key it does not find, while
 * DoesValidate rejects a document lacking any of the three. The accessor pairs read and write the
 * fields directly, without checks.
 */
using System;
using static World;

public class LifeGuardChairData : WorldItemBase, IReservedPosition
{
    private static readonly string isClosedKey = "isClosed";
    private static readonly string isPlayerInKey = "isPlayerIn";
    private static readonly string playerIdKey = "playerId";

    public bool isClosed = false;
    /// <summary>
    /// isPlayerIn and playerId are set independently; no method here keeps them in step, so
    /// clearing one does not clear the other.
    /// </summary>
    public bool isPlayerIn = false;
    public string playerId = String.Empty;

    public LifeGuardChairData() : base(0, World.BlockType.LifeGuardChair) { }

    public LifeGuardChairData(int itemId) : base(itemId, World.BlockType.LifeGuardChair) { }

    public override Kernys.Bson.BSONObject GetAsBSON()
    {
        Kernys.Bson.BSONObject bsonObject = new Kernys.Bson.BSONObject();
        WriteBaseDataToBSON(bsonObject, GetType().Name);
        bsonObject[isClosedKey] = isClosed;
        bsonObject[isPlayerInKey] = isPlayerIn;
        bsonObject[playerIdKey] = playerId;

        return bsonObject;
    }

    public override void SetViaBSON(Kernys.Bson.BSONObject bson)
    {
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

    public override bool DoesValidate(Kernys.Bson.BSONObject bson)
    {
        if (!ValidateKeys(bson)) return false;
        return true;
    }

    /// <summary>
    /// Only the presence of the keys is checked, not their value types, and the base-class keys are
    /// not checked.
    /// </summary>
    private bool ValidateKeys(Kernys.Bson.BSONObject bson)
    {
        if (!bson.ContainsKey(isClosedKey)) return false;
        if (!bson.ContainsKey(isPlayerInKey)) return false;
        if (!bson.ContainsKey(playerIdKey)) return false;
        return true;
    }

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
    /// useAnotherSprite is not declared in this class and is not written under any of this class's
    /// own keys.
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
