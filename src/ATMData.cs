/*
 * Stores an ATM block's collectable-state flag on top of the base item data and converts it to and
 * from BSON. GetAsBSON writes the base fields and then the flag. SetViaBSON reads them back, and
 * DoesValidate accepts only documents that contain the flag key.
 */
using UnityEngine;
using Kernys.Bson;

public class ATMData : WorldItemBase
{
    private static readonly string isCollectableStateOnKey = "isCollectableStateOn";
    public bool isCollectableStateOn = false;
    public ATMData() : base(0, World.BlockType.ATM) { }
    public ATMData(int itemId) : base(itemId, World.BlockType.ATM) { }
    public override BSONObject GetAsBSON()
    {
        BSONObject returnValue = new BSONObject();
        WriteBaseDataToBSON(returnValue, GetType().Name);
        returnValue[isCollectableStateOnKey] = isCollectableStateOn;
        return returnValue;
    }
    public override void SetViaBSON(BSONObject bson)
    {
        ReadBaseDataFromBSON(bson);
        // A document without the key leaves the current value in place, which is false on a new
        // instance.
        if (bson.ContainsKey(isCollectableStateOnKey))
        {
            isCollectableStateOn = (bool)bson[isCollectableStateOnKey];
        }
    }
    public override bool DoesValidate(BSONObject bson)
    {
        if (!ValidateKeys(bson))
        {
            return false;
        }
        return true;
    }
    private bool ValidateKeys(BSONObject bson)
    {
        return bson.ContainsKey(isCollectableStateOnKey);
    }
}
