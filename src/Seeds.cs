/*
 * The crossbreeding table: which two seeds planted on the same spot give which seed. oCsvParser
 * fills it from the world blocks file, where the row of the resulting block names its two parents
 * (as block type numbers or names): first SetFirstCrossBreedingPart with the first parent, then
 * AddCrossBreeding with the second, both with the row's block type number as index.
 */
using System;
using System.Collections.Generic;

public static class Seeds
{
    private static Dictionary<World.BlockType, World.BlockType> firstParts = new Dictionary<World.BlockType, World.BlockType>();
    private static Dictionary<BlockTuple, World.BlockType> results = new Dictionary<BlockTuple, World.BlockType>();
    private static Dictionary<World.BlockType, BlockTuple> parents = new Dictionary<World.BlockType, BlockTuple>();

    public static void SetFirstCrossBreedingPart(string newValue, int index)
    {
        firstParts[(World.BlockType)index] = ParseBlockType(newValue);
    }

    public static void AddCrossBreeding(string newValue, int index)
    {
        World.BlockType result = (World.BlockType)index;
        World.BlockType first;
        if (!firstParts.TryGetValue(result, out first))
        {
            return;
        }

        BlockTuple tuple = new BlockTuple(first, ParseBlockType(newValue));
        results[tuple] = result;
        parents[result] = tuple;
    }

    /// <summary>
    /// The seed two seeds give together (in either order), or None.
    /// </summary>
    public static World.BlockType GetCrossBreedingResult(BlockTuple tuple)
    {
        World.BlockType result;
        return results.TryGetValue(tuple, out result) ? result : World.BlockType.None;
    }

    /// <summary>
    /// The two seeds that give this one, or null when it is not crossbred.
    /// </summary>
    public static BlockTuple GetBlockTuple(World.BlockType result)
    {
        BlockTuple tuple;
        return parents.TryGetValue(result, out tuple) ? tuple : null;
    }

    private static World.BlockType ParseBlockType(string value)
    {
        int number;
        if (int.TryParse(value, out number))
        {
            return (World.BlockType)number;
        }
        return (World.BlockType)Enum.Parse(typeof(World.BlockType), value, true);
    }
}
