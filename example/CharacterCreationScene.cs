// the character creation scene as its scene file holds it.
using UnityEngine;

public static class CharacterCreationScene
{
    public static void Build()
    {
    }
}
