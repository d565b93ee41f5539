/*
 * Menu that lists expressions to pick for one belt slot and scales itself in and out with ZestKit
 * tweens. The static fields expressionListMode, currentAnimation and slotIndex choose whether face
 * or body expressions are listed, which one is highlighted and which slot a pick replaces, so they
 * are read at refresh and pick time. DoVisualRefresh rebuilds the buttons and wires each one to
 * HandleFaceSelection. HandleFaceSelection either stores an unlocked pick and returns to
 * ExpressionSettingsUI, or opens ExpressionBuyUI for a locked one. Leaving through an unlocked
 * pick or the back button first records every listed expression in the player's notify list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;

public class SelectExpressionUI : BaseMenuUI
{
    /// <summary>
    /// Raised after the pick is stored in PlayerData, and before the notify list is saved and the
    /// menu swaps back.
    /// </summary>
    public static Action<SelectExpressionUI, ExpressionSettingsSelectButton> OnFaceSelected;

    public enum Mode
    {
        FACE,
        BODY
    }

    /// <summary>
    /// FACE lists expressions whose name starts with "Face"; BODY lists all the others.
    /// </summary>
    public static Mode expressionListMode = Mode.FACE;
    public static AnimationNames currentAnimation = AnimationNames.FaceContent;
    public static int slotIndex = 0;
    public ScrollRect scrollRect;
    ITween<Vector3> tween;
    public GameObject content;
    public ExpressionSettingsSelectButton buttonPrefab;
    Vector3 visibleScale = Vector3.one;
    Vector3 hiddenScale = Vector3.zero;
    Vector3 spriteScale;

    public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}


    public override void DoVisualRefresh()
    {
        gameObject.SetActive(true);

        // The scroll position and content are reset so a reopened list starts at its origin rather
        // than where it was left.
        scrollRect.normalizedPosition = Vector2.zero;
        content.GetComponent<RectTransform>().localPosition = Vector3.zero;


        Dictionary<AnimationNames, ConfigData.ExpressionConfig> dictFacialExpressions = ConfigData.GetFacialExpressionList();
        List<int> bodyExpressionList = StaticPlayer.playerData.GetBodyExpressionList();
        List<int> facialExpressionList = StaticPlayer.playerData.GetFacialExpressionList();
        List<int> notifyList = StaticPlayer.playerData.GetExpressionNotifyList();


        // Get rid of all the previous buttons
        int a = content.transform.childCount;
        // Unity's Destroy takes effect at the end of the frame, so childCount and GetChild(i) stay
        // valid while the loop runs; the old buttons sit beside the new ones until then.
        for (int i = 0; i < a; i++)
        {
            Destroy(content.transform.GetChild(i).gameObject);
        }

        //Instantiate a button for all facial expressions we can possibly have
        foreach (KeyValuePair<AnimationNames, ConfigData.ExpressionConfig> item in dictFacialExpressions)
        {
            // A button is made for an expression missing from the player's list, shown as
            // NOT_In_Belt, or for the expression equal to currentAnimation, shown highlighted. Any
            // other expression already in the list is skipped by the continue below.
            if (expressionListMode == Mode.FACE)
            {
                // Only show faces
                string name = item.Key.ToString();
                if (name.StartsWith("Face"))
                {
                    ExpressionSettingsSelectButton clone = null;
                    if (!facialExpressionList.Contains((int)item.Key))
                    {
                        clone = Instantiate(buttonPrefab, content.transform) as ExpressionSettingsSelectButton;
                        clone.OnFaceSelected = HandleFaceSelection;
                        clone.Setup((int)item.Key, ExpressionSettingsSelectButton.BackgroundState.NOT_In_Belt);
                    }
                    else if (currentAnimation == item.Key)
                    {
                        clone = Instantiate(buttonPrefab, content.transform) as ExpressionSettingsSelectButton;
                        clone.OnFaceSelected = HandleFaceSelection;
                        // we use button state as check for the visuals =P
                        clone.Setup((int)item.Key, ExpressionSettingsSelectButton.BackgroundState.Highlight);
                    }

                    if (clone == null)
                    {
                        continue;
                    }

                    // Only expressions not yet in the notify list get the notify mark; those
                    // already listed are shown without it.
                    clone.HideNotify();
                    if (!notifyList.Contains((int)item.Key))
                    {
                        clone.Notify();
                    }
                }
            }
            else
            {
                // Only show bodyexpressions
                string name = item.Key.ToString();
                // Body mode mirrors face mode but checks the body expression list instead.
                if (!name.StartsWith("Face"))
                {
                    ExpressionSettingsSelectButton clone = null;
                    if (!bodyExpressionList.Contains((int)item.Key))
                    {
                        clone = Instantiate(buttonPrefab, content.transform) as ExpressionSettingsSelectButton;
                        clone.OnFaceSelected = HandleFaceSelection;
                        clone.Setup((int)item.Key, ExpressionSettingsSelectButton.BackgroundState.NOT_In_Belt);
                    }
                    else if (currentAnimation == item.Key)
                    {
                        clone = Instantiate(buttonPrefab, content.transform) as ExpressionSettingsSelectButton;
                        clone.OnFaceSelected = HandleFaceSelection;
                        // we use button state as check for the visuals =P
                        clone.Setup((int)item.Key, ExpressionSettingsSelectButton.BackgroundState.Highlight);
                    }


                    if (clone == null)
                    {
                        continue;
                    }


                    clone.HideNotify();
                    if (!notifyList.Contains((int)item.Key))
                    {
                        clone.Notify();
                    }
                }
            }
        }
    }

    public override void HardwareBackButtonPressed()
    {
        ControllerHelper.audioManager.PlayButtonClick();
        // Saved before swapping, so the buttons still in content are the ones recorded.
        TryToSaveNotifiedFaces();
        ControllerHelper.rootUI.SwapToMenu(typeof(SelectExpressionUI), typeof(ExpressionSettingsUI));
    }

    void TryToSaveNotifiedFaces()
    {
        // Check if we have additions to save
        List<int> notifyList = StaticPlayer.playerData.GetExpressionNotifyList();

        // Every listed button's expression joins the notify list. The save message goes out only
        // if at least one id was new, so reopening with no new entries sends nothing.
        int count = content.transform.childCount;
        bool didChange = false;
        for (int i = 0; i < count; i++)
        {
            GameObject child = content.transform.GetChild(i).gameObject;
            if (child != null)
            {
                ExpressionSettingsSelectButton btn = child.GetComponent<ExpressionSettingsSelectButton>();
                if (btn != null)
                {
                    if (!notifyList.Contains((int)btn.GetSelectedAnimation()))
                    {
                        didChange = true;
                        notifyList.Add((int)btn.GetSelectedAnimation());
                    }
                }
            }
        }
        

        if (didChange)
        {
            // save it 
            OutgoingMessages.SaveNotifyList(notifyList);
        }

    }

    void HandleFaceSelection(ExpressionSettingsSelectButton btn)
    {
        // An unlocked expression replaces the one at slotIndex, listeners then hear
        // OnFaceSelected, and the notify list is saved before returning to the settings menu.
        if (!btn.IsLocked())
        {
            // save it 
            StaticPlayer.playerData.ReplaceExpression(slotIndex, (int)btn.GetSelectedAnimation());
            // Fire event FIRST=D
            if (OnFaceSelected != null)
                OnFaceSelected(this, btn);

            // We want to save the notification settings at this point:
            TryToSaveNotifiedFaces();

            ControllerHelper.rootUI.SwapToMenu(typeof(SelectExpressionUI), typeof(ExpressionSettingsUI));
        }
        else
        {
            Dictionary<AnimationNames, ConfigData.ExpressionConfig> dict = ConfigData.GetFacialExpressionList();
            // Locked expressions open the buy menu only if they are present in the config
            // dictionary. The id is added to the notify list here without sending a save message.
            if (dict.ContainsKey(btn.GetSelectedAnimation()))
            {
                ExpressionBuyUI.wantedExpression = btn.GetSelectedAnimation();
                ControllerHelper.rootUI.SwapToMenu(typeof(SelectExpressionUI), typeof(ExpressionBuyUI));

                // Remove from notification list
                List<int> notifyList = StaticPlayer.playerData.GetExpressionNotifyList();
                notifyList.Add((int)btn.GetSelectedAnimation());
            }
        }
    }

    protected override void SetupMenu(int width, int height)
    {
        // Visible scale follows the global factor, so a factor of 1.5 gives (1.5, 1.5, 1.5).
        // Starting at zero scale keeps the menu invisible until the show animation runs.
        this.visibleScale = Vector3.one * BaseMenuUI.globalScaleFactor;
        float scale = BaseMenuUI.globalScaleFactor;
        spriteScale *= (1f / scale);

        // hide at start
        transform.localScale = Vector3.zero;
    }

    // Animate buttons etc
    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        // Waits one frame before changing scale.
        yield return null;

        if (doInstant)
        {
            this.transform.localScale = hiddenScale;
            HideCompleted();
        }
        else
        {
            // The handler finds the menu through the tween's context, set by setContext in
            // DoAnimation, and deactivates it once the shrink ends.
            Action<ITween<Vector3>> tweenComepleted = delegate (ITween<Vector3> tween)
            {
                SelectExpressionUI menu = (SelectExpressionUI)tween.context;
                menu.HideCompleted();
            };
            DoAnimation(hiddenScale, MenuTweenState.Visible, false, tweenComepleted);
        }
    }

    // Animate buttons etc
    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;

        if (doInstant)
        {
            this.transform.localScale = visibleScale;
        }
        else
        {
            // The do-after-tween action:				
            Action<ITween<Vector3>> tweenCompleted = delegate (ITween<Vector3> tween)
            {
                SelectExpressionUI menu = (SelectExpressionUI)tween.context;
                menu.ShowCompleted();
            };
            DoAnimation(visibleScale, MenuTweenState.Visible, false, tweenCompleted);
        }
    }

    /// <summary>
    /// A forced call stops any running tween and snaps to the scale with the given state. Otherwise
    /// tweenState stays Tweening until doAfterTween runs at the end of a tween lasting
    /// tweenTimeForElements. Both animations here pass forced as false.
    /// </summary>
    void DoAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
    {
        if (forced)
        {
            tweenState = newState;
            if (tween != null)
            {
                tween.stop();
            }
            this.transform.localScale = newLocalScale;
        }
        else
        {
            tweenState = MenuTweenState.Tweening;

            tween = this.transform
            .ZKlocalScaleTo(newLocalScale, tweenTimeForElements)
            .setContext(this)
            .setCompletionHandler(doAfterTween);

            tween.start();
        }
    }

    void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    void HideCompleted()
    {
        // DoVisualRefresh reactivates the object on the next show.
        gameObject.SetActive(false);
        tweenState = MenuTweenState.Hidden;
    }
}
