using UnityEngine;

/// <summary>
/// Parameterless callback shape for an account popup event in the main menu.
/// </summary>
public delegate void MainMenuAccountPopupEvent();
