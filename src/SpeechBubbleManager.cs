/*
 * Hands out the bubbles that float over players: speech bubbles and trade request bubbles, both
 * made from the free space controller's speech bubble prefab and kept under one parent. The parent
 * is made on first use; a free bubble is handed out again before a new one is made. When the
 * parent is gone (the world scene was left), the pools start over.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SpeechBubbleManager
{
    static GameObject speechBubbleParent = null;
    static readonly List<SpeechBubble> speechBubbles = new List<SpeechBubble>();
    static readonly List<TradeBubble> tradeBubbles = new List<TradeBubble>();

    public static GameObject GetSpeechBubbleParent()
    {
        if (speechBubbleParent == null)
        {
            speechBubbles.Clear();
            tradeBubbles.Clear();
            speechBubbleParent = new GameObject("SpeechBubbleParent");
            speechBubbleParent.AddComponent<RectTransform>();
        }
        return speechBubbleParent;
    }

    public static SpeechBubble GetAvailableSpeechBubble()
    {
        GetSpeechBubbleParent();
        foreach (SpeechBubble speechBubble in speechBubbles)
        {
            if (speechBubble.IsFree())
            {
                return speechBubble;
            }
        }

        GameObject obj = GameObject.Instantiate(ControllerHelper.freeSpaceController.speechBubblePrefab);
        SpeechBubble newBubble = obj.AddComponent<SpeechBubble>();
        newBubble.Init(obj.GetComponent<RectTransform>());
        speechBubbles.Add(newBubble);
        return newBubble;
    }

    public static TradeBubble GetAvailableTradeBubble()
    {
        GetSpeechBubbleParent();
        foreach (TradeBubble tradeBubble in tradeBubbles)
        {
            if (tradeBubble.IsHidden())
            {
                return tradeBubble;
            }
        }

        GameObject obj = GameObject.Instantiate(ControllerHelper.freeSpaceController.speechBubblePrefab);
        TradeBubble newBubble = obj.AddComponent<TradeBubble>();
        newBubble.Init(obj.GetComponent<RectTransform>());
        tradeBubbles.Add(newBubble);
        return newBubble;
    }

    public static void CloseAllTradeBubbles()
    {
        foreach (TradeBubble tradeBubble in tradeBubbles)
        {
            if (!tradeBubble.IsHidden())
            {
                tradeBubble.Hide();
            }
        }
    }
}
