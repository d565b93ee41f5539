/*
 * Carries an arrow sign block that has no state of its own beyond the base item data.
 * Serialization writes and reads only the base fields.
 */
using UnityEngine;
using Kernys.Bson;
public class ArrowSignData : WorldItemBase
{
    public ArrowSignData() : base(0, World.BlockType.ArrowSign) { }

    public ArrowSignData(int itemId) : base(itemId, World.BlockType.ArrowSign) { }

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
    /// No type-specific keys exist, so every document passes validation.
    /// </summary>
    private bool ValidateKeys(BSONObject bson)
    {
        return true;
    }
}
