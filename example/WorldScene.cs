// the world scene as its scene file holds it.
using UnityEngine;

public static class WorldScene
{
    public static void Build()
    {
    }
}
