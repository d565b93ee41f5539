using UnityEngine;

/// <summary>
/// Parameterless callback shape for a popup event.
/// </summary>
public delegate void PopupEvent();
