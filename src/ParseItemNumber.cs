using UnityEngine;

/// <summary>
/// Callback shape that turns split strings into an item number.
/// </summary>
public delegate int ParseItemNumber(string[] strings);
