/*
 * Stores an LED sign's text and moves it through BSON after the base data. A document is valid
 * only with the text key, which GetAsBSON always writes.
 */
using Kernys.Bson;

public class LEDSignData : WorldItemBase, ISign
{
    private static readonly string textKey = "text";

    /// <summary>
    /// Defaults to empty, not null, and reading a document without a text key keeps the current
    /// value.
    /// </summary>
    public string text = string.Empty;

    public LEDSignData()
        : base(0, World.BlockType.LEDSign)
    {
    }

    public LEDSignData(int itemId)
        : base(itemId, World.BlockType.LEDSign)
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
        // Only the key's presence is checked, so an empty text still validates.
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
