/// <summary>
/// Serializes a Viking figurehead world item that carries only the base fields. GetAsBSON and
/// SetViaBSON handle nothing but the base data. Validation always succeeds because ValidateKeys
/// returns true for any input.
/// </summary>
public class VikingFigureheadData : WorldItemBase
{
    public VikingFigureheadData() : base(0, World.BlockType.VikingFigurehead)
    {
    }

    public VikingFigureheadData(int itemId) : base(itemId, World.BlockType.VikingFigurehead)
    {
    }

    public override Kernys.Bson.BSONObject GetAsBSON()
    {
        Kernys.Bson.BSONObject bson = new Kernys.Bson.BSONObject();
        base.WriteBaseDataToBSON(bson, base.GetType().Name);

        return bson;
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
