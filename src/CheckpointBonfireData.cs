/*
 * Round-trips a CheckpointBonfire world item through BSON with nothing but base data, tagged with
 * the runtime class name. DoesValidate passes every document because ValidateKeys has no keys to
 * require.
 */
using Kernys.Bson;

public class CheckpointBonfireData : WorldItemBase
{
    public CheckpointBonfireData(): base( 0, World.BlockType.CheckpointBonfire )
    {
    }

    public CheckpointBonfireData( int itemId ): base( itemId, World.BlockType.CheckpointBonfire )
    {
    }

    public override BSONObject GetAsBSON()
    {
        BSONObject bson = new BSONObject();

        WriteBaseDataToBSON( bson, GetType().Name );

        return bson;
    }

    public override void SetViaBSON( BSONObject bson )
    {
        ReadBaseDataFromBSON( bson );
    }

    public override bool DoesValidate( BSONObject bson )
    {
        if( !ValidateKeys( bson ) )
        {
            return false;
        }

        return true;
    }

    bool ValidateKeys( BSONObject bson )
    {
        return true;
    }
}
