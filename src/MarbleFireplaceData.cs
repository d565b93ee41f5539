/*
 * Data holder for the marble fireplace item with no fields of its own. Saving and loading cover
 * only the shared base item data, which is tagged with the runtime type name on write.
 */
using Kernys.Bson;
using UnityEngine;

public class MarbleFireplaceData : WorldItemBase
{
    public MarbleFireplaceData() : base(0, World.BlockType.MarbleFireplace)
    {

    }

    public MarbleFireplaceData(int itemId) : base(itemId, World.BlockType.MarbleFireplace)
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
        // Unconditionally true, so DoesValidate never rejects a document.
        return true;
    }

    #endregion
}
