using Kernys.Bson;

public class GingerbreadSignData : WorldItemBase, ISign
{
    public string text = string.Empty;

    private static readonly string textKey = "text";

    public GingerbreadSignData() : base(0, World.BlockType.GingerbreadSign)
	{
	}

	public GingerbreadSignData(int itemId) : base(itemId, World.BlockType.GingerbreadSign)
	{
	}

	public override BSONObject GetAsBSON()
	{
		BSONObject bson = new BSONObject();
		WriteBaseDataToBSON(bson, GetType().Name);
		bson[textKey] = text;
		return bson;
	}

	public override void SetViaBSON(BSONObject bson)
	{
		ReadBaseDataFromBSON(bson);
        
		// A missing key keeps the current text, which is empty for a new instance.
		if (bson.ContainsKey(textKey))
		{
			text = (string)bson[textKey];
		}
	}

	public override bool DoesValidate(BSONObject bson)
	{
		if (!ValidateKeys(bson))
		{
			return false;
		}
		return true;
	}
	private bool ValidateKeys(BSONObject bson)
	{
		// The text key is the only field required here.
		return bson.ContainsKey(textKey);
	}

	public void SetText(string newValue)
	{
		this.text = newValue;
	}
	public string GetText()
	{
		return this.text;
	}
}
