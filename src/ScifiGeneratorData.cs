/*
 * Persists a sci-fi generator that has no state beyond the shared world item data. The base fields
 * are written and read back as-is, and any document validates.
 */
using Kernys.Bson;

public class ScifiGeneratorData : WorldItemBase {

    public ScifiGeneratorData() : base(0, World.BlockType.ScifiGenerator) {
    }

    public ScifiGeneratorData(int itemId) : base(itemId, World.BlockType.ScifiGenerator) {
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
