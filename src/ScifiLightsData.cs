/*
 * Persists sci-fi lights with only the shared world item data. GetAsBSON and SetViaBSON handle the
 * base fields alone, and validation accepts any document.
 */
using Kernys.Bson;

public class ScifiLightsData : WorldItemBase { 

    public ScifiLightsData() : base(0, World.BlockType.ScifiLights) {
    }

    public ScifiLightsData(int itemId) : base(itemId, World.BlockType.ScifiLights) {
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
