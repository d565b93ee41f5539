/*
 * Holds a player's badge: identity, country code, avatar part block types and clan details.
 * JsonForPlayerBadgeData writes these fields as flat JSON text by hand, either all at once or as
 * three partial groups. It reads them back by stripping braces and quotes, splitting on commas and
 * colons into a string dictionary, and parsing each known key into its field. PlayerBsonHelper
 * separately builds and reads the BSON messages for player movement, wearable and weapon changes
 * and audio, using a shared set of short key names.
 */
using System.Collections.Generic;
using Kernys;
using Kernys.Bson;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class PlayerBadgeData
{
    public string playerId = string.Empty;
    public string playerName = string.Empty;
    public short countryCode;

    //Avatar stuff
    public bool isMale = true;
    public short skinColorIndex;
    public int blockTypeFace;
    public int blockTypeEyebrows;
    public int blockTypePupilLeft;
    public int blockTypeMouth;

	public int blockTypeHat;
	public int blockTypeHair;
	public int blockTypeGlasses;
	public int blockTypeContactLensLeft;
	public int blockTypeTopEarRing;
	public int blockTypeBottomEarRing;
	
	public int blockTypeBeard;
	public int blockTypeMask;
	public int blockTypePupilRight;
	public int blockTypeContactLensRight;
	public int blockTypeEyelashes;

    //Clans
	public string	clanId			= string.Empty;
	public string	clanNameFull	= string.Empty;
	public string 	clanTag			= string.Empty;
	/// <summary>
	/// Written and parsed as an unsigned decimal number.
	/// </summary>
	public uint 	clanColor;
	
	public PlayerBadgeData () {}
}


// This static class handles JSON conversions of a PlayerBadgeData instance.
static public class JsonForPlayerBadgeData
{
    //
    // Converters/Validators
    //

    static public string	GetAsFullJSON (PlayerBadgeData pbd)
    {
		// Every writer below ends each pair with a comma, so the builders open a brace, write the
		// pairs, drop the last character and close the brace; for example, "a":1,"b":2, becomes
		// {"a":1,"b":2}.
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		stringBuilder.Append("{");
		
		StringBuildAddVariableAndValueToJson(stringBuilder, "playerId", pbd.playerId);
		StringBuildAddVariableAndValueToJson(stringBuilder, "playerName", pbd.playerName);

        // The group order matches the partial getters, but the reader looks fields up by name, so
        // order does not affect parsing.
        WriteAdditionalPlayerInfoToJSON(stringBuilder, pbd);
        WriteOutlookToJSON(stringBuilder, pbd);
        WriteClanStuffToJSON(stringBuilder, pbd);
		
		// Remove the final unnecessary comma.
		stringBuilder.Length--;
		stringBuilder.Append("}");
		
		return stringBuilder.ToString();
    }

    /// <summary>
    /// Each partial getter relies on its writer adding at least one pair; with none, the decrement
    /// would remove the opening brace instead.
    /// </summary>
    static public string    GetAdditionalPlayerInfoAsJSON (PlayerBadgeData pbd)
    {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        stringBuilder.Append("{");

        WriteAdditionalPlayerInfoToJSON(stringBuilder, pbd);

        // Remove the final unnecessary comma.
        stringBuilder.Length--;
        stringBuilder.Append("}");
		
		return stringBuilder.ToString();
    }
    
    static public string    GetOutlookAsJSON (PlayerBadgeData pbd)
    {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        stringBuilder.Append("{");

        WriteOutlookToJSON(stringBuilder, pbd);

        // Remove the final unnecessary comma.
        stringBuilder.Length--;
        stringBuilder.Append("}");
		
		return stringBuilder.ToString();
    }
    
    static public string    GetClanStuffAsJSON (PlayerBadgeData pbd)
    {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        stringBuilder.Append("{");

        WriteClanStuffToJSON(stringBuilder, pbd);

        // Remove the final unnecessary comma.
        stringBuilder.Length--;
        stringBuilder.Append("}");
		
		return stringBuilder.ToString();
    }
    
    static private void	WriteAdditionalPlayerInfoToJSON (System.Text.StringBuilder builder, PlayerBadgeData pbd)
    {
		StringBuildAddVariableAndValueToJson(builder, "countryCode", pbd.countryCode);
    }

    static private void	WriteOutlookToJSON (System.Text.StringBuilder builder, PlayerBadgeData pbd)
    {
		StringBuildAddVariableAndValueToJson(builder, "isMale", pbd.isMale);
		StringBuildAddVariableAndValueToJson(builder, "skinColorIndex", pbd.skinColorIndex);
		StringBuildAddVariableAndValueToJson(builder, "blockTypeFace", pbd.blockTypeFace);
		StringBuildAddVariableAndValueToJson(builder, "blockTypeEyebrows", pbd.blockTypeEyebrows);
		StringBuildAddVariableAndValueToJson(builder, "blockTypePupilLeft", pbd.blockTypePupilLeft);
		StringBuildAddVariableAndValueToJson(builder, "blockTypeMouth", pbd.blockTypeMouth);
		
		StringBuildAddVariableAndValueToJson(builder, "blockTypeHat", pbd.blockTypeHat);
		StringBuildAddVariableAndValueToJson(builder, "blockTypeHair", pbd.blockTypeHair);
		StringBuildAddVariableAndValueToJson(builder, "blockTypeGlasses", pbd.blockTypeGlasses);
		StringBuildAddVariableAndValueToJson(builder, "blockTypeContactLensLeft", pbd.blockTypeContactLensLeft);
		StringBuildAddVariableAndValueToJson(builder, "blockTypeTopEarRing", pbd.blockTypeTopEarRing);
		StringBuildAddVariableAndValueToJson(builder, "blockTypeBottomEarRing", pbd.blockTypeBottomEarRing);
		
		StringBuildAddVariableAndValueToJson(builder, "blockTypeBeard", pbd.blockTypeBeard);
		StringBuildAddVariableAndValueToJson(builder, "blockTypeMask", pbd.blockTypeMask);
		StringBuildAddVariableAndValueToJson(builder, "blockTypePupilRight", pbd.blockTypePupilRight);
		StringBuildAddVariableAndValueToJson(builder, "blockTypeContactLensRight", pbd.blockTypeContactLensRight);
		StringBuildAddVariableAndValueToJson(builder, "blockTypeEyelashes", pbd.blockTypeEyelashes);
    }

    static private void	WriteClanStuffToJSON (System.Text.StringBuilder builder, PlayerBadgeData pbd)
    {
		StringBuildAddVariableAndValueToJson(builder, "clanId", pbd.clanId);
		StringBuildAddVariableAndValueToJson(builder, "clanNameFull", pbd.clanNameFull);
		StringBuildAddVariableAndValueToJson(builder, "clanTag", pbd.clanTag);
		StringBuildAddVariableAndValueToJson(builder, "clanColor", pbd.clanColor);
    }


    static private void	StringBuildAddVariableAndValueToJson (System.Text.StringBuilder builder, string variableName, object variableValue)
    {
		builder.Append("\"");
		builder.Append(variableName);
		builder.Append("\":");
		
		// The type check is exact, so only string and bool get special handling; short, int and
		// uint values fall to the last branch and are written unquoted.
		if (variableValue.GetType() == typeof(string))
		{
			builder.Append("\"");
			builder.Append(variableValue);
			builder.Append("\"");
		}
		else if (variableValue.GetType() == typeof(bool))
		{
			// bool.ToString gives "True" or "False", and lowering it yields JSON literals that
			// match the exact "true" test in the bool ParseItem.
			builder.Append(variableValue.ToString().ToLower());
		}
		else
		{
			builder.Append(variableValue);
		}
		
		builder.Append(",");
	}


    /// <summary>
    /// Each group is parsed from its own string into its own dictionary, so a key only counts if it
    /// appears in the group that reads it; the id and name come from the arguments, not from JSON.
    /// </summary>
    static public void  SetViaPartialJSONs (	PlayerBadgeData pbd, string newPlayerId, string newPlayerName,
												string additionalInfoJSON, string outlookJSON, string clanJSON)
    {
		pbd.playerId = newPlayerId;
		pbd.playerName = newPlayerName;

		// AdditionalPlayerInfo stuff
		string gutted = GutJSONString(additionalInfoJSON);
		var dict = GenerateJSONDictionaryFromGuttedString(gutted);
		ReadAdditionalPlayerInfoFromJSON(dict, pbd);

		// Outlook stuff
		gutted = GutJSONString(outlookJSON);
		dict = GenerateJSONDictionaryFromGuttedString(gutted);
		ReadOutlookFromJSON(dict, pbd);

		gutted = GutJSONString(clanJSON);
		dict = GenerateJSONDictionaryFromGuttedString(gutted);
		ReadClanStuffFromJSON(dict, pbd);
    }


    /// <summary>
    /// Reads every group from one dictionary, and fields whose keys are absent keep their current
    /// values rather than being reset.
    /// </summary>
    static public void	SetViaFullJSON (PlayerBadgeData pbd, string json)
    {
		string gutted = GutJSONString(json);

		var dict = GenerateJSONDictionaryFromGuttedString(gutted);
	
		ParseItem(dict, "playerId", ref pbd.playerId);
		ParseItem(dict, "playerName", ref pbd.playerName);

		// AdditionalPlayerInfo stuff
		ReadAdditionalPlayerInfoFromJSON(dict, pbd);

		// Outlook stuff
		ReadOutlookFromJSON(dict, pbd);

		ReadClanStuffFromJSON(dict, pbd);
    }


    //
    // Helper functions
    //

    static private string							GutJSONString (string jsonString)
	{
		// Removes every brace and double quote anywhere in the text, including inside string
		// values, so a value written as a"b comes back as ab.
		return jsonString.Replace("{", string.Empty).Replace("}", string.Empty).Replace("\"", string.Empty);
	}
	
    static private Dictionary<string, string>		GenerateJSONDictionaryFromGuttedString (string guttedString)
	{
		var dict = new Dictionary<string, string>();
		var items = guttedString.Split(new char[] {','});
		string lastKey = null;
		for (int i = 0; i < items.Length; i++)
		{
			// Only the first colon splits key from value, so gutted t:a:b gives t mapped to "a:b".
			var keyValuePair = items[i].Split(new char[] {':'}, 2);
			if (keyValuePair.Length < 2)
			{
				// A piece with no colon is taken as the rest of a previous value that held a
				// comma: clanNameFull:A,B,clanTag:X yields clanNameFull "A,B" and clanTag "X".
				// Pieces before any key are dropped, so an empty string gives an empty dictionary.
				if (lastKey != null) dict[lastKey] += "," + items[i];
				continue;
			}
			// Keys are not trimmed, so they match only when written with no space around them, as
			// the writer above does; a repeated key keeps its last value.
			lastKey = keyValuePair[0];
			dict[lastKey] = keyValuePair[1];
		}

		return dict;
	}
	
	static private void	ReadAdditionalPlayerInfoFromJSON (Dictionary<string, string> dict, PlayerBadgeData pbd)
	{

		ParseItem(dict, "countryCode", ref pbd.countryCode);
	}
	
	static private void	ReadOutlookFromJSON (Dictionary<string, string> dict, PlayerBadgeData pbd)
	{
		ParseItem(dict, "isMale", ref pbd.isMale);
		ParseItem(dict, "skinColorIndex", ref pbd.skinColorIndex);
		ParseItem(dict, "blockTypeFace", ref pbd.blockTypeFace);
		ParseItem(dict, "blockTypeEyebrows", ref pbd.blockTypeEyebrows);
		ParseItem(dict, "blockTypePupilLeft", ref pbd.blockTypePupilLeft);
		ParseItem(dict, "blockTypeMouth", ref pbd.blockTypeMouth);
		
		ParseItem(dict, "blockTypeHat", ref pbd.blockTypeHat);
		ParseItem(dict, "blockTypeHair", ref pbd.blockTypeHair);
		ParseItem(dict, "blockTypeGlasses", ref pbd.blockTypeGlasses);
		ParseItem(dict, "blockTypeContactLensLeft", ref pbd.blockTypeContactLensLeft);
		ParseItem(dict, "blockTypeTopEarRing", ref pbd.blockTypeTopEarRing);
		ParseItem(dict, "blockTypeBottomEarRing", ref pbd.blockTypeBottomEarRing);
		
		ParseItem(dict, "blockTypeBeard", ref pbd.blockTypeBeard);
		ParseItem(dict, "blockTypeMask", ref pbd.blockTypeMask);
		ParseItem(dict, "blockTypePupilRight", ref pbd.blockTypePupilRight);
		ParseItem(dict, "blockTypeContactLensRight", ref pbd.blockTypeContactLensRight);
		ParseItem(dict, "blockTypeEyelashes", ref pbd.blockTypeEyelashes);
	}
	
	static private void	ReadClanStuffFromJSON (Dictionary<string, string> dict, PlayerBadgeData pbd)
	{
		ParseItem(dict, "clanId", ref pbd.clanId);
		ParseItem(dict, "clanNameFull", ref pbd.clanNameFull);
		ParseItem(dict, "clanTag", ref pbd.clanTag);
		ParseItem(dict, "clanColor", ref pbd.clanColor);
	}

    /// <summary>
    /// The numeric overloads let Parse throw FormatException or OverflowException when a present
    /// value is not a number in range; for example, a countryCode of 40000 exceeds short.
    /// </summary>
    static private void	ParseItem (Dictionary<string, string> dict, string seekThis, ref short shortVal)
	{
		if (dict.ContainsKey(seekThis)) shortVal = short.Parse(dict[seekThis]);
	}

    static private void	ParseItem (Dictionary<string, string> dict, string seekThis, ref int intVal)
	{
		if (dict.ContainsKey(seekThis)) intVal = int.Parse(dict[seekThis]);
	}
    static private void	ParseItem (Dictionary<string, string> dict, string seekThis, ref uint uintVal)
	{
		if (dict.ContainsKey(seekThis)) uintVal = uint.Parse(dict[seekThis]);
	}

    /// <summary>
    /// Strings are taken as they stand after gutting, so any quotes or braces that were in the
    /// original value are already gone.
    /// </summary>
    static private void	ParseItem (Dictionary<string, string> dict, string seekThis, ref string stringVal)
	{
		if (dict.ContainsKey(seekThis)) stringVal = dict[seekThis];
	}

    static private void	ParseItem (Dictionary<string, string> dict, string seekThis, ref bool boolVal)
	{
		// Only the exact text "true" gives true, and any other present value, including "True",
		// sets false.
		if (dict.ContainsKey(seekThis)) boolVal = dict[seekThis] == "true";
	}
}


/// <summary>
/// Builds and reads the BSON objects for player state messages; each outgoing object carries an
/// "ID" string naming its kind, and the other fields use the short key names at the bottom of the
/// class.
/// </summary>
public static class PlayerBsonHelper
{
	static public bool		DoesHaveMovementKeys (BSONObject bson)
	{
		// Animation and direction are not required, since their getters fall back to defaults when
		// absent.
		return (bson.ContainsKey(xFloatKey) && bson.ContainsKey(yFloatKey) && bson.ContainsKey(timestampKey));
	}
	
	static public bool		DoesHaveWearableOrWeaponChangeKeys (BSONObject bson)
	{
		return (bson.ContainsKey(hotSpotIndexKey) && bson.ContainsKey(hotSpotBlockTypeKey));
	}

	static public bool		DoesHaveTakeDamageBlockKey (BSONObject bson)
	{
		return bson.ContainsKey("DamageBlock");
	}
	
	static public Vector3	ParseVector3PosFromPlayerBSON (BSONObject bson)
	{
		// Coordinates are read as doubles and narrowed to float, and z is always 0.
		return new Vector3( (float)bson[xFloatKey].doubleValue, (float)bson[yFloatKey].doubleValue, 0.0f );
	}
	
	static public AnimationNames	GetAnimationFromPlayerBSON (BSONObject bson)
	{
		// When the key is absent the result is AnimationNames.None, and the direction getter below
		// likewise falls back to Right.
		if (bson.ContainsKey(animationKey))
			return (AnimationNames)bson[animationKey].int32Value;
		
		return AnimationNames.None;
	}

	static public Player.Direction		GetDirectionFromPlayerBSON (BSONObject bson)
	{
		if (bson.ContainsKey(directionKey))
			return (Player.Direction)bson[directionKey].int32Value;
		
		return Player.Direction.Right;
	}
	
	public static bool					GetTeleportFromPlayerBSON (BSONObject bson)
	{
		if (bson.ContainsKey(teleportKey))
			return bson[teleportKey].boolValue;
		
		// Absence means no teleport, which pairs with the writer leaving the key out when teleport
		// is false.
		return false;
	}

	static public List<int>		GetHotSpotsFromFullPlayerBSON (BSONObject bson)
	{
		// Unlike the getters above, there is no ContainsKey check or default here.
		return bson[hotSpotKey].int32ListValue;
	}


	static public BSONObject	GetMovementAndTimestampAsBSON (Vector3 pos, System.DateTime timestamp, int animation, int direction, bool teleport)
	{
		BSONObject bson = new BSONObject();
		bson["ID"] = "MyPos";
		// The timestamp travels as a long count of DateTime ticks.
		bson[timestampKey] = timestamp.Ticks;
		// Only x and y are sent, so pos.z is dropped and the reader rebuilds z as 0.
		bson[xFloatKey] = pos.x;
		bson[yFloatKey] = pos.y;

		bson[animationKey] = animation;
		bson[directionKey] = direction;

		if (teleport)
		{
			bson[teleportKey] = teleport;
		}
		
		return bson;
	}
	
	static public BSONObject	GetWearableChangeAsBSON (int hotSpotIndex, World.BlockType blockType)
	{
		return new BSONObject {["ID"] = "WearableChange",
								[hotSpotIndexKey] = hotSpotIndex,
								[hotSpotBlockTypeKey] = (int)blockType};
	}
	
	/// <summary>
	/// Wearable and weapon changes use the same two keys and differ only in the ID value.
	/// </summary>
	static public BSONObject	GetWeaponChangeAsBSON (int hotSpotIndex, World.BlockType blockType)
	{
		return new BSONObject {["ID"] = "WeaponChange",
								[hotSpotIndexKey] = hotSpotIndex,
								[hotSpotBlockTypeKey] = (int)blockType};
	}
	
	public static BSONObject	GetPlayPlayerAudioAsBSON (int audioType, int audioBlockType)
	{
		return new BSONObject {["ID"] = "PlayPlayerAudio",
								[audioTypeKey] = audioType,
								[audioBlockTypeKey] = audioBlockType};
	}

	static private readonly string xFloatKey			= "x";
	static private readonly string yFloatKey			= "y";
	static private readonly string timestampKey			= "time";
	static private readonly string animationKey			= "anim";
	static private readonly string directionKey			= "direction";
	static private readonly string teleportKey			= "teleport";
	/// <summary>
	/// These keys are public, unlike the ones above, so code outside the class can read or write
	/// the same fields.
	/// </summary>
	static public readonly string hotSpotIndexKey		= "hIndex";
	static public readonly string hotSpotBlockTypeKey	= "hBlock";
	static public readonly string cameFromPortal		= "inPortal";
	
	static private readonly string hotSpotKey			= "spots";

	static public readonly string audioTypeKey			= "audioType";
	static public readonly string audioBlockTypeKey		= "audioBlockType";
}
