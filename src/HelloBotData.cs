using Kernys.Bson;

/// <summary>
/// Holds the text shown by a hello bot, implements ISign, and carries the text through BSON after
/// the base data. DoesValidate requires the text key, which GetAsBSON always writes.
/// </summary>
public class HelloBotData : WorldItemBase, ISign
{
    private static readonly string textKey = "text";

    /// <summary>
    /// Empty rather than null by default, and SetViaBSON keeps the current text when the document
    /// has no text key.
    /// </summary>
    public string text = string.Empty;

    public HelloBotData()
        : base(0, World.BlockType.HelloBot)
    {
    }

    public HelloBotData(int itemId)
        : base(itemId, World.BlockType.HelloBot)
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
        // Checks presence only, so an empty string still passes.
        return bson.ContainsKey(textKey);
    }

    public void SetText(string newValue)
    {
        text = newValue;
    }

    public string GetText()
    {
        return text;
    }
}
