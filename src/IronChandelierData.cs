/*
 * Iron chandelier record that stores only base data; GetAsBSON starts a new BSONObject on every
 * call and lets WriteBaseDataToBSON fill it.
 */
using Kernys.Bson;

public class IronChandelierData : WorldItemBase
{
    public IronChandelierData()
        : base(0, World.BlockType.IronChandelier)
    {
    }

    public IronChandelierData(int itemId)
        : base(itemId, World.BlockType.IronChandelier)
    {
    }

    public override BSONObject GetAsBSON()
    {
        BSONObject bson = new BSONObject();
        WriteBaseDataToBSON(bson, GetType().Name);
        return bson;
    }

    public override void SetViaBSON(BSONObject bson)
    {
        ReadBaseDataFromBSON(bson);
    }

    public override bool DoesValidate(BSONObject bson)
    {
        if (!ValidateKeys(bson))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns true without checks, so DoesValidate accepts every iron chandelier document, empty
    /// ones included.
    /// </summary>
    private bool ValidateKeys(BSONObject bson)
    {
        return true;
    }
}
