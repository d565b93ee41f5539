/*
 * Holds the chat lines of a scroll view in one TextMeshPro text under the scroll content, oldest
 * first. Each line is a ChatLine whose text is wrapped in a link with the line's index, which is
 * how a pointer position is mapped back to a line. The content is anchored at the bottom: a
 * local y of 0 shows the newest line, and a negative y means the player has scrolled up to older
 * lines. Lines that arrive while scrolled up are counted on the "new messages" label until the
 * player scrolls down to them.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChatView
{
    const int maxLines = 100;
    const int linkIndexCount = 1000; // the link ids are written with three digits

    private readonly ScrollRect scrollRect;
    private readonly Text newMessagesLabel;
    private readonly TextMeshProUGUI textComponent;
    private readonly List<ChatLine> lines = new List<ChatLine>();

    private int nextLineIndex = 0;
    private int unseenLines = 0;
    private int selectedLineIndex = -1;

    public ChatView(ScrollRect scrollRect, Text newMessagesLabel, float fontSize)
    {
        this.scrollRect = scrollRect;
        this.newMessagesLabel = newMessagesLabel;
        textComponent = scrollRect.content.GetComponentInChildren<TextMeshProUGUI>();
        textComponent.fontSize = fontSize;
        textComponent.text = string.Empty;
        UpdateNewMessagesLabel();
    }

    public TextMeshProUGUI GetTextComponent()
    {
        return textComponent;
    }

    /// <summary>
    /// Starts a new line at the end of the text. When the view already holds maxLines lines, the
    /// oldest one is taken out of the text first.
    /// </summary>
    public ChatLine NewMessage()
    {
        if (lines.Count >= maxLines)
        {
            string oldestText = lines[0].GetText();
            if (oldestText != null && textComponent.text.StartsWith(oldestText))
            {
                textComponent.text = textComponent.text.Substring(oldestText.Length);
            }
            lines.RemoveAt(0);
        }

        ChatLine line = new ChatLine(nextLineIndex);
        nextLineIndex = (nextLineIndex + 1) % linkIndexCount;
        lines.Add(line);
        return line;
    }

    public ChatLine GetLine(int lineIndex)
    {
        for (int i = 0; i < lines.Count; i++)
        {
            if (lines[i].GetIndex() == lineIndex)
            {
                return lines[i];
            }
        }
        return null;
    }

    public ChatLine GetTopLine()
    {
        return lines.Count > 0 ? lines[0] : null;
    }

    /// <summary>
    /// Grows the content to the new text. When the player reads older lines, or forceFixOffset is
    /// set (a line is highlighted), the content moves down by the new line's height so the lines in
    /// view stay where they are, and the new line counts as unseen.
    /// </summary>
    public void FixOffset(int lineIndex, bool forceFixOffset)
    {
        RectTransform content = scrollRect.content;
        content.sizeDelta = new Vector2(content.sizeDelta.x, textComponent.preferredHeight);

        ChatLine line = GetLine(lineIndex);
        if (line != null && (content.localPosition.y < 0 || forceFixOffset))
        {
            content.localPosition -= new Vector3(0, GetLineHeight(line), 0);
            unseenLines++;
        }
        CountHiddenLines();
    }

    /// <summary>
    /// Counts the newest lines that lie wholly below the view, and keeps the unseen count no higher
    /// than that, so scrolling down to a new line marks it seen.
    /// </summary>
    public void CountHiddenLines()
    {
        float hiddenHeight = -scrollRect.content.localPosition.y;
        int hiddenLines = 0;
        for (int i = lines.Count - 1; i >= 0; i--)
        {
            float height = GetLineHeight(lines[i]);
            if (height <= 0 || hiddenHeight < height)
            {
                break;
            }
            hiddenHeight -= height;
            hiddenLines++;
        }
        unseenLines = Mathf.Min(unseenLines, hiddenLines);
        UpdateNewMessagesLabel();
    }

    public Vector2 GetLatestVisibleLinePosition()
    {
        Vector3 textPosition = textComponent.transform.position;
        if (lines.Count == 0)
        {
            return textPosition;
        }
        return new Vector2(textPosition.x, lines[lines.Count - 1].GetLinkPositionAndSize(textComponent)[0]);
    }

    /// <summary>
    /// Returns the index of the line under the given world position and keeps it as the
    /// selection, or -1 when the position is outside the viewport or on no line.
    /// </summary>
    public int SelectRowAt(RectTransform viewport, Vector3 position)
    {
        Vector3[] corners = new Vector3[4];
        viewport.GetWorldCorners(corners);
        if (position.y < corners[0].y || position.y > corners[1].y)
        {
            return -1;
        }

        for (int i = 0; i < lines.Count; i++)
        {
            Vector2 centerAndHeight = lines[i].GetLinkPositionAndSize(textComponent);
            if (centerAndHeight[1] > 0 && Mathf.Abs(position.y - centerAndHeight[0]) <= centerAndHeight[1] / 2)
            {
                selectedLineIndex = lines[i].GetIndex();
                return selectedLineIndex;
            }
        }
        return -1;
    }

    public void ClearSelection()
    {
        selectedLineIndex = -1;
    }

    public void Clear()
    {
        lines.Clear();
        textComponent.text = string.Empty;
        unseenLines = 0;
        selectedLineIndex = -1;
        scrollRect.content.localPosition = new Vector3(scrollRect.content.localPosition.x, 0, scrollRect.content.localPosition.z);
        UpdateNewMessagesLabel();
    }

    // The line's height in the content's own units.
    private float GetLineHeight(ChatLine line)
    {
        return line.GetLinkPositionAndSize(textComponent)[1] / textComponent.transform.lossyScale.y;
    }

    private void UpdateNewMessagesLabel()
    {
        newMessagesLabel.transform.parent.gameObject.SetActive(unseenLines > 0);
        newMessagesLabel.text = unseenLines + " " + TextManager.GetText("new messages");
    }
}
