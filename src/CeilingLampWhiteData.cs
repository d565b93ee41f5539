/*
 * Keeps no ceiling-lamp fields beyond the base data. The record is written under its runtime class
 * name, for example "CeilingLampWhiteData", and read back through the base reader alone.
 */
using Kernys.Bson;

public class CeilingLampWhiteData : WorldItemBase {

  public CeilingLampWhiteData() : this(0) {

  }

  public CeilingLampWhiteData(int itemId) : base(itemId, World.BlockType.CeilingLampWhite) {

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
  /// Nothing class-specific is stored, so every document is accepted.
  /// </summary>
  private bool ValidateKeys(BSONObject bson) {

    return true;
  }

}
