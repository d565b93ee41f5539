using UnityEngine;

/// <summary>
/// Callback shape that sets a config value at an index.
/// </summary>
public delegate void SetConfigDataValue(string newValue, int index);

/// <summary>
/// Simpler callback shape that sets a config value with no index.
/// </summary>
public delegate void SetConfigDataValueBasic(string newValue);
