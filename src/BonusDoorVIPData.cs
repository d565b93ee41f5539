/*
 * Holds the locked flag of a VIP bonus door block together with the base item data. GetAsBSON
 * writes the base data and then the flag. SetViaBSON restores the flag when the key exists, and
 * DoesValidate requires that key.
 */
using UnityEngine;
using Kernys.Bson;
public class BonusDoorVIPData : WorldItemBase, IDoor
{
    private static readonly string isLockedKey = "isLocked";
    /// <summary>
    /// A new door is locked, and it stays locked if a loaded document lacks the key.
    /// </summary>
    public bool isLocked = true;

    public BonusDoorVIPData() : base(0, World.BlockType.BonusDoorVIP) { }

    public BonusDoorVIPData(int itemId) : base(itemId, World.BlockType.BonusDoorVIP) { }

    public override BSONObject GetAsBSON()
    {
        BSONObject returnValue = new BSONObject();
        WriteBaseDataToBSON(returnValue, GetType().Name);
        returnValue[isLockedKey] = isLocked;
        return returnValue;
    }

    public override void SetViaBSON(BSONObject bson)
    {
        ReadBaseDataFromBSON(bson);
        if (bson.ContainsKey(isLockedKey))
        {
            isLocked = (bool)bson[isLockedKey];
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

    /// <summary>
    /// Only the presence of the key is tested.
    /// </summary>
    private bool ValidateKeys(BSONObject bson)
    {
        return bson.ContainsKey(isLockedKey);
    }

    public void SetIsLocked(bool newValue)
    {
        isLocked = newValue;
    }

    public bool GetIsLocked()
    {
        return isLocked;
    }
}
