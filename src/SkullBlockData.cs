/*
 * Persists a skull block that holds only the shared world item data. The base fields round-trip
 * through BSON, and validation accepts any document.
 */
using Kernys.Bson;

public class SkullBlockData : WorldItemBase {

    public SkullBlockData() : base(0, World.BlockType.SkullBlock) {
    }

    public SkullBlockData(int itemId) : base(itemId, World.BlockType.SkullBlock) {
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

    private bool ValidateKeys(BSONObject bson) { 
        // There are no type-specific keys, so validation always succeeds.
        return true;
    }
}
