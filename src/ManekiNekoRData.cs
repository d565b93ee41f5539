/*
 * Data holder for the ManekiNekoR item with no fields of its own. Saving writes just the base item
 * data tagged with the runtime type name, and loading restores just that data.
 */
using Kernys.Bson;
using UnityEngine;

public class ManekiNekoRData : WorldItemBase
{
    public ManekiNekoRData() : base(0, World.BlockType.ManekiNekoR)
    {

    }

    public ManekiNekoRData(int itemId) : base(itemId, World.BlockType.ManekiNekoR)
    {

    }
    
    #region Interfaces implementations

    public override BSONObject GetAsBSON()
    {
        BSONObject tBSONObject = new BSONObject();
        
        WriteBaseDataToBSON(tBSONObject, GetType().Name);
        
        return tBSONObject;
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

    private bool ValidateKeys(BSONObject bson)
    {
        // Returns true for every input, so any document passes DoesValidate.
        return true;
    }

    #endregion
}
