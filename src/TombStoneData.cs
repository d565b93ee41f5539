/*
 * Keeps the text of a TombStone block together with the WorldItemBase data, reached through the
 * ISign accessors. GetAsBSON writes the text after the base data. SetViaBSON replaces it only when
 * the text key is present. DoesValidate requires that key.
 */
using JetBrains.Annotations;
using Kernys.Bson;
using UnityEngine;

///<Summary>
/// Specialized WorldItemBase for Block Items TombStone. Extend this child class for any specialized needs in code that deals with this item type.
///</Summary>
public class TombStoneData : WorldItemBase, ISign
{
    private static readonly string textKey = "text";

    /// <summary>
    /// Starts as an empty string, not null, and stays empty when a loaded document has no text key.
    /// </summary>
    public string text = string.Empty ;

    public TombStoneData() : base( 0, World.BlockType.TombStone ) { }

    public TombStoneData( int itemId ) : base( itemId, World.BlockType.TombStone ) { }

    public override BSONObject GetAsBSON()
    {
        BSONObject returnData = new BSONObject();
        WriteBaseDataToBSON( returnData, this.GetType().Name );
        returnData[textKey] = this.text;

        return returnData;
    }

    public override void SetViaBSON( BSONObject bson )
    {
        ReadBaseDataFromBSON( bson );
     
        if( bson.ContainsKey( textKey ) )
        {
            this.text = (string) bson[textKey] ;
        }
    }

    public override bool DoesValidate( BSONObject bson )
    {
        if( !ValidateKeys( bson ) )
            return false;

        return true;
   }
   
    private bool ValidateKeys( BSONObject bson )
    {    
        bool hasAllKeys = true;
        hasAllKeys = hasAllKeys && bson.ContainsKey( textKey );

        return hasAllKeys;
    }

    public void SetText( string newValue ) { text = newValue; }
        
    public string GetText() { return text; }
}
