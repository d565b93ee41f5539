/*
 * Stores the text of a BookPodium world item, an ISign, and moves it to and from BSON under the
 * text key after the base data. DoesValidate demands that key, whereas SetViaBSON skips it when
 * absent.
 */
using Kernys.Bson;

public class BookPodiumData : WorldItemBase, ISign
{
    /// <summary>
    /// Empty by default, so a podium from either constructor writes an empty text until SetText or
    /// SetViaBSON supplies one.
    /// </summary>
    public string text = string.Empty;

    public BookPodiumData(): base( 0, World.BlockType.BookPodium )
    {
    }

    public BookPodiumData( int itemId ): base( itemId, World.BlockType.BookPodium )
    {
    }

    public override BSONObject GetAsBSON()
    {
        BSONObject bson = new BSONObject();

        WriteBaseDataToBSON( bson, GetType().Name );

        bson[textKey] = text;

        return bson;
    }

    public override void SetViaBSON( BSONObject bson )
    {
        ReadBaseDataFromBSON( bson );

        if( bson.ContainsKey( textKey ) ) { text = (string)bson[textKey]; }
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
        if( !bson.ContainsKey( textKey ) ) return false;

        return true;
    }

    static readonly string textKey = "text";

    public void SetText( string newValue )
    {
        text = newValue;
    }

    public string GetText()
    {
        return text;
    }
}
