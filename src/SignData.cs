/*
 * Persists a sign's text with the base item data. The text is written and read under one key, and
 * validation requires it. The ISign getter and setter only change the field in memory; the text is
 * saved on the next GetAsBSON call.
 */
using Kernys.Bson;

public class SignData : WorldItemBase, ISign {

    /// <summary>
    /// An empty string represents a blank sign and is also what remains if the loaded document has
    /// no text key.
    /// </summary>
    public string text = string.Empty;

    public SignData() : base(0, World.BlockType.Sign) {
    }

    public SignData(int itemId) : base(itemId, World.BlockType.Sign) {
    }

    public override BSONObject GetAsBSON() {
        BSONObject bson = new BSONObject();
        WriteBaseDataToBSON(bson, GetType().Name);
        bson[textKey] = text;
        return bson;
    }

    public override void SetViaBSON(BSONObject bson) {
        ReadBaseDataFromBSON(bson);

        // A missing key keeps the current text instead of clearing it.
        if (bson.ContainsKey(textKey)) { 
            text = (string)bson[textKey];
        }
    }

    public override bool DoesValidate(BSONObject bson) {
        if (!ValidateKeys(bson)) {
            return false;
        }

        return true;
    }

    private bool ValidateKeys(BSONObject bson) { 
        // The key must exist for a document to validate, even if its text is empty.
        return bson.ContainsKey(textKey);
    }

    public void SetText(string newValue) {
        this.text = newValue;
    }

    public string GetText() {
        return text;
    }

    private static readonly string textKey = "text";
}
