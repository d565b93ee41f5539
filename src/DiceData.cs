/*
 * Records the number shown by a dice block, stored as an integer under "randomDiceNumber" beside
 * the base data and required for validation.
 */
using Kernys.Bson;

public class DiceData : WorldItemBase {

  private static readonly string randomDiceNumberKey = "randomDiceNumber";

  /// <summary>
  /// A new record holds 2 until SetViaBSON or other code sets another value.
  /// </summary>
  public System.Int32 randomDiceNumber = 2;

  public DiceData() : this(0) {

  }

  public DiceData(int itemId) : base(itemId, World.BlockType.Dice) {

  }

  public override BSONObject GetAsBSON() {
    BSONObject bson = new BSONObject();
    WriteBaseDataToBSON(bson, GetType().Name);    
    bson[randomDiceNumberKey] = randomDiceNumber;

    return bson;
  }

  public override void SetViaBSON(BSONObject bson) {
    ReadBaseDataFromBSON(bson);
    if (bson.ContainsKey(randomDiceNumberKey)) {
      // When the key is missing, the current number is kept unchanged.
      randomDiceNumber = (int)bson[randomDiceNumberKey];
    }

  }

  public override bool DoesValidate(BSONObject bson) {
    if (!ValidateKeys(bson)) {
      return false;
    }

    return true;
  }

  private bool ValidateKeys(BSONObject bson) {

    return bson.ContainsKey(randomDiceNumberKey);
  }

}
