using JetBrains.Annotations;
using Kernys.Bson;
using UnityEngine;

///<Summary>
/// Specialized WorldItemBase for Block Items RavenTree. Extend this child class for any specialized needs in code that deals with this item type.
///</Summary>
public class RavenTreeData : WorldItemBase
{
    public RavenTreeData() : base( 0, World.BlockType.RavenTree ) { }

    public RavenTreeData( int itemId ) : base( itemId, World.BlockType.RavenTree ) { }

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
