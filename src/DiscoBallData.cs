/*
 * Represents a disco ball block with nothing but the shared base data, written under its runtime
 * class name and read back unchanged.
 */
using Kernys.Bson;

public class DiscoBallData : WorldItemBase {

  public DiscoBallData() : this(0) {

  }

  public DiscoBallData(int itemId) : base(itemId, World.BlockType.DiscoBall) {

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
  /// There are no disco-ball keys to require, so this always returns true.
  /// </summary>
  private bool ValidateKeys(BSONObject bson) {

    return true;
  }

}
