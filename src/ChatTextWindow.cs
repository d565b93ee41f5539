/*
 * Runs the scrolling chat text pane on top of a ChatView. New messages are formatted by their
 * channel straight into the shared text component, then the view's offset is corrected. The height
 * of the top line is kept in a static field that every instance shares, and the drawer's resize
 * callback runs after that height changes. UpdateHighlightLine maps the pointer's vertical
 * position to a chat line.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

using TMPro;
using UnityEngine.UI;

public class ChatTextWindow : ChatWindow
{

    /// <summary>
    /// The field is static, so the last instance that calls SetTopLineHeight sets the value that
    /// GetTopLineHeight returns for all of them.
    /// </summary>
    private static float topChatLineHeight = 0;

    public ChatView messageView;
    private ScrollRect scrollRect;
    private Action resizeChatWindow;
    
    public ChatTextWindow(TMP_FontAsset font, float fontSize, ScrollRect scrollRect) : base(font)
    {
        // Goes two parents up from the scroll view to find the drawer, then keeps a reference to
        // its resize method for SetTopLineHeight.
        ChatControl cc = BaseMenuUI.FindComponent<ChatControl>(scrollRect.transform.parent.parent, "ChatDrawer");
        resizeChatWindow = ((ChatDrawerMainElement)cc.GetDrawerParent()).ResizeTextContainerWindow;

        messageView = new ChatView(scrollRect, BaseMenuUI.FindComponent<Text>(scrollRect.transform, "ViewportX/NewMessages/NewMessagesLabel"), fontSize);
        window = scrollRect.GetComponent<RectTransform>();

        messageView.GetTextComponent().font = font;

        this.scrollRect = scrollRect;
    }

    public void Clear()
    {
        messageView.Clear();
    }

    public ScrollRect GetScrollRect()
    {
        return scrollRect;
    }

    public static float GetTopLineHeight()
    {
        return topChatLineHeight;
    }

    public bool HasText()
    {
        return messageView.GetTextComponent().textInfo != null;
    }

    public sealed override void HandleScroll()
    {
        messageView.CountHiddenLines();
    }

    public ChatLine UpdateHighlightLine()
    {
        // Pairs the x of the latest visible line with the pointer's y, so only the vertical
        // position picks the row. A result of -1 means no row was hit, and the method then returns
        // null.
        int lineIndex = messageView.SelectRowAt(scrollRect.GetComponent<RectTransform>(), (Vector3) new Vector2(messageView.GetLatestVisibleLinePosition().x, Input.mousePosition.y));
        if (lineIndex != -1)
        {
            return messageView.GetLine(lineIndex);
        }

        return null;

    }

    internal ChatLine HandleNewMessage(ChatMessage msg, Channel channel, bool forceFixOffset = false)
    {
        ChatLine newMessage = messageView.NewMessage();
        TextMeshProUGUI text = messageView.GetTextComponent();

        // The line count is read before the channel writes into the text component and compared
        // after, and that difference becomes the new line's count. If the component or its
        // textInfo is missing, the method returns null.
        if (text != null && text.textInfo != null)
        {
            int lineCount = text.textInfo.lineCount;
            channel.FormatText(ref msg, ref text, ref newMessage);
            newMessage.SetLineCount(text.textInfo.lineCount - lineCount);
            
            messageView.FixOffset(newMessage.GetIndex(), forceFixOffset);

            SetTopLineHeight(messageView.GetTopLine());
        }
        else
            return null;

        return newMessage;
    }

    internal void SetTopLineHeight(ChatLine line)
    {
        // Element 1 of the returned array is taken as the height. The drawer is resized only while
        // the text component is active.
        topChatLineHeight = line.GetLinkPositionAndSize(messageView.GetTextComponent())[1];
        if (messageView.GetTextComponent().IsActive())
            resizeChatWindow();
    }
}
