/*
 * Serializes a kiddie ride block using only the base item data, since the class adds no fields of
 * its own.
 */
using static World;

public class KiddieRideData : WorldItemBase
{
    public KiddieRideData() : base(0, World.BlockType.KiddieRide) { }

    public KiddieRideData(int itemId) : base(itemId, World.BlockType.KiddieRide) { }

    public override Kernys.Bson.BSONObject GetAsBSON()
    {
        Kernys.Bson.BSONObject bsonObject = new Kernys.Bson.BSONObject();
        WriteBaseDataToBSON(bsonObject, GetType().Name);

        return bsonObject;
    }

    public override void SetViaBSON(Kernys.Bson.BSONObject bson)
    {
        ReadBaseDataFromBSON(bson);
    }

    public override bool DoesValidate(Kernys.Bson.BSONObject bson)
    {
        if (!ValidateKeys(bson)) return false;
        return true;
    }

    /// <summary>
    /// Always true, so DoesValidate accepts any BSON object, including one without the base keys.
    /// </summary>
    private bool ValidateKeys(Kernys.Bson.BSONObject bson)
    {
        return true;
    }
}
