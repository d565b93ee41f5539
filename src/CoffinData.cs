/*
 * Keeps a coffin block's occupancy: whether it is closed, whether a player is inside, and that
 * player's id. All three are written with the base data under their own keys. Loading copies each
 * key only if present, so an absent key leaves its field unchanged, while validation needs all
 * three. The getters and setters expose these fields plus the inherited useAnotherSprite.
 */
using Kernys.Bson;

public class CoffinData : WorldItemBase, IReservedPosition {

  private static readonly string isClosedKey = "isClosed";

  private static readonly string isPlayerInKey = "isPlayerIn";

  private static readonly string playerIdKey = "playerId";

  public bool isClosed;

  public bool isPlayerIn;

  /// <summary>
  /// Starts as an empty string rather than null, so a fresh record writes a string value here.
  /// </summary>
  public string playerId = string.Empty;

  public CoffinData() : this(0) {

  }

  public CoffinData(int itemId) : base(itemId, World.BlockType.Coffin) {

  }

  public override BSONObject GetAsBSON() {
    BSONObject bson = new BSONObject();
    WriteBaseDataToBSON(bson, GetType().Name);
    bson[isClosedKey] = isClosed;
    bson[isPlayerInKey] = isPlayerIn;
    bson[playerIdKey] = playerId;

    return bson;
  }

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
  /// All three keys must be present, and the &amp;&amp; chain stops at the first missing one. For
  /// example, a document with isClosed and isPlayerIn but no playerId returns false.
  /// </summary>
  private bool ValidateKeys(BSONObject bson) {
    return
      bson.ContainsKey(isClosedKey) &&
      bson.ContainsKey(isPlayerInKey) &&
      bson.ContainsKey(playerIdKey)
    ;
  }

  public void SetIsClosed(bool newValue) {
    isClosed = newValue;
  }

  public bool GetIsClosed() {
    return isClosed;
  }

  public void SetIsPlayerIn(bool newValue) {
    isPlayerIn = newValue;
  }

  public bool GetIsPlayerIn() {
    return isPlayerIn;
  }

  public void SetPlayerId(string newValue) {
    playerId = newValue;
  }

  public string GetPlayerId() {
    return playerId;
  }

  /// <summary>
  /// useAnotherSprite is not one of the three keys this class writes or validates itself.
  /// </summary>
  public void SetUseAnotherSprite(bool newValue) {
    useAnotherSprite = newValue;
  }

  public bool GetUseAnotherSprite() {
    return useAnotherSprite;
  }

}
