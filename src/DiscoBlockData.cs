/*
 * Represents a disco block with only the shared base data, which GetAsBSON tags with the runtime
 * class name and SetViaBSON restores.
 */
using Kernys.Bson;

public class DiscoBlockData : WorldItemBase {

  public DiscoBlockData() : this(0) {

  }

  public DiscoBlockData(int itemId) : base(itemId, World.BlockType.DiscoBlock) {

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
  /// No keys of its own are stored, so any document validates.
  /// </summary>
  private bool ValidateKeys(BSONObject bson) {

    return true;
  }

}
