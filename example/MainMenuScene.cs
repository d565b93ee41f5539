// the main menu scene as its scene file holds it.
using UnityEngine;

public static class MainMenuScene
{
    public static void Build()
    {
    }
}
