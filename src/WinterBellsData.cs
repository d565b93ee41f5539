/*
 * Holds a WinterBells block's data, which has no fields beyond the base item: serialization writes
 * and reads only the base data tagged with the type name, and validation accepts any object.
 */
using Kernys.Bson;
using UnityEngine;


	public class WinterBellsData : WorldItemBase
{
    public WinterBellsData() : base(0, World.BlockType.WinterBells)
    {
    }

    public WinterBellsData( int itemId ) : base(itemId, World.BlockType.WinterBells)
    {
    }

    public override BSONObject GetAsBSON()
    {
        BSONObject returnValue = new BSONObject();
        WriteBaseDataToBSON(returnValue, GetType().Name);
       return returnValue;
    }

    public override void SetViaBSON( BSONObject bson )
    {
        ReadBaseDataFromBSON(bson);
    }

    public override bool DoesValidate(BSONObject bson)
    {
        if (!ValidateKeys(bson))
            return false;

        return true;
    }

    private bool ValidateKeys(BSONObject bson)
    {
        // With no own keys, there is nothing to require.
        return true;
    }
}
