/*
 * Holds five jump permission flags for a RuleBot block, all allowed by default, and saves them
 * with the WorldItemBase data. GetAsBSON writes every flag. SetViaBSON restores each flag whose
 * key is present. DoesValidate requires all five keys. IsJumpModeAllowed turns a PlayerJumpMode
 * into the matching flag. AreRulesChanged compares the flags with another IRule to tell whether
 * any differ.
 */
using System;
using JetBrains.Annotations;
using Kernys.Bson;
using UnityEngine;

///<Summary>
/// Specialized WorldItemBase for Block Items RuleBot. Extend this child class for any specialized needs in code that deals with this item type.
///</Summary>
public class RuleBotData : WorldItemBase, IRule
{
    private static readonly string isDoubleJumpAllowedKey = "isDoubleJumpAllowed";
    private static readonly string isLongJumpAllowedKey = "isLongJumpAllowed";
    private static readonly string isParachuteAllowedKey = "isParachuteAllowed";
    private static readonly string isRocketAllowedKey = "isRocketAllowed";
    private static readonly string isContinuousJumpingAllowedKey = "isContinuousJumpingAllowed";

    /// <summary>
    /// Every flag starts true. On a new RuleBot, or one loaded from a document missing a key, that
    /// jump mode stays permitted.
    /// </summary>
    public bool isDoubleJumpAllowed = true;
    public bool isLongJumpAllowed = true;
    public bool isParachuteAllowed = true;
    public bool isRocketAllowed = true;
    public bool isContinuousJumpingAllowed = true;

    public RuleBotData() : base( 0, World.BlockType.RuleBot ) { }

    public RuleBotData( int itemId ) : base( itemId, World.BlockType.RuleBot ) { }

    public override BSONObject GetAsBSON()
    {
        BSONObject returnData = new BSONObject();
        WriteBaseDataToBSON( returnData, this.GetType().Name );
        returnData[isDoubleJumpAllowedKey] = this.isDoubleJumpAllowed;
        returnData[isLongJumpAllowedKey] = this.isLongJumpAllowed;
        returnData[isParachuteAllowedKey] = this.isParachuteAllowed;
        returnData[isRocketAllowedKey] = this.isRocketAllowed;
        returnData[isContinuousJumpingAllowedKey] = this.isContinuousJumpingAllowed;

        return returnData;
    }

    public override void SetViaBSON( BSONObject bson )
    {
        ReadBaseDataFromBSON( bson );
     
        // A missing key leaves the flag at its current value, which is true on a freshly built
        // object.
        if( bson.ContainsKey( isDoubleJumpAllowedKey ) )
        {
            this.isDoubleJumpAllowed = (bool) bson[isDoubleJumpAllowedKey] ;
        }

        if( bson.ContainsKey( isLongJumpAllowedKey ) )
        {
            this.isLongJumpAllowed = (bool) bson[isLongJumpAllowedKey] ;
        }

        if( bson.ContainsKey( isParachuteAllowedKey ) )
        {
            this.isParachuteAllowed = (bool) bson[isParachuteAllowedKey] ;
        }

        if( bson.ContainsKey( isRocketAllowedKey ) )
        {
            this.isRocketAllowed = (bool) bson[isRocketAllowedKey] ;
        }

        if( bson.ContainsKey( isContinuousJumpingAllowedKey ) )
        {
            this.isContinuousJumpingAllowed = (bool) bson[isContinuousJumpingAllowedKey] ;
        }
    }

    public override bool DoesValidate( BSONObject bson )
    {
        if( !ValidateKeys( bson ) )
            return false;

        return true;
   }
   
    /// <summary>
    /// Validation checks only that the five keys exist. For example, a document without
    /// isContinuousJumpingAllowed fails here, even though SetViaBSON would load it and leave that
    /// flag true.
    /// </summary>
    private bool ValidateKeys( BSONObject bson )
    {    
        bool hasAllKeys = true;
        hasAllKeys = hasAllKeys && bson.ContainsKey( isDoubleJumpAllowedKey );
        hasAllKeys = hasAllKeys && bson.ContainsKey( isLongJumpAllowedKey );
        hasAllKeys = hasAllKeys && bson.ContainsKey( isParachuteAllowedKey );
        hasAllKeys = hasAllKeys && bson.ContainsKey( isRocketAllowedKey );
        hasAllKeys = hasAllKeys && bson.ContainsKey( isContinuousJumpingAllowedKey );

        return hasAllKeys;
    }

    /// <summary>
    /// The getters and setters use the same public fields as GetAsBSON and SetViaBSON, so a change
    /// made through either path is saved.
    /// </summary>
    public void SetIsDoubleJumpAllowed( bool newValue ) { isDoubleJumpAllowed = newValue; }
        
    public bool GetIsDoubleJumpAllowed() { return isDoubleJumpAllowed; }

    public void SetIsLongJumpAllowed( bool newValue ) { isLongJumpAllowed = newValue; }
        
    public bool GetIsLongJumpAllowed() { return isLongJumpAllowed; }

    public void SetIsParachuteAllowed( bool newValue ) { isParachuteAllowed = newValue; }
        
    public bool GetIsParachuteAllowed() { return isParachuteAllowed; }

    public void SetIsRocketAllowed( bool newValue ) { isRocketAllowed = newValue; }
        
    public bool GetIsRocketAllowed() { return isRocketAllowed; }

    public void SetIsContinuousJumpingAllowed( bool newValue ) { isContinuousJumpingAllowed = newValue; }
        
    public bool GetIsContinuousJumpingAllowed() { return isContinuousJumpingAllowed; }
    /// <summary>
    /// Maps a jump mode to its flag through the getters. Any PlayerJumpMode value without a case
    /// here falls to the default branch and is allowed.
    /// </summary>
    public bool IsJumpModeAllowed( PlayerJumpMode playerJumpMode )
    {
        switch( playerJumpMode )
        {
            case PlayerJumpMode.Double:
                return GetIsDoubleJumpAllowed();

            case PlayerJumpMode.Parachute:
                return GetIsParachuteAllowed();

            case PlayerJumpMode.Rocket:
                return GetIsRocketAllowed();
            
            case PlayerJumpMode.LongJump:
                return GetIsLongJumpAllowed();
            
            case PlayerJumpMode.ContinuousJumping:
                return GetIsContinuousJumpingAllowed();

            default:
                return true;
        }
    }

    /// <summary>
    /// Returns false only when originalRules is non-null and all five flags match, so a null
    /// original counts as changed. For example, if only isRocketAllowed differs, the &amp;&amp;
    /// chain fails at that comparison and the method returns true.
    /// </summary>
    public bool AreRulesChanged( IRule originalRules )
    {
        if 
        (
            originalRules != null &&
            this.isDoubleJumpAllowed == originalRules.GetIsDoubleJumpAllowed() &&
            this.isLongJumpAllowed == originalRules.GetIsLongJumpAllowed() &&
            this.isParachuteAllowed == originalRules.GetIsParachuteAllowed() &&
            this.isRocketAllowed == originalRules.GetIsRocketAllowed() &&
            this.isContinuousJumpingAllowed == originalRules.GetIsContinuousJumpingAllowed()
        )
            return false;
        
        return true;
    }
}
