/*
 * Persists a radioactive barrel that carries only the shared world item data. GetAsBSON writes the
 * base fields under the runtime class name and SetViaBSON reads them back. Validation accepts any
 * document.
 */
using Kernys.Bson;

public class RadioactiveBarrelData : WorldItemBase {

    public RadioactiveBarrelData() : base(0, World.BlockType.RadioactiveBarrel) {
    }

    public RadioactiveBarrelData(int itemId) : base(itemId, World.BlockType.RadioactiveBarrel) {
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
        // There are no type-specific keys to check, so every document passes.
        return true;
    }
}
