/*
 * Saves a checkpoint block as base data only, tagged with its runtime class name. Loading reads
 * back just that base data.
 */
using Kernys.Bson;

public class CheckPointData : WorldItemBase {

  public CheckPointData() : this(0) {

  }

  public CheckPointData(int itemId) : base(itemId, World.BlockType.CheckPoint) {

  }

  public override BSONObject GetAsBSON() {
    BSONObject bson = new BSONObject();
    WriteBaseDataToBSON(bson, GetType().Name);

    return bson;
  }

  public override void SetViaBSON(BSONObject bson) {
    ReadBaseDataFromBSON(bson);
  }

  public override bool DoesValidate(BSONObject bson) {
    if (!ValidateKeys(bson)) {
      return false;
    }

    return true;
  }

  /// <summary>
  /// No checkpoint-specific keys exist, so validation always succeeds.
  /// </summary>
  private bool ValidateKeys(BSONObject bson) {

    return true;
  }

}
