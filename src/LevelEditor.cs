/*
 * Holds static editor settings: two flags that start false, and ten block-type fields, each set to
 * the World.BlockType member of the same name.
 */
using UnityEngine;

public static class LevelEditor
{
    public static bool useLevelEditor = false;
    public static bool playerIsSelectedWhenUsingLevelEditor = false;
    public static World.BlockType soilBlockType = World.BlockType.SoilBlock;
    public static World.BlockType lavaType = World.BlockType.Lava;
    public static World.BlockType graniteType = World.BlockType.Granite;
    public static World.BlockType obsidianType = World.BlockType.Obsidian;
    public static World.BlockType marbleType = World.BlockType.Marble;
    public static World.BlockType caveWallType = World.BlockType.CaveWall;
    public static World.BlockType endLavaType = World.BlockType.EndLava;
    public static World.BlockType endLavaRockType = World.BlockType.EndLavaRock;
    public static World.BlockType bedrockType = World.BlockType.Bedrock;
    public static World.BlockType entrancePortalType = World.BlockType.EntrancePortal;

    /// <summary>
    /// An integer range setting, initially 1.
    /// </summary>
    public static int levelEditorFreeSpaceRange = 1;
}
