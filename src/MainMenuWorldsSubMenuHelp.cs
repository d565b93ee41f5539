/*
 * Runs a Worlds sub-panel that shows a grid of help-topic buttons built from an inspector-set
 * list. Awake scales the grid content by the ShopSubItem display metric. DoVisualRefresh collapses
 * the panel and moves the grid so it starts from the left edge. Showing and hiding scale the panel
 * between hiddenScale and full size, with a tween or instantly. Each completed show brings up the
 * back button and calls PopulateHelpTopicsGrid. That method creates the buttons only while the
 * grid is empty, then widens the content so the columns fit. Hiding clears the menu's animating
 * flag and deactivates the contents.
 */
using UnityEngine;
using Prime31.ZestKit;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Collections;
using Kernys.Bson;

/// <summary>
/// MainMenuWorldsSubMenuHelp.
/// Goal: Control the main menu's Worlds submenu UI element for Help topics
/// </summary>
public class MainMenuWorldsSubMenuHelp : BaseMenuUI
{
// EDITOR EXPOSED VARIABLES
    public MainMenuHelpTopicButtonScript topicButtonPrefab;
    /// <summary>
    /// Its length decides how many buttons are created and, through the column count, how wide the
    /// grid content becomes.
    /// </summary>
    public MainMenuWorldsSubMenuHelp.MainMenuHelpTopic[] helpTitles;

    /// <summary>
    /// This is filled once, on the first populate. Only element 0 is measured, to find the button
    /// size used for the layout.
    /// </summary>
    private MainMenuHelpTopicButtonScript[] buttons;

    #region CustomTypes

    /// <summary>
    /// Marked Serializable so Unity can edit the entries of helpTitles in the inspector. Each entry
    /// is handed whole to a button's Init.
    /// </summary>
    [Serializable]
    public class MainMenuHelpTopic
    {
        public string topic;
        public Sprite topicImage;
        public Sprite fullImage;
        public Vector3 arrowPosition;
        public HelpPopupUI.ArrowInfo.ArrowDirection direction;
        public HelpPopupUI.ArrowInfo.ArrowType type;
    }
    #endregion

    // internal variables
    private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;

    private RectTransform contents;
    private MainMenuLogic ourMainMenuLogic;
    /// <summary>
    /// Kept so that a forced transition can stop a running tween before it snaps the scale.
    /// </summary>
    private ITween<Vector3> mainMenuWorldsSubMenuHelpUITween;

    // cached variables
    private RectTransform groupTopics;
    private ScrollRect scrollrectTopics;

    #region Award Initial Setup

    protected override void FindOwnComponents()
    {
        contents = transform.Find("Contents").gameObject.GetComponent<RectTransform>();
    }

    protected override void SetupMenu(int width, int height)
    {
        tweenState = MenuTweenState.Visible;
    }

    private void Awake()
    {
        groupTopics = transform.Find("Contents/Scroll Group/Content").GetComponent<RectTransform>();
        scrollrectTopics = transform.Find("Contents/Scroll Group").GetComponent<ScrollRect>();
        GridLayoutGroup gridLayoutTopics = groupTopics.GetComponent<GridLayoutGroup>();

        // The grid is scaled by the display metric, and both vertical offsets are multiplied by
        // the same y factor so the margins follow the scale. For example, a y scale of 0.5 turns
        // an offsetMax.y of -40 into -20.
        groupTopics.localScale = DisplayMetricsUtil.GetScale(UIElement.ShopSubItem);
        groupTopics.offsetMax = new Vector2(groupTopics.offsetMax.x, groupTopics.offsetMax.y * DisplayMetricsUtil.GetScale(UIElement.ShopSubItem).y);
        groupTopics.offsetMin =  new Vector2(groupTopics.offsetMin.x, groupTopics.offsetMin.y * DisplayMetricsUtil.GetScale(UIElement.ShopSubItem).y );
    }
    #endregion

    #region Award Workings
    public void SetOurMainMenuLogic( MainMenuLogic newMainMenuLogic)
    {
        ourMainMenuLogic = newMainMenuLogic;
    }

    public override void DoVisualRefresh()
    {
        transform.localScale = hiddenScale;
        contents.gameObject.SetActive(true);

        GridLayoutGroup gridLayoutTopics = groupTopics.GetComponent<GridLayoutGroup>();
        // Local x = left padding × lossy x scale − Screen.width / 2, using integer division. For
        // example, padding 20, lossy scale 0.5 and width 1081 give 10 − 540 = −530.
        groupTopics.localPosition = new Vector2(gridLayoutTopics.padding.left * groupTopics.lossyScale.x - Screen.width / 2, groupTopics.localPosition.y);
    }

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        if (doInstant)
        {
            // The instant path snaps the scale and runs HideCompleted in the same frame. The
            // coroutine then yields once and ends.
            MainMenuWorldsUIAnimation(hiddenScale, MenuTweenState.Hidden, true, null);
        }
        yield return null;
        if (doInstant == false)
        {
            // setContext(this) makes this cast return this panel, so HideCompleted runs only when
            // the tween finishes.
            Action<ITween<Vector3>> tweenFinished = tween =>
            {
                ((MainMenuWorldsSubMenuHelp)tween.context).HideCompleted();

            };

            // uhandled for instant, run the animation at ActionLevel
            MainMenuWorldsUIAnimation(hiddenScale, MenuTweenState.Hidden, false, tweenFinished);
        }
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        if (doInstant)
        {
            MainMenuWorldsUIAnimation(Vector3.one, MenuTweenState.Visible, true, null);
        }
        yield return null;

        if (doInstant == false)
        {
            Action<ITween<Vector3>> tweenFinished = tween =>
            {
                ((MainMenuWorldsSubMenuHelp)tween.context).ShowCompleted();
            };

            // uhandled for instant, run the animation at ActionLevel
            MainMenuWorldsUIAnimation(Vector3.one, MenuTweenState.Visible, false, tweenFinished);
        }
    }

    // action menu control
    private void MainMenuWorldsUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
    {
        if (forced)
        {
            // The state is set first because the branches below read tweenState. Any running tween
            // is stopped before the scale is written directly.
            tweenState = newState;

            if (mainMenuWorldsSubMenuHelpUITween != null)
                mainMenuWorldsSubMenuHelpUITween.stop(true);

            transform.localScale = newLocalScale;

            if (tweenState == MenuTweenState.Hidden)
            {
                HideCompleted();
            }
            else if (tweenState == MenuTweenState.Visible)
            {
                ShowCompleted();
            }
        }
        else
        {
            tweenState = MenuTweenState.Tweening;

            // The duration and ease both come from MainMenuLogic, which must therefore have been
            // set by SetOurMainMenuLogic.
            mainMenuWorldsSubMenuHelpUITween = transform.ZKlocalScaleTo(newLocalScale, ourMainMenuLogic.timeMenuTransition);
            mainMenuWorldsSubMenuHelpUITween.setEaseType(ourMainMenuLogic.animMenuTransition);
            mainMenuWorldsSubMenuHelpUITween.setContext(this);
            mainMenuWorldsSubMenuHelpUITween.setCompletionHandler(doAfterTween);
            mainMenuWorldsSubMenuHelpUITween.start();
        }
    }

    // flow control
    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        ourMainMenuLogic.SetMenuAnimating(false);
        // The contents stay inactive until DoVisualRefresh turns them back on.
        contents.gameObject.SetActive(false); // disable hidden menu GameObject for performance
    }

    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
        ourMainMenuLogic.ShowBackButton();
        // This is called on every completed show, but the guard inside builds the buttons only
        // once.
        PopulateHelpTopicsGrid();
    }
    #endregion

    #region Grid Stuff

    private void PopulateHelpTopicsGrid()
    {
        GridLayoutGroup gridLayoutGroup = groupTopics.GetComponent<GridLayoutGroup>();
        // The grid is built only when it has no children and there is at least one topic. The
        // second condition guarantees that buttons[0] exists below. Changes to helpTitles after
        // the first build do not show up.
        if (gridLayoutGroup.transform.childCount == 0 && helpTitles.Length > 0)
        {
            // Populate the help topics for display
            buttons = new MainMenuHelpTopicButtonScript[helpTitles.Length];
            for (int i = 0; i < helpTitles.Length; i++)
            {
                buttons[i] = Instantiate(topicButtonPrefab);
                // SetParent keeps the world transform by default, which alters the local scale
                // under the scaled grid. The next line resets it to one.
                buttons[i].transform.SetParent(gridLayoutGroup.transform);
                buttons[i].transform.localScale = Vector3.one;
                buttons[i].Init(helpTitles[i]);
            }

            // we know the group height and button height, so determine how many per row
            Vector2 buttonSize = buttons[0].transform.FindChild("Background").GetComponent<RectTransform>().sizeDelta;
            // This is the usable column height inside the vertical padding. Each button takes its
            // height plus the vertical spacing.
            float groupHeight = groupTopics.rect.height - gridLayoutGroup.padding.top - gridLayoutGroup.padding.bottom;
            float ySize = buttonSize.y + gridLayoutGroup.spacing.y;

            // Both values are truncated before the integer division. For example, groupHeight
            // 500.7 and ySize 120.4 give 500 / 120 = 4 buttons per column.
            int perRow = (int)groupHeight / (int)ySize;

            // Continuing the example, 10 topics at 4 per column need Ceil(2.5) = 3 columns.
            int columns = Mathf.CeilToInt((float)helpTitles.Length / (float)perRow);

            // Continuing the example, with padding 10 on each side, button width 150 and spacing
            // 20, the width is 20 + 170 × 3 = 530. Only the width is changed; the height is kept.
            float width = gridLayoutGroup.padding.left + gridLayoutGroup.padding.right + (buttonSize.x + gridLayoutGroup.spacing.x) * columns;
            groupTopics.sizeDelta = new Vector2(width, groupTopics.sizeDelta.y);
        }
    }
    #endregion
}
