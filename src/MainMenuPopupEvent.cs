using UnityEngine;

/// <summary>
/// Parameterless callback shape for a main menu popup event.
/// </summary>
public delegate void MainMenuPopupEvent();
