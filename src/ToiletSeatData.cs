/*
 * Records whether a ToiletSeat block is closed, whether a player is in it, and that player's id,
 * and saves these with the WorldItemBase data. GetAsBSON writes the three fields. SetViaBSON
 * restores each one whose key is present. DoesValidate requires all three keys. The sprite
 * accessor pair works on a useAnotherSprite field that this class does not declare, and GetAsBSON
 * here does not write it.
 */
using JetBrains.Annotations;
using Kernys.Bson;
using UnityEngine;

///<Summary>
/// Specialized WorldItemBase for Block Items ToiletSeat. Extend this child class for any specialized needs in code that deals with this item type.
///</Summary>
public class ToiletSeatData : WorldItemBase, IReservedPosition
{
    private static readonly string isClosedKey = "isClosed";
    private static readonly string isPlayerInKey = "isPlayerIn";
    private static readonly string playerIdKey = "playerId";

    public bool isClosed = default;
    public bool isPlayerIn = default;
    /// <summary>
    /// Starts empty rather than null. Nothing in this class keeps playerId in step with isPlayerIn;
    /// each is set and saved on its own.
    /// </summary>
    public string playerId = string.Empty ;

    public ToiletSeatData() : base( 0, World.BlockType.ToiletSeat ) { }

    public ToiletSeatData( int itemId ) : base( itemId, World.BlockType.ToiletSeat ) { }

    public override BSONObject GetAsBSON()
    {
        BSONObject returnData = new BSONObject();
        WriteBaseDataToBSON( returnData, this.GetType().Name );
        returnData[isClosedKey] = this.isClosed;
        returnData[isPlayerInKey] = this.isPlayerIn;
        returnData[playerIdKey] = this.playerId;

        return returnData;
    }

    public override void SetViaBSON( BSONObject bson )
    {
        ReadBaseDataFromBSON( bson );
     
        // Missing keys are skipped, so a document lacking playerId leaves the previous id in place
        // even if isPlayerIn is loaded as false.
        if( bson.ContainsKey( isClosedKey ) )
        {
            this.isClosed = (bool) bson[isClosedKey] ;
        }

        if( bson.ContainsKey( isPlayerInKey ) )
        {
            this.isPlayerIn = (bool) bson[isPlayerInKey] ;
        }

        if( bson.ContainsKey( playerIdKey ) )
        {
            this.playerId = (string) bson[playerIdKey] ;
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
        // Only key presence is checked. For example, a document with isClosed and isPlayerIn but
        // no playerId fails.
        bool hasAllKeys = true;
        hasAllKeys = hasAllKeys && bson.ContainsKey( isClosedKey );
        hasAllKeys = hasAllKeys && bson.ContainsKey( isPlayerInKey );
        hasAllKeys = hasAllKeys && bson.ContainsKey( playerIdKey );

        return hasAllKeys;
    }

    public void SetIsClosed( bool newValue ) { isClosed = newValue; }
        
    public bool GetIsClosed() { return isClosed; }

    public void SetIsPlayerIn( bool newValue ) { isPlayerIn = newValue; }
        
    public bool GetIsPlayerIn() { return isPlayerIn; }

    public void SetPlayerId( string newValue ) { playerId = newValue; }
        
    public string GetPlayerId() { return playerId; }

    public void SetUseAnotherSprite( bool newValue ) { useAnotherSprite = newValue; }
        
    public bool GetUseAnotherSprite() { return useAnotherSprite; }
}
