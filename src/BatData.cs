/*
 * Represents a bat block with no fields beyond the base item data. Serialization writes and reads
 * only the base data.
 */
using UnityEngine;
using Kernys.Bson;
public class BatData : WorldItemBase
{
    public BatData() : base(0, World.BlockType.Bat) { }
    public BatData(int itemId) : base(itemId, World.BlockType.Bat) { }
    public override BSONObject GetAsBSON()
    {
        BSONObject returnValue = new BSONObject();
        WriteBaseDataToBSON(returnValue, GetType().Name);
        return returnValue;
    }
    public override void SetViaBSON(BSONObject bson)
    {
        ReadBaseDataFromBSON(bson);
    }
    public override bool DoesValidate(BSONObject bson)
    {
        if (!ValidateKeys(bson))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// There are no type-specific keys, so validation always succeeds.
    /// </summary>
    private bool ValidateKeys(BSONObject bson)
    {
        return true;
    }
}
