/*
 * Records a candle stand block using only the shared base data. GetAsBSON writes that data tagged
 * with the runtime type name, and SetViaBSON reads it back.
 */
using Kernys.Bson;

public class CandleStandData : WorldItemBase {

  public CandleStandData() : this(0) {

  }

  public CandleStandData(int itemId) : base(itemId, World.BlockType.CandleStand) {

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
  /// With no keys of its own to check, every document passes.
  /// </summary>
  private bool ValidateKeys(BSONObject bson) {

    return true;
  }

}
