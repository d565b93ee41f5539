/*
 * Saves and restores a cow block's collectable-state flag with the base data. A missing key leaves
 * the flag as it was on load but fails validation.
 */
using Kernys.Bson;

public class CowData : WorldItemBase {

  private static readonly string isCollectableStateOnKey = "isCollectableStateOn";

  /// <summary>
  /// False on a new record, so that is what gets written until the flag is set.
  /// </summary>
  public bool isCollectableStateOn;

  public CowData() : this(0) {

  }

  public CowData(int itemId) : base(itemId, World.BlockType.Cow) {

  }

  public override BSONObject GetAsBSON() {
    BSONObject bson = new BSONObject();
    WriteBaseDataToBSON(bson, GetType().Name);
    bson[isCollectableStateOnKey] = isCollectableStateOn;

    return bson;
  }

  public override void SetViaBSON(BSONObject bson) {
    ReadBaseDataFromBSON(bson);
    if (bson.ContainsKey(isCollectableStateOnKey)) {
      isCollectableStateOn = (bool)bson[isCollectableStateOnKey];
    }
  }

  public override bool DoesValidate(BSONObject bson) {
    if (!ValidateKeys(bson)) {
      return false;
    }

    return true;
  }

  private bool ValidateKeys(BSONObject bson) {
    return bson.ContainsKey(isCollectableStateOnKey);
  }

}
