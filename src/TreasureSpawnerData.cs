/*
 * Stores a treasure spawner's candidate block types, a matching list of shuffle-bag values, and an
 * x/y offset. GetAsBSON writes the base data and these four fields, SetViaBSON restores whichever
 * keys are present, and DoesValidate requires all four keys. GetRandomBlockType pairs each
 * candidate with the value at the same index and draws one from a new ShuffleBagInt. The two lists
 * therefore act as parallel arrays that must be kept in step.
 */
using System.Collections.Generic;

public class TreasureSpawnerData : WorldItemBase, IBlockSpawner
{
    private static readonly string possibleBlockTypesKey = "possibleBlockTypes";

    private static readonly string blockTypesShuffleBagValueKey = "blockTypesShuffleBagValue";

    private static readonly string offsetXKey = "offsetX";

    private static readonly string offsetYKey = "offsetY";

    public int offsetX;

    public int offsetY;

    /// <summary>
    /// Parallel to blockTypesShuffleBagValue: index i of each list describes the same candidate
    /// block type.
    /// </summary>
    public List<int> possibleBlockTypes = new List<int>();

    public List<int> blockTypesShuffleBagValue = new List<int>();

    public TreasureSpawnerData() : base(0, World.BlockType.TreasureSpawner)
    {
    }

    public TreasureSpawnerData(int itemId) : base(itemId, World.BlockType.TreasureSpawner)
    {
    }

    public override Kernys.Bson.BSONObject GetAsBSON()
    {
        Kernys.Bson.BSONObject bson = new Kernys.Bson.BSONObject();
        base.WriteBaseDataToBSON(bson, base.GetType().Name);
        // The lists are written as-is, and the offsets follow as plain ints.
        bson[TreasureSpawnerData.possibleBlockTypesKey] = possibleBlockTypes;
        bson[TreasureSpawnerData.blockTypesShuffleBagValueKey] = blockTypesShuffleBagValue;
        bson[TreasureSpawnerData.offsetXKey] = offsetX;
        bson[TreasureSpawnerData.offsetYKey] = offsetY;
        return bson;
    }

    public override void SetViaBSON(Kernys.Bson.BSONObject bson)
    {
        base.ReadBaseDataFromBSON(bson);

        // Keys that are absent leave the field unchanged, so a new object keeps empty lists and
        // offsets of 0.
        if (bson.ContainsKey(TreasureSpawnerData.possibleBlockTypesKey))
            possibleBlockTypes = (List<int>)bson[TreasureSpawnerData.possibleBlockTypesKey];
        if (bson.ContainsKey(TreasureSpawnerData.blockTypesShuffleBagValueKey))
            blockTypesShuffleBagValue = (List<int>)bson[TreasureSpawnerData.blockTypesShuffleBagValueKey];
        if (bson.ContainsKey(TreasureSpawnerData.offsetXKey))
            offsetX = (int)bson[TreasureSpawnerData.offsetXKey];
        if (bson.ContainsKey(TreasureSpawnerData.offsetYKey))
            offsetY = (int)bson[TreasureSpawnerData.offsetYKey];
    }

    public override bool DoesValidate(Kernys.Bson.BSONObject bson)
    {
        if (!this.ValidateKeys(bson))
            return false;

        return true;
    }

    private bool ValidateKeys(Kernys.Bson.BSONObject bson)
    {
        // All four keys must exist, but the two lists are not checked for equal length.
        return bson.ContainsKey(TreasureSpawnerData.possibleBlockTypesKey) && bson.ContainsKey(TreasureSpawnerData.blockTypesShuffleBagValueKey) &&
                bson.ContainsKey(TreasureSpawnerData.offsetXKey) && bson.ContainsKey(TreasureSpawnerData.offsetYKey);
    }

    public void SetPossibleBlockTypes(List<int> newPossibleBlockTypes)
    {
        // Stores the caller's list reference, not a copy, so later changes the caller makes to
        // that list are seen here.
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
        int inventoryId = 0;
        // A new bag is built on every call, so no draw history carries over between calls.
        ShuffleBagInt shuffleBag = new ShuffleBagInt();

        // Returns 0 when the candidate list is null or empty. Otherwise blockTypesShuffleBagValue
        // must have at least as many entries as possibleBlockTypes, because it is indexed by the
        // same ix.
        if (possibleBlockTypes != null && possibleBlockTypes.Count > 0)
        {
            for (int ix = 0; ix < possibleBlockTypes.Count; ix++)
                shuffleBag.Add(possibleBlockTypes[ix], blockTypesShuffleBagValue[ix]);
            inventoryId = shuffleBag.Next();
        }

        return inventoryId;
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
