// the login scene as its scene file holds it.
using UnityEngine;

public static class LoginScene
{
    public static void Build()
    {
    }
}
