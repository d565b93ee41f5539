/*
 * A portal's settings next to the base data: the world and entry point it leads to, its own name
 * and entry point id (the target other portals name), and whether it is locked. A document is
 * valid only when it holds all five keys, which GetAsBSON always writes.
 */
using Kernys.Bson;

public class PortalData : WorldItemBase, IPortal
{
    private static readonly string targetWorldIDKey = "targetWorldID";
    private static readonly string targetEntryPointIDKey = "targetEntryPointID";
    private static readonly string nameKey = "name";
    private static readonly string entryPointIDKey = "entryPointID";
    private static readonly string isLockedKey = "isLocked";

    public bool isLocked = false;
    public string targetWorldID = string.Empty;
    public string targetEntryPointID = string.Empty;
    public string name = string.Empty;
    public string entryPointID = string.Empty;

    public PortalData() : base(0, World.BlockType.Portal)
    {
    }

    public PortalData(int itemId) : base(itemId, World.BlockType.Portal)
    {
    }

    public override BSONObject GetAsBSON()
    {
        BSONObject bson = new BSONObject();
        WriteBaseDataToBSON(bson, GetType().Name);
        bson[targetWorldIDKey] = targetWorldID;
        bson[targetEntryPointIDKey] = targetEntryPointID;
        bson[nameKey] = name;
        bson[entryPointIDKey] = entryPointID;
        bson[isLockedKey] = isLocked;
        return bson;
    }

    public override void SetViaBSON(BSONObject bson)
    {
        ReadBaseDataFromBSON(bson);
        if (bson.ContainsKey(targetWorldIDKey))
        {
            targetWorldID = (string)bson[targetWorldIDKey];
        }
        if (bson.ContainsKey(targetEntryPointIDKey))
        {
            targetEntryPointID = (string)bson[targetEntryPointIDKey];
        }
        if (bson.ContainsKey(nameKey))
        {
            name = (string)bson[nameKey];
        }
        if (bson.ContainsKey(entryPointIDKey))
        {
            entryPointID = (string)bson[entryPointIDKey];
        }
        if (bson.ContainsKey(isLockedKey))
        {
            isLocked = (bool)bson[isLockedKey];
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
        return bson.ContainsKey(targetWorldIDKey)
            && bson.ContainsKey(targetEntryPointIDKey)
            && bson.ContainsKey(nameKey)
            && bson.ContainsKey(entryPointIDKey)
            && bson.ContainsKey(isLockedKey);
    }

    public void SetTargetWorldID(string newValue)
    {
        targetWorldID = newValue;
    }

    public string GetTargetWorldID()
    {
        return targetWorldID;
    }

    public void SetTargetEntryPointID(string newValue)
    {
        targetEntryPointID = newValue;
    }

    public string GetTargetEntryPointID()
    {
        return targetEntryPointID;
    }

    public void SetName(string newValue)
    {
        name = newValue;
    }

    public string GetName()
    {
        return name;
    }

    public void SetEntryPointID(string newValue)
    {
        entryPointID = newValue;
    }

    public string GetEntryPointID()
    {
        return entryPointID;
    }

    public void SetIsLocked(bool newValue)
    {
        isLocked = newValue;
    }

    public bool GetIsLocked()
    {
        return isLocked;
    }
}
