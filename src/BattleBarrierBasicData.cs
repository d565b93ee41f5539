/*
 * Holds the open/closed flag of a BattleBarrierBasic world item and moves it to and from BSON
 * under the isOpen key after the base data. DoesValidate requires that key, while SetViaBSON
 * leaves isOpen unchanged when the key is absent.
 */
using Kernys.Bson;

public class BattleBarrierBasicData : WorldItemBase, IBattleBarrier
{
    /// <summary>
    /// Starts false, so a barrier built by either constructor stays closed until SetIsOpen or
    /// SetViaBSON changes it.
    /// </summary>
    public bool isOpen = false;

    public BattleBarrierBasicData(): base( 0, World.BlockType.BattleBarrierBasic )
    {
    }

    public BattleBarrierBasicData( int itemId ): base( itemId, World.BlockType.BattleBarrierBasic )
    {
    }

    public override BSONObject GetAsBSON()
    {
        BSONObject bson = new BSONObject();

        WriteBaseDataToBSON( bson, GetType().Name );

        bson[isOpenKey] = isOpen;

        return bson;
    }

    public override void SetViaBSON( BSONObject bson )
    {
        ReadBaseDataFromBSON( bson );

        if( bson.ContainsKey( isOpenKey ) ) { isOpen = (bool)bson[isOpenKey]; }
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
        if( !bson.ContainsKey( isOpenKey ) ) return false;

        return true;
    }

    static readonly string isOpenKey = "isOpen";

    public void SetIsOpen( bool newValue )
    {
        isOpen = newValue;
    }

    public bool GetIsOpen()
    {
        return isOpen;
    }
}
