/*
 * Saves and restores a chicken block's collectable-state flag along with the base data. SetViaBSON
 * keeps the current value when the key is absent, while DoesValidate rejects a document without
 * it.
 */
using Kernys.Bson;

public class ChickenData : WorldItemBase {

  private static readonly string isCollectableStateOnKey = "isCollectableStateOn";

  /// <summary>
  /// Defaults to false, which is what a fresh record writes out until something sets it.
  /// </summary>
  public bool isCollectableStateOn;

  public ChickenData() : this(0) {

  }

  public ChickenData(int itemId) : base(itemId, World.BlockType.Chicken) {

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
