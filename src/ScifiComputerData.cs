/*
 * Persists a sci-fi computer that carries only the shared world item data. GetAsBSON and
 * SetViaBSON round-trip the base fields, and every document validates.
 */
using Kernys.Bson;

public class ScifiComputerData : WorldItemBase {

    public ScifiComputerData() : base(0, World.BlockType.ScifiComputer) {
    }

    public ScifiComputerData(int itemId) : base(itemId, World.BlockType.ScifiComputer) {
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
