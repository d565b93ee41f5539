/*
 * Stores a quest line name and a numeric visual look for a QuestNPC block together with the
 * WorldItemBase data. GetAsBSON writes both after the base data. SetViaBSON restores each one only
 * when its key exists. DoesValidate accepts a document only when both keys are present, whatever
 * their values. The IQuestNPC accessors read and write the same two fields.
 */
using JetBrains.Annotations;
using Kernys.Bson;
using UnityEngine;

///<Summary>
/// Specialized WorldItemBase for Block Items QuestNPC. Extend this child class for any specialized needs in code that deals with this item type.
///</Summary>
public class QuestNPCData : WorldItemBase, IQuestNPC
{
    private static readonly string questLineTypeKey = "questLineType";
    private static readonly string questNPCVisualLookTypeKey = "questNPCVisualLookType";

    /// <summary>
    /// Starts as an empty string, not null. SetViaBSON replaces it only when the questLineType key
    /// exists.
    /// </summary>
    public string questLineType = string.Empty ;
    public int questNPCVisualLookType = default;

    public QuestNPCData() : base( 0, World.BlockType.QuestNPC ) { }

    public QuestNPCData( int itemId ) : base( itemId, World.BlockType.QuestNPC ) { }

    public override BSONObject GetAsBSON()
    {
        BSONObject returnData = new BSONObject();
        WriteBaseDataToBSON( returnData, this.GetType().Name );
        returnData[questLineTypeKey] = this.questLineType;
        returnData[questNPCVisualLookTypeKey] = this.questNPCVisualLookType;

        return returnData;
    }

    public override void SetViaBSON( BSONObject bson )
    {
        ReadBaseDataFromBSON( bson );
     
        // Keys are optional here. A document missing one keeps that field's current value, so a
        // new NPC keeps an empty quest line and look 0.
        if( bson.ContainsKey( questLineTypeKey ) )
        {
            this.questLineType = (string) bson[questLineTypeKey] ;
        }

        if( bson.ContainsKey( questNPCVisualLookTypeKey ) )
        {
            this.questNPCVisualLookType = (int) bson[questNPCVisualLookTypeKey] ;
        }
    }

    public override bool DoesValidate( BSONObject bson )
    {
        if( !ValidateKeys( bson ) )
            return false;

        return true;
   }
   
    /// <summary>
    /// Both keys must exist for validation to pass; their contents are not inspected.
    /// </summary>
    private bool ValidateKeys( BSONObject bson )
    {    
        bool hasAllKeys = true;
        hasAllKeys = hasAllKeys && bson.ContainsKey( questLineTypeKey );
        hasAllKeys = hasAllKeys && bson.ContainsKey( questNPCVisualLookTypeKey );

        return hasAllKeys;
    }

    public void SetQuestLineType( string newValue ) { questLineType = newValue; }
        
    public string GetQuestLineType() { return questLineType; }

    public void SetQuestNPCVisualLookType( int newValue ) { questNPCVisualLookType = newValue; }
        
    public int GetQuestNPCVisualLookType() { return questNPCVisualLookType; }
}
