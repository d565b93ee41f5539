/*
 * Persists a sci-fi door's locked flag together with the base item data. The flag is written and
 * read under a single key, and validation requires that key. The IDoor getter and setter change
 * only the in-memory field; the new value is saved on the next GetAsBSON call.
 */
using Kernys.Bson;

public class ScifiDoorData : WorldItemBase, IDoor{

    /// <summary>
    /// Doors start locked, and a loaded document without the key leaves them locked.
    /// </summary>
    public bool isLocked = true;

    public ScifiDoorData() : base(0, World.BlockType.ScifiDoor) {
    }

    public ScifiDoorData(int itemId) : base(itemId, World.BlockType.ScifiDoor) {
    }

    public override BSONObject GetAsBSON() {
        BSONObject bson = new BSONObject();
        WriteBaseDataToBSON(bson, GetType().Name);
        bson[isLockedKey] = isLocked;
        return bson;
    }

    public override void SetViaBSON(BSONObject bson) {
        ReadBaseDataFromBSON(bson);

        // A missing key keeps the current value instead of unlocking the door.
        if (bson.ContainsKey(isLockedKey)) { 
            isLocked = (bool)bson[isLockedKey];
        }
    }

    public override bool DoesValidate(BSONObject bson) {
        if (!ValidateKeys(bson)) {
            return false;
        }

        return true;
    }

    private bool ValidateKeys(BSONObject bson) { 
        // Documents without the locked flag are rejected, even though SetViaBSON would accept
        // them.
        return bson.ContainsKey(isLockedKey);
    }

    public void SetIsLocked(bool newValue) {
        this.isLocked = newValue;
    }
    public bool GetIsLocked() {
        return isLocked;
    }

    private static readonly string isLockedKey = "isLocked";
}
