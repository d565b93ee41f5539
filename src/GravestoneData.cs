/*
 * Keeps the inscription of a gravestone block and converts it to and from BSON. The base item data
 * goes first, tagged with the runtime type name, and the text follows under its own key.
 */
using System;
using static World;

public class GravestoneData : WorldItemBase, ISign
{
    private static readonly string textKey = "text";

    public string text = String.Empty;

    public GravestoneData() : base(0, World.BlockType.Gravestone) { }

    public GravestoneData(int itemId) : base(itemId, World.BlockType.Gravestone) { }

    public override Kernys.Bson.BSONObject GetAsBSON()
    {
        Kernys.Bson.BSONObject bsonObject = new Kernys.Bson.BSONObject();
        WriteBaseDataToBSON(bsonObject, GetType().Name);
        bsonObject[textKey] = text;

        return bsonObject;
    }

    public override void SetViaBSON(Kernys.Bson.BSONObject bson)
    {
        ReadBaseDataFromBSON(bson);
        // An absent key leaves the current text in place rather than resetting it to empty.
        if (bson.ContainsKey(textKey))
        {
            text = (string)bson[textKey];
        }
    }

    public override bool DoesValidate(Kernys.Bson.BSONObject bson)
    {
        if (!ValidateKeys(bson)) return false;
        return true;
    }

    private bool ValidateKeys(Kernys.Bson.BSONObject bson)
    {
        // Presence of the text key is all that is checked; base keys and the value's type are not.
        if (!bson.ContainsKey(textKey)) return false;
        return true;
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
