using System;
using Kernys.Bson;
using UnityEngine;


	public class SpikeTrapData : WorldItemBase, ITrap
{
    private static readonly string trapFrequencyTypeKey = "trapFrequencyType";
    private static readonly string activatedTicksKey = "activatedTicks";
    private static readonly string trapSyncIndexKey = "trapSyncIndex";

    public long activatedTicks;
    public int trapSyncIndex;

    public int trapFrequencyType = 2;

    public SpikeTrapData() : base(0, World.BlockType.SpikeTrap)
    {
    }

    public SpikeTrapData( int itemId ) : base(itemId, World.BlockType.SpikeTrap)
    {
    }

    public override BSONObject GetAsBSON()
    {
        BSONObject returnValue = new BSONObject();
        WriteBaseDataToBSON(returnValue, GetType().Name);
        returnValue[trapFrequencyTypeKey] = trapFrequencyType;
        returnValue[activatedTicksKey] = activatedTicks;
        returnValue[trapSyncIndexKey] = trapSyncIndex;
       return returnValue;
    }

    public override void SetViaBSON( BSONObject bson )
    {
        ReadBaseDataFromBSON(bson);
        if(bson.ContainsKey(trapFrequencyTypeKey))
        {
            trapFrequencyType = (System.Int32)bson[trapFrequencyTypeKey];
        }
        if(bson.ContainsKey(activatedTicksKey))
        {
            activatedTicks = (System.Int64)bson[activatedTicksKey];
        }
        if(bson.ContainsKey(trapSyncIndexKey))
        {
            trapSyncIndex = (System.Int32)bson[trapSyncIndexKey];
        }
    }

    public override bool DoesValidate(BSONObject bson)
    {
        if (!ValidateKeys(bson))
            return false;

        return true;
    }

    private bool ValidateKeys(BSONObject bson)
    {
        return bson.ContainsKey(trapFrequencyTypeKey)
        && bson.ContainsKey(activatedTicksKey)
        && bson.ContainsKey(trapSyncIndexKey);
    }

    /// <summary>
    /// Sets the trap frequency type.
    /// </summary>
    /// <param name="newValue">new trap frequency type.</param>
    public void SetTrapFrequencyType(int newValue)
    {
        trapFrequencyType = newValue;
    }
    /// <summary>
    /// Gets the trap frequency type.
    /// </summary>
    /// <returns>The trap frequency type.</returns>
    public int GetTrapFrequencyType()
    {
        return trapFrequencyType;
    }
    
    /// <summary>
    /// Sets the activated ticks.
    /// </summary>
    /// <param name="newValue">New value.</param>
    public void SetActivatedTicks(long newValue)
    {
        activatedTicks = newValue;
    }
    /// <summary>
    /// Gets the activated ticks.
    /// </summary>
    /// <returns>The activated ticks.</returns>
    public long GetActivatedTicks()
    {
        return activatedTicks;
    }
    
    /// <summary>
    /// Sets the trap sync index.
    /// </summary>
    /// <param name="newValue">New sync index.</param>
    public void SetTrapSyncIndex(int newValue)
    {
        trapSyncIndex = newValue;
    }
    /// <summary>
    /// Gets the trap sync index.
    /// </summary>
    /// <returns>Trap index.</returns>
    public int GetTrapSyncIndex()
    {
        return trapSyncIndex;
    }
}
