/*
 * Holds the saved state of a NetherSpikeTrap block on top of the WorldItemBase data: a frequency
 * type, an activation tick count and a sync index. GetAsBSON writes the base data and then all
 * three fields. SetViaBSON reads the base data and then each field whose key is present.
 * DoesValidate only checks that the three keys exist, so any document made by GetAsBSON passes it.
 * The ITrap getters and setters use the same public fields.
 */
using JetBrains.Annotations;
using Kernys.Bson;
using UnityEngine;

///<Summary>
/// Specialized WorldItemBase for Block Items NetherSpikeTrap. Extend this child class for any specialized needs in code that deals with this item type.
///</Summary>
public class NetherSpikeTrapData : WorldItemBase, ITrap
{
    private static readonly string trapFrequencyTypeKey = "trapFrequencyType";
    private static readonly string activatedTicksKey = "activatedTicks";
    private static readonly string trapSyncIndexKey = "trapSyncIndex";

    /// <summary>
    /// Starts at 2 and keeps that value when SetViaBSON finds no trapFrequencyType key.
    /// PoisonTrapData and TeslaSphereData start at 1 and 3 instead.
    /// </summary>
    public int trapFrequencyType = 2;
    public long activatedTicks = default;
    public int trapSyncIndex = default;

    public NetherSpikeTrapData() : base( 0, World.BlockType.NetherSpikeTrap ) { }

    public NetherSpikeTrapData( int itemId ) : base( itemId, World.BlockType.NetherSpikeTrap ) { }

    public override BSONObject GetAsBSON()
    {
        BSONObject returnData = new BSONObject();
        WriteBaseDataToBSON( returnData, this.GetType().Name );
        returnData[trapFrequencyTypeKey] = this.trapFrequencyType;
        returnData[activatedTicksKey] = this.activatedTicks;
        returnData[trapSyncIndexKey] = this.trapSyncIndex;

        return returnData;
    }

    public override void SetViaBSON( BSONObject bson )
    {
        ReadBaseDataFromBSON( bson );
     
        // Each field is read only when its key is present. A partial document leaves the missing
        // fields at their current values instead of resetting them.
        if( bson.ContainsKey( trapFrequencyTypeKey ) )
        {
            this.trapFrequencyType = (int) bson[trapFrequencyTypeKey] ;
        }

        if( bson.ContainsKey( activatedTicksKey ) )
        {
            this.activatedTicks = (long) bson[activatedTicksKey] ;
        }

        if( bson.ContainsKey( trapSyncIndexKey ) )
        {
            this.trapSyncIndex = (int) bson[trapSyncIndexKey] ;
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
        // Only key presence is checked, not value types. The && chain stops calling ContainsKey
        // after the first missing key.
        bool hasAllKeys = true;
        hasAllKeys = hasAllKeys && bson.ContainsKey( trapFrequencyTypeKey );
        hasAllKeys = hasAllKeys && bson.ContainsKey( activatedTicksKey );
        hasAllKeys = hasAllKeys && bson.ContainsKey( trapSyncIndexKey );

        return hasAllKeys;
    }

    /// <summary>
    /// These accessors change the same fields that GetAsBSON writes, so a value set here is saved
    /// by the next GetAsBSON call.
    /// </summary>
    public void SetTrapFrequencyType( int newValue ) { trapFrequencyType = newValue; }
        
    public int GetTrapFrequencyType() { return trapFrequencyType; }

    public void SetActivatedTicks( long newValue ) { activatedTicks = newValue; }
        
    public long GetActivatedTicks() { return activatedTicks; }

    public void SetTrapSyncIndex( int newValue ) { trapSyncIndex = newValue; }
        
    public int GetTrapSyncIndex() { return trapSyncIndex; }
}
