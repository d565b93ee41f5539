using JetBrains.Annotations;
using Kernys.Bson;
using UnityEngine;

///<Summary>
/// Specialized WorldItemBase for Block Items TaikoDrum. Extend this child class for any specialized needs in code that deals with this item type.
///</Summary>
public class TaikoDrumData : WorldItemBase
{
    public TaikoDrumData() : base( 0, World.BlockType.TaikoDrum ) { }

    public TaikoDrumData( int itemId ) : base( itemId, World.BlockType.TaikoDrum ) { }

    public override BSONObject GetAsBSON()
    {
        BSONObject returnData = new BSONObject();
        WriteBaseDataToBSON( returnData, this.GetType().Name );

        return returnData;
    }

    public override void SetViaBSON( BSONObject bson )
    {
        ReadBaseDataFromBSON( bson );
    }

    public override bool DoesValidate( BSONObject bson )
    {
        if( !ValidateKeys( bson ) )
            return false;
       
        return true;
   }
   
    private bool ValidateKeys( BSONObject bson )
    {    
        return true;
    }
}
