using UnityEngine;
using BasicTypes;

/// <summary>
/// Callback shape for a player hitting the block at a map point; the bool result reports the
/// outcome to the caller.
/// </summary>
public delegate bool BlockHitter(Vector2i mapPoint, World.BlockType topArmBlockType, string playerId, bool isTouchingBlock, PlayerData playerData);
