/*
 * Serializes a BattleScoreBoard world item that carries nothing beyond the base data. GetAsBSON
 * writes the base fields under the runtime class name and SetViaBSON reads them back. DoesValidate
 * accepts any document because ValidateKeys checks no keys.
 */
using Kernys.Bson;

public class BattleScoreBoardData : WorldItemBase
{
    public BattleScoreBoardData(): base( 0, World.BlockType.BattleScoreBoard )
    {
    }

    public BattleScoreBoardData( int itemId ): base( itemId, World.BlockType.BattleScoreBoard )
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
