/*
 * Shows a star-rating popup for the current world and sends the player's rating. Before the popup
 * opens, the static SetRatingBoardValues finds the player's existing rating among the world's
 * ratings, builds the body text from the total count and stores the veil layer. DoVisualRefresh
 * writes the texts and paints the stars from that rating. Each later StarPressed repaints the
 * stars and sends the rating only when it differs from the last one. Closing sends nothing more,
 * and if the options menu ends up on top, its rating text is refreshed.
 */
using System.Collections;
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemRatingBoardUI : BaseMenuUI
{
	// Custom Variables Below

    private TextMeshProUGUI headerLabel;
    private TextMeshProUGUI bodyLabel;
    private HorizontalLayoutGroup ratingGroup;
    private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
    private static Vector3 visibleScale = Vector3.one;
    /// <summary>
    /// These texts are looked up once, when the class is first initialised.
    /// </summary>
    private static string headerText = TextManager.GetText("Rate This World");
    private static string bodyText = string.Empty;
    /// <summary>
    /// Number of stars the player has given, where 0 means none; StarPressed compares against it to
    /// decide whether to send.
    /// </summary>
    private static int myRating = 0;
    private static readonly string defaultBodyText = TextManager.GetText("Did you like the World? Let the World owner and other players know by rating it.\n\n<size=36>This World currently has {0} ratings.");
    /// <summary>
    /// Supplied by SetRatingBoardValues and returned by GetBlackVeilLayer.
    /// </summary>
    private static int blackveilLayer = 0;

    private ITween<Vector3> scaleUITween;
    /// <summary>
    /// Suppresses the click sound until the first refresh has painted the stars.
    /// </summary>
    private bool isVisualRefreshDone = false;

	// Custom methods below

    protected override void FindOwnComponents()
    {
        headerLabel = FindComponent<TextMeshProUGUI>(transform, "HeaderText");
        bodyLabel = FindComponent<TextMeshProUGUI>(transform, "BodyText");
        ratingGroup = FindComponent<HorizontalLayoutGroup>(transform, "RatingGroup");
    }

    protected override void SetupMenu(int width, int height)
    {
        var currentScaleFactor = globalScaleFactor;
		// SetupMenu only records the visible scale; the stars and texts are set on refresh.
		visibleScale = new Vector3(currentScaleFactor, currentScaleFactor, 1f); // Won't contain any zeroes now.
    }

    public override void DoVisualRefresh()
    {
        gameObject.SetActive(true);
        transform.localScale = hiddenScale;

        headerLabel.text = headerText;
        bodyLabel.text = bodyText;

        // Passing the current rating repaints the stars without sending anything, since the number
        // equals myRating.
        StarPressed(myRating);

        // The flag is set after that call, so the first refresh paints the stars silently.
        isVisualRefreshDone = true;
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    public override int GetBlackVeilLayer ()
    {
        return blackveilLayer;
    }

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        yield return null; // Calling HideOld must do things in next frame (to get Debug-menu to close if it happens to be open).

        System.Action<ITween<Vector3>> hideComplete = (ITween<Vector3> tween) =>
        {
            var menu = (ItemRatingBoardUI)tween.context;
            menu.HideCompleted();
        };

		DefaultUIAnimation(hiddenScale, MenuTweenState.Hidden, false, hideComplete);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null; // Calling ShowOld must do things in next frame (to get Debug-menu to close if it happens to be open).

        System.Action<ITween<Vector3>> showComplete = (ITween<Vector3> tween) =>
        {
            var menu = (ItemRatingBoardUI)tween.context;
            menu.ShowCompleted();
        };

		DefaultUIAnimation(visibleScale, MenuTweenState.Visible, false, showComplete);
    }

	private void DefaultUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, System.Action<ITween<Vector3>> doAfterTween)
	{
        // Both callers in this class pass false, so the menu always tweens. The forced path stops
        // an existing tween only while it is running.
        if (forced)
        {
            tweenState = newState;
            if (scaleUITween != null && scaleUITween.isRunning())
            {
                scaleUITween.stop(true, true);
            }

            transform.localScale = newLocalScale;
        }
        else
        {
            tweenState = MenuTweenState.Tweening;

            scaleUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).
                setContext(this).
                setCompletionHandler(doAfterTween);
            
            scaleUITween.start();
        }
	}

    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        gameObject.SetActive(false);
        // Skipped when no world buttons UI exists.
        if (ControllerHelper.worldButtonsUI != null)
        {
            ControllerHelper.worldButtonsUI.ForceUpdate();
        }
    }

    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    public static void SetRatingBoardValues(World world, int blackveilLayer = 0)
    {
        var ratings = world.worldRatings;
        // If the player has no entry, the rating stays 0 and every star shows empty.
        myRating = 0;

        for (int i = 0; i < ratings.Count; ++i)
        {
            if (ratings[i].userId == StaticPlayer.playerData.playerId)
            {
                myRating = ratings[i].rating;
                break;
            }
        }

        var worldTotalRatingsCount = world.GetWorldRatingsCount();
        UpdateRatingInfoText(worldTotalRatingsCount);

        // Qualified with the class name because the parameter has the same name as the static
        // field.
        ItemRatingBoardUI.blackveilLayer = blackveilLayer;
    }

    /// <summary>
    /// Updated the rating information text of the ItemRatingBoardUI (and later maybe something more).
    /// </summary>
    /// <param name="totalRatings">Total ratings count.</param>
    public static void UpdateRatingInfoText(int totalRatings)
    {
        // For example, a count of 12 fills the placeholder so the body ends with "This World
        // currently has 12 ratings."
        bodyText = string.Format(defaultBodyText, totalRatings);
        // When this menu is on top, the live label is updated at once; otherwise the text waits
        // for the next DoVisualRefresh.
        if (ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(ItemRatingBoardUI))
        {
            ControllerHelper.rootUI.GetUIElementOfType<ItemRatingBoardUI>().bodyLabel.text = bodyText;
        }
    }

    private void ClosePopup()
	{
		ControllerHelper.rootUI.OnOrOffMenu(this.GetType());
	}

    public void StarPressed(int number)
    {
        if (isVisualRefreshDone)
        {
            ControllerHelper.audioManager.PlaySelectionClick();
        }

        var callRating = number != myRating; // Don't send an update unless the rating is actually updated.
        myRating = number;

        // Children with an index below the number turn gold and the rest turn empty. For example,
        // 3 with five children gives gold at 0 to 2 and empty at 3 and 4, and 0 empties them all;
        // children without an Image are skipped.
        for (int i = 0; i < ratingGroup.transform.childCount; i++)
        {
            var child = ratingGroup.transform.GetChild(i);
            if (child != null)
            {
                var image = child.GetComponent<Image>();
                if (image != null)
                {
                    if (i < number)
                    {
                        image.sprite = ControllerHelper.uiSpriteStorage.GetAchievementSprite(global::UISpriteStorage.AchievementSprite.StarGold);
                    }
                    else
                    {
                        image.sprite = ControllerHelper.uiSpriteStorage.GetAchievementSprite(global::UISpriteStorage.AchievementSprite.StarEmpty);
                    }
                }
            }
        }

        if (callRating)
        {
            OutgoingMessages.SendWorldRating(myRating);
        }
    }

    public override void HardwareBackButtonPressed()
    {
        // The back button takes the confirm path, because ratings are already sent on each star
        // press.
        PositiveButtonClicked();
    } 

    public void PositiveButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

        ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemRatingBoardUI));
        // Checked after this menu is toggled off, so it matches whatever menu now sits on top.
        if (ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(OptionsMenuUI))
        {
            ControllerHelper.rootUI.GetUIElementOfType<OptionsMenuUI>().SetRatingText();
        }
    }
}
