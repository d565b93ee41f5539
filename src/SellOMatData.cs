/*
 * Persists a vending block's flag recording whether it has items to sell, alongside the base item
 * data. The flag round-trips under a single key, and validation requires that key.
 */
using Kernys.Bson;

public class SellOMatData : WorldItemBase {

    /// <summary>
    /// Defaults to false, and stays false when a loaded document omits the key.
    /// </summary>
    public bool isItemsToSell = false;

    private static readonly string isItemsToSellKey = "isItemsToSell";

    public SellOMatData() : base(0, World.BlockType.SellOMat) {
    }

    public SellOMatData(int itemId) : base(itemId, World.BlockType.SellOMat) {
    }

    public override BSONObject GetAsBSON() {
        BSONObject bson = new BSONObject();
        WriteBaseDataToBSON(bson, GetType().Name);
        bson[isItemsToSellKey] = isItemsToSell;
        return bson;
    }

    public override void SetViaBSON(BSONObject bson) {
        ReadBaseDataFromBSON(bson);

        // A missing key keeps the current value rather than resetting it.
        if (bson.ContainsKey(isItemsToSellKey)) { 
            isItemsToSell = (bool)bson[isItemsToSellKey];
        }
    }

    public override bool DoesValidate(BSONObject bson) {
        if (!ValidateKeys(bson)) {
            return false;
        }

        return true;
    }

    private bool ValidateKeys(BSONObject bson) { 
        // A document must carry the flag to validate, even though SetViaBSON tolerates its
        // absence.
        return bson.ContainsKey(isItemsToSellKey);
    }
}
