/*
 * Data holder for the magic cauldron item, which stores nothing beyond the shared base item data.
 * GetAsBSON writes only that data, tagged with the runtime type name, and SetViaBSON reads only
 * that data back.
 */
using Kernys.Bson;
using UnityEngine;

public class MagicCauldronData : WorldItemBase
{
    public MagicCauldronData() : base(0, World.BlockType.MagicCauldron)
    {

    }

    public MagicCauldronData(int itemId) : base(itemId, World.BlockType.MagicCauldron)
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
        // Always true, so DoesValidate accepts any document for this item.
        return true;
    }

    #endregion
}
