/*
 * Stores a castle door's lock flag next to the shared base data. The flag is written under
 * "isLocked", read back when present and required for validation, and the IDoor methods get and
 * set the same field.
 */
using Kernys.Bson;

public class CastleDoorData : WorldItemBase, IDoor {

  private static readonly string isLockedKey = "isLocked";

  /// <summary>
  /// Starts locked, so a record loaded from a document without the key stays locked.
  /// </summary>
  public bool isLocked = true;

  public CastleDoorData() : this(0) {

  }

  public CastleDoorData(int itemId) : base(itemId, World.BlockType.CastleDoor) {

  }

  public override BSONObject GetAsBSON() {
    BSONObject bson = new BSONObject();
    WriteBaseDataToBSON(bson, GetType().Name);
    bson[isLockedKey] = isLocked;

    return bson;
  }

  public override void SetViaBSON(BSONObject bson) {
    ReadBaseDataFromBSON(bson);
    if (bson.ContainsKey(isLockedKey)) {
      isLocked = (bool)bson[isLockedKey];
    }
  }

  public override bool DoesValidate(BSONObject bson) {
    if (!ValidateKeys(bson)) {
      return false;
    }

    return true;
  }

  private bool ValidateKeys(BSONObject bson) {
    return bson.ContainsKey(isLockedKey);
  }

	#region IDoor implementation

	public void SetIsLocked(bool newValue) {
    isLocked = newValue;
  }

  public bool GetIsLocked() {
    return isLocked;
  }

	#endregion
}
