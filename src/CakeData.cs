/*
 * Holds a cake block's saved state, which is only the shared base data; the record stores and
 * requires no fields of its own.
 */
using Kernys.Bson;

public class CakeData : WorldItemBase {

  public CakeData() : this(0) {

  }

  public CakeData(int itemId) : base(itemId, World.BlockType.Cake) {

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
  /// There are no keys of its own to require, so this always returns true.
  /// </summary>
  private bool ValidateKeys(BSONObject bson) {

    return true;
  }

}
