/*
 * Records whether a golden toilet is closed, whether a player is in it and that player's id, and
 * copies these three values to and from BSON after the base data. Each setter changes one field,
 * and nothing here keeps isPlayerIn and playerId in step, so each is set on its own. GetAsBSON
 * always writes all three keys, which matches what DoesValidate requires. The sprite accessors
 * reach the inherited useAnotherSprite, which this class does not write itself.
 */
using Kernys.Bson;

public class GoldenToiletData : WorldItemBase, IReservedPosition
{
    private static readonly string isClosedKey = "isClosed";

    private static readonly string isPlayerInKey = "isPlayerIn";

    private static readonly string playerIdKey = "playerId";

    public bool isClosed;

    public bool isPlayerIn;

    /// <summary>
    /// Starts as an empty string, not null, so GetAsBSON writes a string even before any player id
    /// is set.
    /// </summary>
    public string playerId = string.Empty;

    public GoldenToiletData()
        : base(0, World.BlockType.GoldenToilet)
    {
    }

    public GoldenToiletData(int itemId)
        : base(itemId, World.BlockType.GoldenToilet)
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
        // Each key is read only when it is present, so a missing key leaves the current value; for
        // example, an absent playerId keeps the empty default.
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
        return bson.ContainsKey(isClosedKey) && bson.ContainsKey(isPlayerInKey) && bson.ContainsKey(playerIdKey);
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

    public void SetUseAnotherSprite(bool newValue)
    {
        useAnotherSprite = newValue;
    }

    public bool GetUseAnotherSprite()
    {
        return useAnotherSprite;
    }
}
