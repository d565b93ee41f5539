using UnityEngine;
using BasicTypes;

/// <summary>
/// Callback shape asking for the block at a map point to shake for a given time.
/// </summary>
public delegate void BlockShaker(Vector2i mapPoint, float shakeTime);
