/*
 * Stores whether a Torch block's flame is on, and writes and reads it to and from BSON under the
 * isFlameOn key alongside the base item data.
 */
using System;
using Kernys.Bson;
using UnityEngine;


	public class TorchData : WorldItemBase
{
    private static readonly string isFlameOnKey = "isFlameOn";

    public bool isFlameOn = false;

    public TorchData() : base(0, World.BlockType.Torch)
    {
    }

    public TorchData( int itemId ) : base(itemId, World.BlockType.Torch)
    {
    }

    public override BSONObject GetAsBSON()
    {
        BSONObject returnValue = new BSONObject();
        WriteBaseDataToBSON(returnValue, GetType().Name);
        returnValue[isFlameOnKey] = isFlameOn;
       return returnValue;
    }

    public override void SetViaBSON( BSONObject bson )
    {
        ReadBaseDataFromBSON(bson);
        if(bson.ContainsKey(isFlameOnKey))
        {
            // A missing key keeps the current value, so a fresh instance stays unlit (false).
            isFlameOn = (System.Boolean)bson[isFlameOnKey];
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
        // DoesValidate passes only when isFlameOn is present, even though SetViaBSON itself
        // tolerates its absence.
        return bson.ContainsKey(isFlameOnKey);
    }
}
