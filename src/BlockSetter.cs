using UnityEngine;
using BasicTypes;

/// <summary>
/// Callback shape for placing a block. The owner fields and the server validity check are optional,
/// so a caller may pass only type and point.
/// </summary>
public delegate bool BlockSetter(World.BlockType blockType, Vector2i mapPoint, string ownerId = "", string ownerName = "", bool checkValidityInServer = false);
