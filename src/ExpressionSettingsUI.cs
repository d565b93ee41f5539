/*
 * Shows the player's current expression slots as buttons split between a face grid and a body
 * grid, with "New" badges counting config entries missing from the notify list. DoVisualRefresh
 * creates buttons when the list size differs from the face plus body maximum, and otherwise
 * rebinds the existing ones. Tapping a button stores its slot index and mode in SelectExpressionUI
 * statics and swaps to that menu; its callback re-runs the refresh and marks the tapped button to
 * flash after the show tween. Show and hide scale the transform over 0.25 seconds, and a
 * completion handler sets tweenState.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Prime31.ZestKit;

public class ExpressionSettingsUI : BaseMenuUI
{
    public ExpressionSettingsSelectButton buttonPrefab;

    private ExpressionSettingsSelectButton lastSelectedButton;
    /// <summary>
    /// Set when a selection returns, then read and cleared in ShowCompleted so the flash plays
    /// once.
    /// </summary>
    private ExpressionSettingsSelectButton flashThisButton;

    private Vector3 showScale = Vector3.one;
    private Vector3 hiddenScale = Vector3.zero;

    public GameObject lockedNotification;

    private List<ExpressionSettingsSelectButton> buttonList = new List<ExpressionSettingsSelectButton>();

    Vector3 spriteScale = Vector3.one;

    private ITween<Vector3> tween;

    public GridLayoutGroup faceExpressionGroup;
    public GridLayoutGroup bodyExpressionGroup;

	public static Action<ExpressionSettingsUI> OnDoneClicked = null;

    public GameObject faceExpressionNotfyGroup;
    public GameObject bodyExpressionNotifyGroup;

    public TextMeshProUGUI faceCountText;
    public TextMeshProUGUI bodyCountText;

    override protected void SetupMenu(int width, int height)
    {
        showScale = Vector3.one * BaseMenuUI.globalScaleFactor;

        // Setup default values
        float widthScaling = BaseMenuUI.globalScaleFactor;
        // With a scale factor of 2, spriteScale becomes one over two, so 0.5 on each axis.
        spriteScale *= 1.0f / widthScaling;

        // Starts at zero scale so the show tween grows the menu from nothing.
        transform.localScale = Vector2.zero;
    }

    public override void DoVisualRefresh()
    {
        base.gameObject.SetActive(true);

        List<int> curList = StaticPlayer.playerData.GetExpressionList();
        Dictionary<AnimationNames,ConfigData.ExpressionConfig> faceList = ConfigData.GetFacialExpressionList();
        List<int> notifyList = StaticPlayer.playerData.GetExpressionNotifyList();

        int faceNotifyCount = 0;
        int bodyNotifyCount = 0;

        // Both badges are hidden first, so a count of zero leaves them hidden.
        bodyExpressionNotifyGroup.gameObject.SetActive( false );
        faceExpressionNotfyGroup.gameObject.SetActive( false );

        // Entries whose enum name starts with "Face" count toward the face badge when absent from
        // the notify list; any other missing name counts toward body. Three missing Face entries
        // and one other give "3 New" and "1 New".
        foreach ( var item in faceList )
        {
            bool isFaceExpression = item.Key.ToString().StartsWith( "Face" );

            if ( isFaceExpression && !notifyList.Contains( (int)item.Key ) )
            {
                faceNotifyCount++;
            }
            else if ( !notifyList.Contains( (int)item.Key ) )
            {
                bodyNotifyCount++;
            }
        }

        if ( faceNotifyCount > 0 )
        {
            faceExpressionNotfyGroup.gameObject.SetActive( true );
            faceCountText.text = faceNotifyCount.ToString() + " New";
        }

        if ( bodyNotifyCount > 0 )
        {
            bodyExpressionNotifyGroup.gameObject.SetActive( true );
            bodyCountText.text = bodyNotifyCount.ToString() + " New";
        }

        // Reuse only when the list already holds the full face plus body count; curList must then
        // have at least that many entries for the index lookup.
        if ( buttonList.Count == ( ConfigData.maxFaceExpressionCount + ConfigData.maxBodyExpressionCount ) )
        {
            for ( int i = 0; i < buttonList.Count; i++ )
            {
                buttonList[ i ].Setup( curList[ i ], ExpressionSettingsSelectButton.BackgroundState.INBELT);
            }
        }
        else
        {
            for (int i = 0; i < curList.Count; i++)
            {
                ExpressionSettingsSelectButton clon = Instantiate(buttonPrefab) as ExpressionSettingsSelectButton;

                // Clear the notify
                clon.HideNotify();

                // With a face maximum of 4, indices 0 to 3 go to the face grid and index 4 onward
                // to the body grid.
                if ( i < ConfigData.maxFaceExpressionCount )
                {
                    clon.transform.SetParent( faceExpressionGroup.transform ); 
                }
                else
                {
                    clon.transform.SetParent( bodyExpressionGroup.transform ); 
                }

                // Each new button reports taps back to HandleSelectedSlot.
                clon.OnFaceSelected = HandleSelectedSlot;

                clon.Setup( curList[ i ], ExpressionSettingsSelectButton.BackgroundState.INBELT );

                buttonList.Add( clon );
            }
        }
    }

    public override void HardwareBackButtonPressed ()
    {
        DoneButtonClicked ();
    }

    void HandleSelectedSlot(ExpressionSettingsSelectButton btn)
    {
        // Find the slot that was selected
        int index = StaticPlayer.playerData.GetExpressionListIndex(btn.GetSelectedAnimation());

		// A negative index means the animation is not in the player's list, so the tap is ignored.
		if (index >= 0)
		{
            string name = btn.GetSelectedAnimation().ToString();

            SelectExpressionUI.currentAnimation = btn.GetSelectedAnimation();

            // Mode uses the same "Face" name prefix rule as the badge counts.
            if ( name.StartsWith( "Face" ) )
            {
                SelectExpressionUI.expressionListMode = SelectExpressionUI.Mode.FACE;
            }
            else
            {
                SelectExpressionUI.expressionListMode = SelectExpressionUI.Mode.BODY;
            }

            // Save off the row that was selected
            lastSelectedButton = btn;
			SelectExpressionUI.slotIndex = index;
			// The selection menu calls this back, which refreshes this menu and queues the flash.
			SelectExpressionUI.OnFaceSelected = HandleUpdateSelection;
			ControllerHelper.rootUI.SwapToMenu(typeof(ExpressionSettingsUI), typeof(SelectExpressionUI), false);
		}
	}

    void HandleUpdateSelection(SelectExpressionUI ui, ExpressionSettingsSelectButton btn)
    {
        // Both parameters are ignored; the button saved in HandleSelectedSlot is the one that
        // flashes.
        flashThisButton = lastSelectedButton;
        DoVisualRefresh();
    }

    private void HandleNotificationShow(ExpressionSettingsSelectButton button )
    {
        ControllerHelper.rootUI.SwapToMenu( typeof( ExpressionSettingsUI ), typeof( SelectExpressionUI ), false );
    }

    private void HandleNotificationComplete(ITween<float> tween)
    {
        lockedNotification.SetActive( false );
    }

    protected override IEnumerator DoHideAnimation(bool doInstant=false)
    {
        // Waits one frame before changing scale or starting a tween.
        yield return null;
        if  (doInstant)
        {
            transform.localScale = hiddenScale;
            HideCompleted();
        }
        else
        {
            Action<ITween<Vector3>> onCompleteFunction =  delegate(ITween<Vector3> tween)
            {
                // The context is the menu passed by setContext(this) in DoAnimation.
                ExpressionSettingsUI ctx = (ExpressionSettingsUI)tween.context;
                ctx.HideCompleted();
            };

            // Being unforced, this sets tweenState to Tweening; HideCompleted sets Hidden when the
            // tween ends.
            DoAnimation(hiddenScale, MenuTweenState.Visible, false, onCompleteFunction );
        }
    }

    void HideCompleted()
    {
        this.gameObject.SetActive(false);
        tweenState = MenuTweenState.Hidden;
    }

    protected override IEnumerator DoShowAnimation(bool doInstant=false)
    {
        yield return null;
        if  (doInstant)
        {
            transform.localScale = showScale;
        }
        else
        {
            Action<ITween<Vector3>> onCompleteFunction =  delegate(ITween<Vector3> tween)
            {
                ExpressionSettingsUI ctx = (ExpressionSettingsUI)tween.context;
                ctx.ShowCompleted();
            };

            DoAnimation(showScale, MenuTweenState.Visible, false, onCompleteFunction);
        }
    }

    /// <summary>
    /// Forced calls snap the scale and state at once; others start a tween and leave the final
    /// state to doAfterTween.
    /// </summary>
    void DoAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween )
    {
        if ( forced )
        {
            tweenState = newState;
            if ( tween != null )
            {
                // Stops any running tween so it cannot overwrite the snapped scale.
                tween.stop( true, false );
            }

            transform.localScale = newLocalScale;
        }
        else
        {
            tweenState = MenuTweenState.Tweening;
            // The context lets the completion handler reach this menu without capturing it.
            tween = gameObject.transform.ZKlocalScaleTo( newLocalScale, 0.25f ).setContext( this ).setCompletionHandler( doAfterTween );  
            tween.start();
        }
    }

    void ShowCompleted ()
    {
        // Clearing both references keeps a later show from flashing the same button again.
        if (flashThisButton != null)
        {
            flashThisButton.ShowSelectionAnimation();
            flashThisButton = null;
            lastSelectedButton = null;
        }

        tweenState = MenuTweenState.Visible;
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    public void DoneButtonClicked()
    {
        // Presses are dropped when ShouldWeHandleButtonPress returns false, so none of the steps
        // below run.
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();
        ControllerHelper.rootUI.OnOrOffMenu(typeof(ExpressionSettingsUI));

		// Any listener is told only after the menu call above.
		if (OnDoneClicked != null)
		{
			OnDoneClicked(this);
		}

        GameplayUI gameplayUI = ControllerHelper.rootUI.GetUIElementOfType<GameplayUI>();
        // The gameplay UI may not be loaded, so the notify check is skipped when it is null.
        if ( gameplayUI != null )
        {
            gameplayUI.CheckExpressionNotify();
        }

        // The expression list is sent on every handled Done press, whether or not anything
        // changed.
        OutgoingMessages.SendExpressionList();
    }
}
