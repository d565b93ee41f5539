/*
 * Represents a brazier block that has no state beyond the base item data. GetAsBSON and SetViaBSON
 * round-trip only the base fields.
 */
using UnityEngine;
using Kernys.Bson;
public class BrazierData : WorldItemBase
{
    public BrazierData() : base(0, World.BlockType.Brazier) { }
    public BrazierData(int itemId) : base(itemId, World.BlockType.Brazier) { }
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
    /// With no type-specific keys, every document validates.
    /// </summary>
    private bool ValidateKeys(BSONObject bson)
    {
        //NOTE: no keys in use yet.
        return true;
    }
}
