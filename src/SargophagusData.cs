/*
 * Tracks a sarcophagus: whether it is closed, whether a player is inside and that player's id.
 * These three values round-trip through BSON under fixed keys alongside the base item data.
 * SetViaBSON keeps current values for any missing key, while DoesValidate requires all three.
 */
using Kernys.Bson;

public class SargophagusData : WorldItemBase, IReservedPosition{ 

    /// <summary>
    /// The defaults describe an open, empty sarcophagus; they also stay in effect when a loaded
    /// document omits a key.
    /// </summary>
    public bool isClosed = false;
    public bool isPlayerIn = false;
    /// <summary>
    /// An empty string means no player is recorded.
    /// </summary>
    public string playerId = string.Empty;

    public SargophagusData() : base (0, World.BlockType.Sargophagus) {
    }

    public SargophagusData(int itemId) : base (itemId, World.BlockType.Sargophagus) {
    }

    public override BSONObject GetAsBSON() {
        BSONObject bson = new BSONObject();
        WriteBaseDataToBSON(bson, GetType().Name);
        bson[isClosedKey] = isClosed;
        bson[isPlayerInKey] = isPlayerIn;
        bson[playerIdKey] = playerId;
        return bson;
    }

    /// <summary>
    /// A missing key leaves that field at its current value.
    /// </summary>
    public override void SetViaBSON(BSONObject bson) {
        ReadBaseDataFromBSON(bson);

        if (bson.ContainsKey(isClosedKey)) { 
            isClosed = (bool)bson[isClosedKey];
        }
        if (bson.ContainsKey(isPlayerInKey)) { 
            isPlayerIn = (bool)bson[isPlayerInKey];
        }
        if (bson.ContainsKey(playerIdKey)) { 
            playerId = (string)bson[playerIdKey];
        }
    }

    public override bool DoesValidate(BSONObject bson) {
        if (!ValidateKeys(bson)) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// All three keys must be present, although SetViaBSON would accept a document missing any of
    /// them.
    /// </summary>
    private bool ValidateKeys(BSONObject bson) { 
        return bson.ContainsKey(isClosedKey) &&
               bson.ContainsKey(isPlayerInKey) &&
               bson.ContainsKey(playerIdKey);
    }

    public void SetIsClosed(bool newValue) {
        this.isClosed = newValue;
    }
    public bool GetIsClosed() {
        return isClosed;
    }

    public void SetIsPlayerIn(bool newValue) {
        this.isPlayerIn = newValue;
    }

    public bool GetIsPlayerIn() {
        return isPlayerIn;
    }

    public void SetPlayerId(string newValue) {
        this.playerId = newValue;
    }
    public string GetPlayerId() {
        return playerId;
    }

    /// <summary>
    /// useAnotherSprite is a base-class field; this class writes only its three own keys, so the
    /// sprite flag is saved only if WriteBaseDataToBSON writes it.
    /// </summary>
    public void SetUseAnotherSprite(bool newValue) {
        this.useAnotherSprite = newValue;
    }

    public bool GetUseAnotherSprite() {
        return useAnotherSprite;
    }

    /// <summary>
    /// These names are used by the writer, the reader and the validator alike, so changing one
    /// string changes the saved format.
    /// </summary>
    private static readonly string isClosedKey = "isClosed";
    private static readonly string isPlayerInKey = "isPlayerIn";
    private static readonly string playerIdKey = "playerId";
}
