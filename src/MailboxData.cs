/*
 * Keeps a mailbox item's single flag, isSomethingIn, beside the shared base item data. GetAsBSON
 * writes both, and SetViaBSON reads the base data and then the flag if it is present.
 */
using Kernys.Bson;
using UnityEngine;

public class MailboxData : WorldItemBase
{
    private static readonly string isSomethingInKey = "isSomethingIn";

    public bool isSomethingIn = false;
    
    public MailboxData() : base(0, World.BlockType.Mailbox)
    {

    }

    public MailboxData(int itemId) : base(itemId, World.BlockType.Mailbox)
    {

    }

    #region Interfaces implementations

    public override BSONObject GetAsBSON()
    {
        BSONObject tBSONObject = new BSONObject();
        
        WriteBaseDataToBSON(tBSONObject, GetType().Name);

        tBSONObject[isSomethingInKey] = isSomethingIn;
        
        return tBSONObject;
    }

    public override void SetViaBSON(BSONObject bson)
    {
        ReadBaseDataFromBSON(bson);
        
        // A missing key leaves the flag as it is, which is false for a freshly built instance.
        if (bson.ContainsKey(isSomethingInKey))
        {
            isSomethingIn = (bool)bson[isSomethingInKey];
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
        // Only the flag's key has to be present; its value is not checked.
        return bson.ContainsKey(isSomethingInKey);
    }

    #endregion
}
