/*
 * A static access point to the scene's LoadingScreen: it finds the component on the object named
 * LoadingScreenCanvas on first use, caches it, and forwards text, show and hide calls. Each call
 * does nothing when no such object exists.
 */
using UnityEngine;

public static class LoadingScreenController
{
    //Variables
    private static LoadingScreen instance = null;

    public static LoadingScreen GetInstance()
    {
        // The lookup is retried on each call until it succeeds. A destroyed cached component
        // compares equal to null in Unity, so it is looked up again.
        if (instance == null)
        {
            GameObject go = GameObject.Find("LoadingScreenCanvas");
            if (go != null)
            {
                instance = go.GetComponent<LoadingScreen>();
            }
        }
        return instance;
    }

    public static void SetText(string text)
    {
        LoadingScreen loading = GetInstance();
        if (loading != null)
        {
            loading.SetText(text);
        }
    }

    public static void ShowLoading(string text = "Loading", bool fullScreen = false, string worldName = "", float offsetY = 0.0f, bool showBlackVeil = true)
    {
        LoadingScreen loading = GetInstance();
        if (loading != null)
        {
            loading.ShowLoading(text, fullScreen, worldName, offsetY, showBlackVeil);
        }
    }

    public static void HideLoading()
    {
        LoadingScreen loading = GetInstance();
        if (loading != null)
        {
            loading.HideLoading();
        }
    }
}
