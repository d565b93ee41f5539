/*
 * Wraps native keyboard functions linked into the iOS player. They read and move the caret and
 * pass a character limit, optionally together with an atlas asset name.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class IOSKeyboard
{
    /// <summary>
    /// __Internal binds to symbols statically linked into the app, so these calls resolve only in
    /// an iOS build that includes the native functions.
    /// </summary>
    [DllImport("__Internal", EntryPoint = "IOSKeyboard_GetCaretPosition")]
    private static extern int IOSKeyboard_GetCaretPosition();

    [DllImport("__Internal", EntryPoint = "IOSKeyboard_SetCaretPosition")]
    private static extern void IOSKeyboard_SetCaretPosition(int newPos);

    [DllImport("__Internal", EntryPoint = "IOSKeyboard_SetCharLimit")]
    private static extern void IOSKeyboard_SetCharLimit(int characterLimit);

    [DllImport("__Internal", EntryPoint = "IOSKeyboard_SetAtlasAndCharLimit")]
    private static extern void IOSKeyboard_SetAtlasAndCharLimit(int characterLimit, string atlasAssetName);

    internal static int GetCaretPosition()
    {
        return IOSKeyboard_GetCaretPosition();
    }

    internal static void SetCaretPosition(int newPos)
    {
        IOSKeyboard_SetCaretPosition(newPos);
    }

    internal static void SendCharLimit(int characterLimit)
    {
        IOSKeyboard_SetCharLimit(characterLimit);
    }

    /// <summary>
    /// Logs the atlas name before forwarding the limit and the name in a single native call.
    /// </summary>
    internal static void SendAtlasAndCharLimit(int characterLimit, string atlasAssetName)
    {
        Debug.Log("Setting character atlas to " + atlasAssetName);
        IOSKeyboard_SetAtlasAndCharLimit(characterLimit, atlasAssetName);
    }
}
