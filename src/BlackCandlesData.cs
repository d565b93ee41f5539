/*
 * Serializes a BlackCandles world item with only base data, passing through WriteBaseDataToBSON
 * and ReadBaseDataFromBSON. ValidateKeys returns true for every document, so DoesValidate never
 * rejects one.
 */
using Kernys.Bson;

public class BlackCandlesData : WorldItemBase
{
    public BlackCandlesData(): base( 0, World.BlockType.BlackCandles )
    {
    }

    public BlackCandlesData( int itemId ): base( itemId, World.BlockType.BlackCandles )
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
