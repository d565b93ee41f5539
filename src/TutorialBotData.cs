/*
 * Holds a TutorialBot block's state: the text it shows, body and face animation values, a
 * direction, a delta key string and an integer of custom data. GetAsBSON writes all seven fields
 * after the base data, SetViaBSON reads back each one that is present, and DoesValidate requires
 * all seven keys. The text is also reachable through the ISign getter and setter.
 */
using System;
using Kernys.Bson;
using UnityEngine;


	public class TutorialBotData : WorldItemBase, ISign
{
    private static readonly string textKey = "text";
	private static readonly string bodyAnimationKey = "bodyAnimation";
	private static readonly string playFaceAnimationKey = "playFaceAnimation";
	private static readonly string faceAnimationKey = "faceAnimation";
	private static readonly string directionKey = "direction";
	private static readonly string deltaKeyKey = "deltaKey";
    private static readonly string customDataKey = "customData";

    /// <summary>
    /// These defaults are kept when a key is absent on load: direction 3, customData -1, both
    /// strings empty, and the rest zero or false.
    /// </summary>
    public int bodyAnimation;
    public bool playFaceAnimation;
    public int faceAnimation;
    public string text = string.Empty;
    public int direction = 3;
    public string deltaKey = string.Empty;
    public int customData = -1;

    public TutorialBotData() : base(0, World.BlockType.TutorialBot)
    {
    }

    public TutorialBotData( int itemId ) : base(itemId, World.BlockType.TutorialBot)
    {
    }

    public override BSONObject GetAsBSON()
    {
        BSONObject returnValue = new BSONObject();
        // The base data is written first with the runtime type name, then all seven own keys, so a
        // freshly serialized bot always passes DoesValidate.
        WriteBaseDataToBSON(returnValue, GetType().Name);
        returnValue[textKey] = text;
        returnValue[bodyAnimationKey] = bodyAnimation;
        returnValue[playFaceAnimationKey] = playFaceAnimation;
        returnValue[faceAnimationKey] = faceAnimation;
        returnValue[directionKey] = direction;
        returnValue[deltaKeyKey] = deltaKey;
        returnValue[customDataKey] = customData;
       return returnValue;
    }

    public override void SetViaBSON( BSONObject bson )
    {
        // Each key is read only if present, so a partial object updates just the fields it names;
        // for example, a document holding only text changes text and leaves direction at 3.
        ReadBaseDataFromBSON(bson);
        if(bson.ContainsKey(textKey))
        {
            text = (System.String)bson[textKey];
        }
        if(bson.ContainsKey(bodyAnimationKey))
        {
            bodyAnimation = (System.Int32)bson[bodyAnimationKey];
        }
        if(bson.ContainsKey(playFaceAnimationKey))
        {
            playFaceAnimation = (System.Boolean)bson[playFaceAnimationKey];
        }
        if(bson.ContainsKey(faceAnimationKey))
        {
            faceAnimation = (System.Int32)bson[faceAnimationKey];
        }
        if(bson.ContainsKey(directionKey))
        {
            direction = (System.Int32)bson[directionKey];
        }
        if(bson.ContainsKey(deltaKeyKey))
        {
            deltaKey = (System.String)bson[deltaKeyKey];
        }
        if(bson.ContainsKey(customDataKey))
        {
            customData = (System.Int32)bson[customDataKey];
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
        // All seven keys must be present, and the && chain stops at the first missing one.
        return bson.ContainsKey(textKey)
        && bson.ContainsKey(bodyAnimationKey)
        && bson.ContainsKey(playFaceAnimationKey)
        && bson.ContainsKey(faceAnimationKey)
        && bson.ContainsKey(directionKey)
        && bson.ContainsKey(deltaKeyKey)
        && bson.ContainsKey(customDataKey);
    }

    
    /// <summary>
    /// Sets the sign's text.
    /// </summary>
    /// <param name="newValue">new text value.</param>
    public void SetText(string newValue)
    {
        // The value is stored as given, in the same field that GetAsBSON writes under the text
        // key.
        text = newValue;
    }
    /// <summary>
    /// Gets the sign's text.
    /// </summary>
    /// <returns>The text.</returns>
    public string GetText()
    {
        return text;
    }
}
