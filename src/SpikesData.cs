using JetBrains.Annotations;
using Kernys.Bson;
using UnityEngine;

///<Summary>
/// Specialized WorldItemBase for Block Items Spikes. Extend this child class for any specialized needs in code that deals with this item type.
///</Summary>
public class SpikesData : WorldItemBase
{
    public SpikesData() : base( 0, World.BlockType.Spikes ) { }

    public SpikesData( int itemId ) : base( itemId, World.BlockType.Spikes ) { }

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
