public class TrapdoorMetalPlatformData : WorldItemBase
{
    public TrapdoorMetalPlatformData() : base(0, World.BlockType.TrapdoorMetalPlatform)
    {
    }

    public TrapdoorMetalPlatformData(int itemId) : base(itemId, World.BlockType.TrapdoorMetalPlatform)
    {
    }

    public override Kernys.Bson.BSONObject GetAsBSON()
    {
        Kernys.Bson.BSONObject bSONObject = new Kernys.Bson.BSONObject();
        base.WriteBaseDataToBSON(bSONObject, base.GetType().Name);

        return bSONObject;
    }

    public override void SetViaBSON(Kernys.Bson.BSONObject bson)
    {
        base.ReadBaseDataFromBSON(bson);
    }

    public override bool DoesValidate(Kernys.Bson.BSONObject bson)
    {
        if (!this.ValidateKeys(bson))
            return false;

        return true;
    }

    private bool ValidateKeys(Kernys.Bson.BSONObject bson)
    {
        return true;
    }
}
