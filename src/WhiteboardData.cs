/*
 * Holds a Whiteboard block's text and exposes it through ISign's getter and setter. GetAsBSON
 * writes it after the base data, SetViaBSON restores it when present, and DoesValidate requires
 * its key.
 */
using System;
using Kernys.Bson;
using UnityEngine;


	public class WhiteboardData : WorldItemBase, ISign
{
    private static readonly string textKey = "text";

    public string text = string.Empty;

    public WhiteboardData() : base(0, World.BlockType.Whiteboard)
    {
    }

    public WhiteboardData( int itemId ) : base(itemId, World.BlockType.Whiteboard)
    {
    }

    public override BSONObject GetAsBSON()
    {
        BSONObject returnValue = new BSONObject();
        WriteBaseDataToBSON(returnValue, GetType().Name);
        returnValue[textKey] = text;
       return returnValue;
    }

    public override void SetViaBSON( BSONObject bson )
    {
        ReadBaseDataFromBSON(bson);
        if(bson.ContainsKey(textKey))
        {
            // Without the key, the text stays as it was, which is an empty string on a new
            // instance.
            text = (System.String)bson[textKey];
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
        return bson.ContainsKey(textKey);
    }

    
    /// <summary>
    /// Sets the Whiteboard's text.
    /// </summary>
    /// <param name="newValue">new text value.</param>
    public void SetText(string newValue)
    {
        // No check is made, so whatever string is passed is what the next GetAsBSON call writes.
        text = newValue;
    }
    /// <summary>
    /// Gets the Whiteboard's text.
    /// </summary>
    /// <returns>The text.</returns>
    public string GetText()
    {
        return text;
    }
}
