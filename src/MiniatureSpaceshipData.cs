/*
 * Data holder for the miniature spaceship item, carrying no state of its own. GetAsBSON saves only
 * the base item data tagged with the runtime type name, and SetViaBSON restores only that data.
 */
using Kernys.Bson;
using UnityEngine;

public class MiniatureSpaceshipData : WorldItemBase
{
    public MiniatureSpaceshipData() : base(0, World.BlockType.MiniatureSpaceship)
    {

    }

    public MiniatureSpaceshipData(int itemId) : base(itemId, World.BlockType.MiniatureSpaceship)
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
        // Always returns true, so DoesValidate accepts every document for this item.
        return true;
    }

    #endregion
}
