/*
 * Holds the persisted settings of a checkpoint spawner block: a pair of offsets and two parallel
 * integer lists, where each entry of the second list goes with the entry at the same index in the
 * first. GetAsBSON and SetViaBSON round-trip these four values under fixed keys, next to the data
 * written by WorldItemBase. GetRandomBlockType builds a ShuffleBagInt from the two lists and draws
 * one block type from it.
 */
using Kernys.Bson;
using System.Collections.Generic;

public class CheckPointSpawnerData : WorldItemBase, IBlockSpawner
{
    public int offsetX;
    public int offsetY;    
    /// <summary>
    /// Read in step with blockTypesShuffleBagValue by index, so entry i here pairs with entry i
    /// there.
    /// </summary>
    public List<int> possibleBlockTypes = new List<int>();
    public List<int> blockTypesShuffleBagValue = new List<int>();

    private static readonly string possibleBlockTypesKey = "possibleBlockTypes";
	private static readonly string blockTypesShuffleBagValueKey = "blockTypesShuffleBagValue";
    private static readonly string offsetXKey = "offsetX";
    private static readonly string offsetYKey = "offsetY";

    public CheckPointSpawnerData() : base(0, World.BlockType.CheckPointSpawner)
	{
	}

	public CheckPointSpawnerData(int itemId) : base(itemId, World.BlockType.CheckPointSpawner)
	{
	}

	public override BSONObject GetAsBSON()
	{
		BSONObject bson = new BSONObject();
		WriteBaseDataToBSON(bson, GetType().Name);
		bson[possibleBlockTypesKey] = possibleBlockTypes;
		bson[blockTypesShuffleBagValueKey] = blockTypesShuffleBagValue;
        bson[offsetXKey] = offsetX;
        bson[offsetYKey] = offsetY;
        return bson;
	}

	public override void SetViaBSON(BSONObject bson)
	{
		ReadBaseDataFromBSON(bson);
        if (bson.ContainsKey(possibleBlockTypesKey))
		{
			// Each key is optional when reading, and a missing key keeps the value already in the
			// field.
			possibleBlockTypes = (List<int>)bson[possibleBlockTypesKey];
		}
        if (bson.ContainsKey(blockTypesShuffleBagValueKey))
        {
            blockTypesShuffleBagValue = (List<int>)bson[blockTypesShuffleBagValueKey];
        }
        if (bson.ContainsKey(offsetXKey))
        {
            offsetX = (int)bson[offsetXKey];
        }
        if (bson.ContainsKey(offsetYKey))
        {
            offsetY = (int)bson[offsetYKey];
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
		// All four keys must be present, even though SetViaBSON would accept any subset of them.
		return bson.ContainsKey(possibleBlockTypesKey) && bson.ContainsKey(blockTypesShuffleBagValueKey) && bson.ContainsKey(offsetXKey) && bson.ContainsKey(offsetYKey);
	}

	/// <summary>
	/// Keeps the caller's list reference rather than a copy, so later changes the caller makes to
	/// that list show up here.
	/// </summary>
	public void SetPossibleBlockTypes(List<int> newPossibleBlockTypes)
	{
		possibleBlockTypes = newPossibleBlockTypes;
	}
	public List<int> GetPossibleBlockTypes()
	{
		return possibleBlockTypes;
	}

	public void SetBlockTypesShuffleBagValues(List<int> newBlockTypesShuffleBagValue)
	{
		blockTypesShuffleBagValue = newBlockTypesShuffleBagValue;
	}
	public List<int> GetBlockTypesShuffleBagValues()
	{
		return blockTypesShuffleBagValue;
	}

    public int GetRandomBlockType()
    {
        // Stays 0 when either list is empty, so 0 is what callers get when nothing is configured.
        int result = 0;
        // A new bag is built on every call, so no draw state carries over from one call to the
        // next.
        ShuffleBagInt random = new ShuffleBagInt();
        if (possibleBlockTypes != null && possibleBlockTypes.Count > 0 && blockTypesShuffleBagValue.Count > 0)
        {

            // Stops at the shorter list. For example, three block types and two bag values add
            // only the first two pairs.
            for (int i = 0; i < possibleBlockTypes.Count && i < blockTypesShuffleBagValue.Count; i++)
            {
                random.Add(possibleBlockTypes[i], blockTypesShuffleBagValue[i]);
            }
            result = random.Next();
        }
        return result;
    }

    public void SetOffsetX(int x)
    {
        offsetX = x;
    }
    public int GetOffsetX()
    {
        return offsetX;
    }
    public void SetOffsetY(int y)
    {
        offsetY = y;
    }
    public int GetOffsetY()
    {
        return offsetY;
    }
}
