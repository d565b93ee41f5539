/*
 * Keeps a note board's editable text and moves it to and from BSON under the "text" key, while the
 * ISign methods read and replace that one string.
 */
using Kernys.Bson;


// This class holds data for a part of a virtual world that the player can interact with.
public class NoteBoardData : WorldItemBase, ISign
{
	public string text = string.Empty;
	
	static private readonly string textKey = "text";

	public NoteBoardData () : base(0, World.BlockType.NoteBoard) {}
	public NoteBoardData (int itemId) : base(itemId, World.BlockType.NoteBoard) {}

	// Converters/Validators

    public override BSONObject GetAsBSON()
    {
		BSONObject bson = new BSONObject();
		WriteBaseDataToBSON(bson, this.GetType().Name);

		bson[textKey] = text;

		return bson;
    }

    public override void SetViaBSON(BSONObject bson)
    {
		ReadBaseDataFromBSON(bson);
		
		// A missing key keeps the current text, whereas DoesValidate rejects any object without
		// it.
		if (bson.ContainsKey(textKey))	text = (string)bson[textKey];
    }

    public override bool DoesValidate(BSONObject bson)
    {
		if (!ValidateKeys(bson)) return false;
		
		return true;
    }
	
	private bool ValidateKeys(BSONObject bson)
	{
		return bson.ContainsKey(textKey);
	}
	
	//
	// ISign
	//

	#region ISign implementation

	public void SetText (string newValue)
	{
		text = newValue;
	}

	public string GetText ()
	{
		return text;
	}

	#endregion
}
