/*
 * Holds an AmateurRadio world item's on/off flag and frequency, saved to and loaded from BSON
 * under the isOn and frequency keys after the base data. The frequency is meant to stay between
 * GetMinFrequency and GetMaxFrequency. SetFrequency clamps on write, while a value loaded by
 * SetViaBSON is checked only when GetFrequency reads it.
 */
using Kernys.Bson;

public class AmateurRadioData : WorldItemBase, IFrequencyItem
{
    public int frequency = 0;

    public bool isOn = true;

    public AmateurRadioData(): base( 0, World.BlockType.AmateurRadio )
    {
    }

    public AmateurRadioData( int itemId ): base( itemId, World.BlockType.AmateurRadio )
    {
    }

    public override BSONObject GetAsBSON()
    {
        BSONObject bson = new BSONObject();

        WriteBaseDataToBSON( bson, GetType().Name );

        bson[isOnKey] = isOn;
        bson[frequencyKey] = frequency;

        return bson;
    }

    public override void SetViaBSON( BSONObject bson )
    {
        ReadBaseDataFromBSON( bson );

        if( bson.ContainsKey( isOnKey ) ) { isOn = (bool)bson[isOnKey]; }
        if( bson.ContainsKey( frequencyKey ) ) { frequency = (int)bson[frequencyKey]; }
    }

    public override bool DoesValidate( BSONObject bson )
    {
        if( !ValidateKeys( bson ) )
        {
            return false;
        }

        return true;
    }

    bool ValidateKeys( BSONObject bson )
    {
        if( !bson.ContainsKey( isOnKey ) ) return false;
        if( !bson.ContainsKey( frequencyKey ) ) return false;

        return true;
    }

    static readonly string isOnKey = "isOn";
    static readonly string frequencyKey = "frequency";

    public int GetMaxFrequency()
    {
        return 1080;
    }

    public int GetMinFrequency()
    {
        return 875;
    }

    public void SetIsOn( bool isOn )
    {
        this.isOn = isOn;
    }

    public bool IsOn()
    {
        return isOn;
    }

    /// <summary>
    /// Values outside the range snap to the nearer bound, so 2000 becomes 1080 and 10 becomes 875.
    /// </summary>
    public void SetFrequency( int newValue )
    {
        if( newValue < GetMinFrequency() )
        {
            newValue = GetMinFrequency();
        }
        else if( newValue > GetMaxFrequency() )
        {
            newValue = GetMaxFrequency();
        }

        frequency = newValue;
    }

    /// <summary>
    /// An out-of-range stored value is replaced by the minimum rather than the nearer bound and
    /// written back to the field, so 1200 loaded from a document reads as 875.
    /// </summary>
    public int GetFrequency()
    {
        if( frequency < GetMinFrequency()
            || frequency > GetMaxFrequency() )
        {
            frequency = GetMinFrequency();
        }

        return frequency;
    }
}
