/*
 * Base of the chat panes: keeps the font the pane's text uses and the RectTransform of the window
 * that a subclass sets. Subclasses say what a scroll of the pane does.
 */
using TMPro;
using UnityEngine;

public abstract class ChatWindow
{
    protected TMP_FontAsset font;
    protected RectTransform window;

    protected ChatWindow(TMP_FontAsset font)
    {
        this.font = font;
    }

    public RectTransform GetRect()
    {
        return window;
    }

    public abstract void HandleScroll();
}
