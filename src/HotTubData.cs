/*
 * Records whether a hot tub is closed, whether a player sits in it and which player, and copies
 * these values to and from BSON after the base data. GetAsBSON always writes all three keys, and
 * DoesValidate rejects a document missing any of them. Each setter changes one field, so nothing
 * here ties isPlayerIn to playerId. The sprite accessors wrap the inherited useAnotherSprite,
 * which this class does not serialise itself.
 */
using Kernys.Bson;

public class HotTubData : WorldItemBase, IReservedPosition
{
    private static readonly string isClosedKey = "isClosed";

    private static readonly string isPlayerInKey = "isPlayerIn";

    private static readonly string playerIdKey = "playerId";

    public bool isClosed;

    public bool isPlayerIn;

    /// <summary>
    /// Starts empty, not null, so a fresh hot tub still writes a string under playerId.
    /// </summary>
    public string playerId = string.Empty;

    public HotTubData()
        : base(0, World.BlockType.HotTub)
    {
    }

    public HotTubData(int itemId)
        : base(itemId, World.BlockType.HotTub)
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
        // The && chain stops at the first missing key, and only the presence of each key is
        // checked, not the type of its value.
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
