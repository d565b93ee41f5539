/*
 * Drives a floating trade-request bubble above a player. Init wraps the object in a SimpleBubble,
 * parents it under the speech bubble layer, wires its button and starts it hidden. Show binds the
 * owner and plays the tween, Update keeps it above that player while it is visible, and
 * WaitForBubbleTimer cancels the trade if it is still shown after the timeout.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles tween and activities of the trade request bubble UI element.
/// </summary>
public class TradeBubble : MonoBehaviour
{
    private Player player;
    private SimpleBubble bubble;

    /// <summary>
    /// Vertical offset added above the player's floating UI position.
    /// </summary>
    private static float defaultY = 90f;
    /// <summary>
    /// Seconds a shown bubble waits before the trade is cancelled.
    /// </summary>
    private static float tradeTimeoutTimer = 10f;

    public void Init(RectTransform baseObject)
    {
        // Starts unbound, so the forced Hide at the end of Init touches no player.
        player = null;
        baseObject.localScale = new Vector3(BaseMenuUI.globalScaleFactor, BaseMenuUI.globalScaleFactor, BaseMenuUI.globalScaleFactor);

        bubble = new SimpleBubble(baseObject, 0.25f);

        // due to UIElementManager put this under the GameObjectsParent
        baseObject.SetParent(SpeechBubbleManager.GetSpeechBubbleParent().transform);
        baseObject.localPosition = Vector3.zero;

        // message bg is not needed in trade bubbles, so disable it
        BaseMenuUI.FindGameObject(baseObject.transform, "MessageBG").SetActive(false);

        Image icon = BaseMenuUI.FindComponent<Image>(baseObject.transform, "Bubble/Icon");
        icon.sprite = ControllerHelper.rootUI.worldUIButtonsPrefab.GetComponent<WorldButtonsUI>().tradeImage;
        icon.SetNativeSize();

        Button button = BaseMenuUI.FindComponent<Button>(baseObject.transform, "Bubble/Button");
        button.onClick.AddListener(ButtonClicked);

        // A forced hide starts the bubble hidden and runs HideCompleted at once.
        Hide(true);
    }

    public bool IsHidden()
    {
        return bubble.tweenState == SimpleBubble.BubbleTweenState.Hidden;
    }

    /// <summary>
    /// Updates bubble location according to player walking motion.
    /// </summary>
    void Update()
    {
        // Tracks the player only while one is bound and the bubble is not fully hidden.
        if (player != null && bubble.tweenState != SimpleBubble.BubbleTweenState.Hidden)
        {
            bubble.SetLocalPos(FloatingUIElementUtility.GetFloatingUILocalPos(player.transform.localPosition)
                                + new Vector3(0, defaultY, 0));
        }
    }

    public void SetPlayer(Player player)
    {
        this.player = player;
    }

    internal void Show(Player owner, System.Action doAfterTween = null)
    {
        SetPlayer(owner);
        bubble.Show(doAfterTween);
    }

    internal void Hide(bool forced = false, System.Action doAfterTween = null)
    {
        bubble.Hide(forced, doAfterTween);

        // Only a forced hide unbinds the player here; a tweened hide leaves it bound.
        if (forced)
        {
            HideCompleted();
        }
    }

    /// <summary>
    /// Waits one frame, then the timeout. Only a fully shown bubble cancels the trade and tweens
    /// out; a hidden or mid-tween one is left alone.
    /// </summary>
    internal System.Collections.IEnumerator WaitForBubbleTimer()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(tradeTimeoutTimer);

        if (bubble.tweenState == SimpleBubble.BubbleTweenState.Shown)
        {
            TradeUIUtility.CancelTrade(false, false);
            Hide();
        }
    }

    /// <summary>
    /// Makes the player drop its bubble reference and unbinds it, so Update stops tracking.
    /// </summary>
    private void HideCompleted()
    {
        if (player != null)
        {
            player.ClearTradeBubble();
            player = null;
        }
    }

    private void ShowCompleted()
    {
    }

    private void ButtonClicked()
    {
        // Closes every trade bubble before accepting, not just this one.
        SpeechBubbleManager.CloseAllTradeBubbles();
        TradeUIUtility.AcceptTrade(false);
    }
}
