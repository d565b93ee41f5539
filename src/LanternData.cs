/// <summary>
/// Lantern block data that stores only the shared base fields. GetAsBSON writes them tagged with
/// the runtime class name, SetViaBSON reads them back, and validation needs no keys of its own.
/// </summary>
public class LanternData : WorldItemBase {
    public LanternData() : base(0, World.BlockType.Lantern) {
    }
    public LanternData(int itemId) : base(itemId, World.BlockType.Lantern) {
    }
    public override Kernys.Bson.BSONObject GetAsBSON() {
        Kernys.Bson.BSONObject bsonObj = new Kernys.Bson.BSONObject();
        WriteBaseDataToBSON(bsonObj, (this.GetType()).Name);
        return bsonObj;
    }
    public override void SetViaBSON(Kernys.Bson.BSONObject bson) {
        ReadBaseDataFromBSON(bson);
    }
    public override bool DoesValidate(Kernys.Bson.BSONObject bson) {
        if (!ValidateKeys(bson))
            return false;
        return true;
    }
    private bool ValidateKeys(Kernys.Bson.BSONObject bson) {
        return true;
    }
}
