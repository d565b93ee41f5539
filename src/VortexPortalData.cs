using System;
using Kernys.Bson;
using UnityEngine;


	public class VortexPortalData : WorldItemBase, IPortal
{
    private static readonly string targetWorldIDKey = "targetWorldID";
	private static readonly string targetEntryPointIDKey = "targetEntryPointID";
	private static readonly string nameKey = "name";
	private static readonly string entryPointIDKey = "entryPointID";
	private static readonly string isLockedKey = "isLocked";

	public bool isLocked = false;
    public string targetWorldID = string.Empty;
    public string targetEntryPointID = string.Empty;
    public string name = string.Empty;
    public string entryPointID = string.Empty;

    public VortexPortalData() : base(0, World.BlockType.VortexPortal)
    {
    }

    public VortexPortalData( int itemId ) : base(itemId, World.BlockType.VortexPortal)
    {
    }

    public override BSONObject GetAsBSON()
    {
        BSONObject returnValue = new BSONObject();
        WriteBaseDataToBSON(returnValue, GetType().Name);
        returnValue[targetWorldIDKey] = targetWorldID;
        returnValue[targetEntryPointIDKey] = targetEntryPointID;
        returnValue[nameKey] = name;
        returnValue[entryPointIDKey] = entryPointID;
        returnValue[isLockedKey] = isLocked;
       return returnValue;
    }

    public override void SetViaBSON( BSONObject bson )
    {
        ReadBaseDataFromBSON(bson);
        if(bson.ContainsKey(targetWorldIDKey))
        {
            targetWorldID = (System.String)bson[targetWorldIDKey];
        }
        if(bson.ContainsKey(targetEntryPointIDKey))
        {
            targetEntryPointID = (System.String)bson[targetEntryPointIDKey];
        }
        if(bson.ContainsKey(nameKey))
        {
            name = (System.String)bson[nameKey];
        }
        if(bson.ContainsKey(entryPointIDKey))
        {
            entryPointID = (System.String)bson[entryPointIDKey];
        }
        if(bson.ContainsKey(isLockedKey))
        {
            isLocked = (System.Boolean)bson[isLockedKey];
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
        return bson.ContainsKey(targetWorldIDKey)
        && bson.ContainsKey(targetEntryPointIDKey)
        && bson.ContainsKey(nameKey)
        && bson.ContainsKey(entryPointIDKey)
        && bson.ContainsKey(isLockedKey);
    }

    
    /// <summary>
    /// Sets the target world I.
    /// </summary>
    /// <param name="newValue">new target world id value.</param>
    public void SetTargetWorldID(string newValue)
    {
        targetWorldID = newValue;
    }
    /// <summary>
    /// Gets the target world I.
    /// </summary>
    /// <returns>The target world I.</returns>
    public string GetTargetWorldID()
    {
        return targetWorldID;
    }
    
    /// <summary>
    /// Sets the target entry point I.
    /// </summary>
    /// <param name="newValue">Sets target entry point I with this new value</param>
    public void SetTargetEntryPointID(string newValue)
    {
        targetEntryPointID = newValue;
    }
    /// <summary>
    /// Gets the target entry point I.
    /// </summary>
    /// <returns>Gets target entry point target id.</returns>
    public string GetTargetEntryPointID()
    {
        return targetEntryPointID;
    }
    
    /// <summary>
    /// Sets the name.
    /// </summary>
    /// <param name="newValue">new name value.</param>
    public void SetName(string newValue)
    {
        name = newValue;
    }
    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <returns>The name.</returns>
    public string GetName()
    {
        return name;
    }
    
    /// <summary>
    /// Sets the entry point I.
    /// </summary>
    /// <param name="newValue">new entry point id value.</param>
    public void SetEntryPointID(string newValue)
    {
        entryPointID = newValue;
    }
    /// <summary>
    /// Gets the entry point I.
    /// </summary>
    /// <returns>The entry point I.</returns>
    public string GetEntryPointID()
    {
        return entryPointID;
    }
    
    /// <summary>
    /// Sets the is locked.
    /// </summary>
    /// <param name="newValue">new is locked value.</param>
    public void SetIsLocked(bool newValue)
    {
        isLocked = newValue;
    }
    /// <summary>
    /// Gets the is locked.
    /// </summary>
    /// <returns>The is locked.</returns>
    public bool GetIsLocked()
    {
        return isLocked;
    }
}
