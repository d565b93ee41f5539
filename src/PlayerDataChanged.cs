using UnityEngine;

/// <summary>
/// Parameterless callback shape raised when player data changes.
/// </summary>
public delegate void PlayerDataChanged();
