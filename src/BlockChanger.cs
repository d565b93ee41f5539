using UnityEngine;
using BasicTypes;

/// <summary>
/// Callback shape for changing the block at a map point, with flags for normal change and local
/// player, plus a wait time.
/// </summary>
public delegate void BlockChanger(World.BlockType blockType, Vector2i mapPoint, bool useNormalChange, bool isLocalPlayer, float timeToWait);
