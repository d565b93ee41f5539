/*
 * Persists a sheep's collectable-state flag with the base item data. The flag is written and read
 * under one key, and validation requires that key to be present.
 */
using Kernys.Bson;

public class SheepData : WorldItemBase {

    /// <summary>
    /// Starts off, and stays off when a loaded document omits the key.
    /// </summary>
    public bool isCollectableStateOn = false;

    private static readonly string isCollectableStateOnKey = "isCollectableStateOn";

    public SheepData() : base(0, World.BlockType.Sheep) {
    }

    public SheepData(int itemId) : base(itemId, World.BlockType.Sheep) {
    }

    public override BSONObject GetAsBSON() {
        BSONObject bson = new BSONObject();
        WriteBaseDataToBSON(bson, GetType().Name);
        bson[isCollectableStateOnKey] = isCollectableStateOn;
        return bson;
    }

    public override void SetViaBSON(BSONObject bson) {
        ReadBaseDataFromBSON(bson);

        // A missing key leaves the flag at its current value.
        if (bson.ContainsKey(isCollectableStateOnKey)) { 
            isCollectableStateOn = (bool)bson[isCollectableStateOnKey];
        }
    }

    public override bool DoesValidate(BSONObject bson) {
        if (!ValidateKeys(bson)) {
            return false;
        }

        return true;
    }

    private bool ValidateKeys(BSONObject bson) { 
        // Rejects documents that lack the flag, while SetViaBSON would accept them unchanged.
        return bson.ContainsKey(isCollectableStateOnKey);
    }
}
