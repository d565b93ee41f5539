using UnityEngine;

/// <summary>
/// Callback shape that returns the block type found at a given map point.
/// </summary>
public delegate World.BlockType BlockTypeGetter(BasicTypes.Vector2i mapPoint);
