/*
 * Shows a popup that tracks a running food-machine craft or familiar evolution.
 * SetProductionRunningValues stores the texts, the item and the button callbacks in static fields
 * before the menu opens. DoVisualRefresh copies those values into labels that FindOwnComponents
 * looked up. Update then recomputes the time left, progress and speed-up price every frame, and
 * switches the popup to a completed state when the time reaches zero. Showing and hiding animate
 * the scale with a ZestKit tween whose completion handlers set the final state, and each button
 * either runs its stored callback or closes the popup, which clears the static state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using Prime31.ZestKit;


public class ProductionRunningUI : BaseMenuUI
{
	//Position and Tweens
	private static string headerText = "You idiot!";
	private static string bodyText1 = "You had one job.";
	private static string bodyText2 = "You had one job.";

	
	static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
	/// <summary>
	/// SetupMenu replaces this with the global scale factor on x and y while keeping z at 1. The
	/// show animation tweens to this value.
	/// </summary>
	static Vector3 visibleScale = Vector3.one;
	static int blackVeilLayer = 0;
    /// <summary>
    /// When a callback is null, its button closes the popup. Update clears positiveButtonPressed
    /// once production finishes, so the positive button, now labelled Close, falls through to
    /// ClosePopup.
    /// </summary>
    static Action positiveButtonPressed = null;
    static Action negativeButtonPressed = null;

    /// <summary>
    /// Update and DoVisualRefresh act only when this item is a food machine or an evolverator. Any
    /// other type leaves the labels as they are.
    /// </summary>
    static WorldItemBase productionInfo = null;

	private TextMeshProUGUI headerLabel;
    private TextMeshProUGUI bodyLabel1;
    private TextMeshProUGUI bodyLabel2;
    private TextMeshProUGUI craftableTitleLabel;
    private Progressbar progressBar;

    private TextMeshProUGUI positiveButtonLabel;
    private Image positiveButtonGemIcon;
    private Image progressBarAnimation;

    private TextMeshProUGUI timeLeftLabel;

    /// <summary>
    /// The tween is kept in this field so that a forced animation can stop a running tween before
    /// snapping the scale.
    /// </summary>
    private ITween<Vector3> scaleUITween;

    /// <summary>
    /// Finds the components and saves them for later use.
    /// </summary>
    protected override void FindOwnComponents()
    {
        headerLabel = FindComponent<TextMeshProUGUI>(transform, "HeaderText");
        bodyLabel1 = FindComponent<TextMeshProUGUI>(transform, "BodyBG/BodyTextTop");
        bodyLabel2 = FindComponent<TextMeshProUGUI>(transform, "BodyBG/BodyTextBottom");
        craftableTitleLabel = FindComponent<TextMeshProUGUI>(transform, "BodyBG/CraftableTitleLabel");
        timeLeftLabel = FindComponent<TextMeshProUGUI>(transform, "BodyBG/TimeLeftLabel");
        positiveButtonGemIcon = FindComponent<Image>(transform, "PositiveButton/GemIcon");

        positiveButtonLabel = FindComponent<TextMeshProUGUI>(transform, "PositiveButton/PositiveButtonLabel");

        progressBar = FindComponent<Progressbar>(transform, "BodyBG/Progress");

        progressBarAnimation = FindComponent<Image>(transform, "BodyBG/Progress/ProgressBar/ProgressBarAnimation");
    }

    protected override void SetupMenu(int width, int height)
    {
        float globalScale = globalScaleFactor;
        visibleScale = new Vector3(globalScale, globalScale, 1.0f);
    }

    private void Update()
    {
        if (productionInfo != null)
        {
            if (productionInfo is IFAMFoodMachine)
            {
                IFAMFoodMachine foodMachine = (productionInfo as IFAMFoodMachine);
                
                if (foodMachine != null)
                {
                    World.BlockType itemType = foodMachine.GetBlockTypeOfItemBeingCrafted();
                    // An Empty block type means nothing is being crafted, so the labels keep
                    // whatever they last showed.
                    if (itemType != World.BlockType.Empty)
                    {
                        Int64 timeLeftInTicks = foodMachine.GetTimeLeftInTicks();
                        if (timeLeftInTicks > 0)
                        {
                            TimeSpan timeLeft = new TimeSpan(timeLeftInTicks);
                            timeLeftLabel.text = TextManager.ParseTimespan(timeLeft, 2, true, true, true, true);

                            // The total craft time comes from whole hours, built as
                            // TimeSpan(hours, 0, 0) and then converted to ticks.
                            double totalTimeForProductionInTicks = new TimeSpan(FamiliarFoodDatas.GetFamiliarFoodData(itemType).GetTotalTimeRequiredToCraftInHours(), 0, 0).Ticks;

                            float currentProgress = 1;
                            if (totalTimeForProductionInTicks != 0)
                            {
                                // The division runs in double because the divisor is a double. For
                                // example, a 2-hour total is 72,000,000,000 ticks; with 30 minutes
                                // left (18,000,000,000 ticks) the ratio is 0.25, so progress is
                                // 0.75. A zero total skips the division and leaves progress at 1.
                                currentProgress = 1 - (float)(timeLeftInTicks / totalTimeForProductionInTicks);
                            }
                            progressBar.SetProgress(currentProgress);
                            // The price is recomputed from the ticks left on every frame, so it
                            // drops as production nears its end.
                            positiveButtonLabel.text = TextManager.SeparateThousandsWithSpaces(FamiliarFoodDatas.GetPriceForTimeReduction(timeLeftInTicks));
                        }
                        else
                        {
                            // This is the completed state. Clearing the callback makes
                            // PositiveButtonPressed close the popup. The gem icon and the bar
                            // animation are hidden until DoVisualRefresh turns them back on.
                            positiveButtonLabel.text = TextManager.GetText("Close");
                            positiveButtonPressed = null;
                            timeLeftLabel.text = TextManager.GetText("Production Completed!");
                            progressBarAnimation.gameObject.SetActive(false);
                            progressBar.SetProgress(1);
                            positiveButtonGemIcon.gameObject.SetActive(false);
                        }
                    }
                }   
            }
            else if(productionInfo is IFAMEvolverator)
            {
                IFAMEvolverator evolverator = (productionInfo as IFAMEvolverator);

                if (evolverator != null)
                {

                    World.BlockType familiarType = evolverator.GetBlockTypeOfFamiliarBeingEvolved();
                    if (familiarType != World.BlockType.Empty)
                    {
                        Int64 timeLeftInTicks = evolverator.GetTimeLeftInTicks();
                        if (timeLeftInTicks > 0)
                        {
                            TimeSpan timeLeft = new TimeSpan(timeLeftInTicks);
                            timeLeftLabel.text = TextManager.ParseTimespan(timeLeft, 2, true, true, true, true);

                            // The evolverator branch uses the familiar's evolve hours for the
                            // total, but it prices the speed-up with the same FamiliarFoodDatas
                            // function, based only on the ticks left.
                            double totalTimeForProductionInTicks = new TimeSpan(Familiars.GetFamiliarData(familiarType).GetTotalEvolveTimeInHours(), 0, 0).Ticks;

                            float currentProgress = 1;
                            if (totalTimeForProductionInTicks != 0)
                            {
                                currentProgress = 1 - (float)(timeLeftInTicks / totalTimeForProductionInTicks);
                            }
                            progressBar.SetProgress(currentProgress);
                            positiveButtonLabel.text = TextManager.SeparateThousandsWithSpaces(FamiliarFoodDatas.GetPriceForTimeReduction(timeLeftInTicks));
                        }
                        else
                        {
                            positiveButtonLabel.text = TextManager.GetText("Close");
                            positiveButtonPressed = null;
                            timeLeftLabel.text = TextManager.GetText("Evolution Completed!");
                            progressBarAnimation.gameObject.SetActive(false);
                            progressBar.SetProgress(1);
                            positiveButtonGemIcon.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
    }



    /// <summary>
	/// Does the visual refresh.
	/// </summary>
	public override void DoVisualRefresh()
	{
		// The object is activated and set to the hidden scale first, so the show tween grows the
		// popup from that scale.
		gameObject.SetActive(true);
        transform.localScale = hiddenScale;

        headerLabel.text = headerText;
        bodyLabel1.text = bodyText1;
        bodyLabel2.text = bodyText2;

        // Update's completed branch turns these off, so they are turned back on here. Without
        // this, a reopened popup would keep them hidden.
        positiveButtonGemIcon.gameObject.SetActive(true);
        progressBarAnimation.gameObject.SetActive(true);


        if (productionInfo != null)
        {

            if (productionInfo is IFAMFoodMachine)
            {
                IFAMFoodMachine foodMachine = (productionInfo as IFAMFoodMachine);
                // The title is set only here, and Update never changes it.
                craftableTitleLabel.text = TextManager.GetBlockTypeName(foodMachine.GetBlockTypeOfItemBeingCrafted());
            }
            else if (productionInfo is IFAMEvolverator)
            {
                IFAMEvolverator evolverator = (productionInfo as IFAMEvolverator);
                craftableTitleLabel.text = TextManager.GetBlockTypeName(evolverator.GetBlockTypeOfFamiliarBeingEvolved());
            }
        }
    }
    
	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}

	public override int GetBlackVeilLayer()
	{
		return blackVeilLayer;
	}

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		
		// The animation waits one frame before the tween starts.
		yield return null;
		
		// The handler gets the instance back through the tween context that DefaultUIAnimation
		// sets. HideCompleted then deactivates the object.
		Action<ITween<Vector3>> UIScaleFinished = delegate(ITween<Vector3> tween) { ProductionRunningUI context = (ProductionRunningUI)tween.context; context.HideCompleted(); };
		DefaultUIAnimation(hiddenScale, MenuTweenState.Hidden, false, UIScaleFinished);
	}
	
    protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		
		yield return null;
		
		Action<ITween<Vector3>> UIScaleFinished = delegate(ITween<Vector3> tween) { ProductionRunningUI context = (ProductionRunningUI)tween.context; context.ShowCompleted(); };
		DefaultUIAnimation(visibleScale, MenuTweenState.Visible, false, UIScaleFinished);
	}
	
	private void DefaultUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
	{
		// The forced path sets the state and scale at once and never calls doAfterTween. Both the
		// show and hide animations pass false, so they take the tweened path.
		if(forced)
		{
			tweenState = newState;
			if(scaleUITween != null && scaleUITween.isRunning())
			{
				scaleUITween.stop(true, true);
			}
			transform.localScale = newLocalScale;
		}
		else
		{
			// The state stays Tweening until the completion handler sets it to Hidden or Visible.
			tweenState = MenuTweenState.Tweening;
			
			scaleUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
			scaleUITween.start();
		}
	}
	
	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		
		gameObject.SetActive(false);
	}
	
	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}

    /// <summary>
    /// Call this before opening the menu. The values are static, so they persist across openings.
    /// ClosePopup clears the item and the callbacks but leaves the texts in place.
    /// </summary>
    public static void SetProductionRunningValues(string title, string bodytext1, string bodytext2, WorldItemBase itemData, Action positiveButtonPressed = null, Action negativeButtonPressed = null, int blackVeilLayer = 1)
    {
        headerText = title;
        bodyText1 = bodytext1;
        bodyText2 = bodytext2;
        productionInfo = itemData;
        ProductionRunningUI.blackVeilLayer = blackVeilLayer;
        ProductionRunningUI.positiveButtonPressed = positiveButtonPressed;
        ProductionRunningUI.negativeButtonPressed = negativeButtonPressed;
    }

    private void ClosePopup()
    {
        // Clearing productionInfo stops Update from touching the labels. The menu's type is then
        // passed to the root UI's OnOrOffMenu.
        negativeButtonPressed = null;
        positiveButtonPressed = null;
        productionInfo = null;
        ControllerHelper.rootUI.OnOrOffMenu(GetType());
    }

    public override void HardwareBackButtonPressed()
    {
        // The back button goes through the same path as the negative button, including the
        // ShouldWeHandleButtonPress check and the click sound.
        NegativeButtonPressed();
    }

    public void PositiveButtonPressed()
    {
        // When the base class reports that the press shouldn't be handled, the method returns
        // before the sound plays and before any callback runs.
        if (!ShouldWeHandleButtonPress())
            return;

        ControllerHelper.audioManager.PlayButtonClick();

        if (positiveButtonPressed != null)
        {
            positiveButtonPressed();
        }
        else
        {
            ClosePopup();
        }
    }

    public void NegativeButtonPressed()
    {
        if (!ShouldWeHandleButtonPress())
            return;

        ControllerHelper.audioManager.PlayButtonClick();

        if (negativeButtonPressed != null)
        {
            negativeButtonPressed();
        }
        else
        {
            ClosePopup();
        }
    }
}
