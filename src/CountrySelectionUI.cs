/*
 * Runs the animated country picker: a grid of flag buttons, with a highlight that follows the
 * chosen flag. OnEnable builds the grid once, sorting the flags with
 * UISpriteStorage.FlagComparison and then reversing them, and places the highlight on the player's
 * current country. Each button's click handler updates the player's country, raises
 * OnCountryChanged and moves the highlight. Showing and hiding scale the menu between hiddenScale
 * and visibleScale with a ZestKit tween. tweenState reads Tweening until the tween's completion
 * handler sets the final state, and a finished hide also deactivates the object. DoVisualRefresh
 * scrolls the grid so the highlighted row is in view.
 */
using Prime31.ZestKit;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CountrySelectionUI : BaseMenuUI
{
    public UnityEngine.UI.GridLayoutGroup grid;
    public UnityEngine.UI.Image selectionHighlight;

    public event CountryChanged OnCountryChanged;

    private Vector3 hiddenScale = globalHiddenScaleVector3;
    private Vector3 visibleScale = Vector3.one;

    private ITween<Vector3> tween;
    private bool isInitialized;

    void OnEnable()
    {
        // Because of isInitialized, disabling and re-enabling the menu never adds a second set of
        // flags.
        if (isInitialized)
            return;

        if (grid)
        {
            var flags = ControllerHelper.uiSpriteStorage.GetCountryCodesAndFullFlags();
            List<KeyValuePair<short, Sprite>> sortedFlags = flags.ToList<KeyValuePair<short, Sprite>>();

            sortedFlags.Sort(UISpriteStorage.FlagComparison);

            sortedFlags.Reverse();

            foreach (KeyValuePair<short, Sprite> current in sortedFlags)
            {
                var flag = AddFlag(current.Key, current.Value);
                // The highlight is placed only when player data exists and its country code
                // matches this flag.
                if (StaticPlayer.playerData != null && current.Key == StaticPlayer.playerData.countryCode)
                {
                    SetHighlightPosition(flag.transform);
                }
            }

            RectTransform parentRect = grid.GetComponent<RectTransform>();

            Vector2 calculatedGridSize = parentRect.sizeDelta;
            calculatedGridSize.y = grid.minHeight;

        }
        isInitialized = true;
    }

    private void SetHighlightPosition(Transform _t)
    {
        // The highlight becomes a child of the flag, so it moves with the flag and its parent
        // shows which flag is chosen.
        selectionHighlight.transform.SetParent(_t);
        selectionHighlight.transform.localPosition = Vector3.zero;
    }

    private GameObject AddFlag(short countryCode, Sprite flagSprite)
    {
        GameObject flagObject = new GameObject("Flag_" + countryCode);

        Image b = flagObject.AddComponent<Image>();
        b.sprite = flagSprite;

        CountryButton cb = flagObject.AddComponent<CountryButton>();
        cb.targetGraphic = b;

        // The closure captures this flag's code and GameObject, so each button updates and
        // highlights its own flag.
        cb.onClick.AddListener(delegate
        {
            ChangeCountry(countryCode);
            SetHighlightPosition(flagObject.transform);
        });

        flagObject.transform.SetParent(grid.transform);
        // By default, SetParent keeps the world transform, so the scale is set back to one under
        // the grid.
        flagObject.transform.localScale = Vector3.one;

        return flagObject;
    }

    private void ChangeCountry(short countrycode)
    {
        ControllerHelper.audioManager.PlaySelectionClick();
        // The click sound always plays, but the player data and OnCountryChanged change only when
        // a different country is picked.
        if (StaticPlayer.playerData.countryCode != countrycode)
        {
            StaticPlayer.playerData.countryCode = countrycode;
            if (OnCountryChanged != null)
            {
                OnCountryChanged(countrycode);
            }
        }
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    public override int GetBlackVeilLayer()
    {
        return 1;
    }

    public override void DoVisualRefresh()
    {
        // For example, a width of 500 with padding 10 and 10, a cell width of 100 and spacing of
        // 20 gives 480 / 120 = 4 columns. An activeIndex of 9 then gives row 2, and the grid
        // shifts by 2 × (cell height + vertical spacing).
        int numColumns = (int)((grid.GetComponent<RectTransform>().sizeDelta.x - grid.padding.left - grid.padding.right) / (grid.cellSize.x + grid.spacing.x));
        int activeIndex = selectionHighlight.transform.parent.GetSiblingIndex() - 1;
        int row = activeIndex / numColumns;
        float localOffset = row * (grid.cellSize.y + grid.spacing.y);
        grid.transform.localPosition = new Vector2(grid.transform.localPosition.x, localOffset);
    }

    public override void SetPlayerMenuStatusIcon(bool iconOn)
    {

    }

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        // The instant path sets the scale and state at once. Either path first waits one frame at
        // the yield.
        if (doInstant)
            UIAnimation(hiddenScale, MenuTweenState.Hidden, true, null);

        yield return null;


        if (!doInstant)
        {
            // The tween's context is this menu, so the handler casts it back to reach
            // HideCompleted, which also deactivates the GameObject.
            Action<ITween<Vector3>> waitUntilTweenIsDone = delegate (ITween<Vector3> tween)
            {
                CountrySelectionUI mUI = (CountrySelectionUI)tween.context;
                mUI.HideCompleted();
            };

            UIAnimation(hiddenScale, MenuTweenState.Hidden, false, waitUntilTweenIsDone);
        }
    }

    private void UIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
    {
        // The forced path stops any running tween before setting the scale, so an old tween cannot
        // keep changing it. The animated path takes 0.25 seconds and leaves tweenState at Tweening
        // until the completion handler runs.
        if (forced)
        {
            tweenState = newState;
            if (tween != null)
            {
                tween.stop(true);
            }
            transform.localScale = newLocalScale;
        }
        else
        {
            tweenState = MenuTweenState.Tweening;
            tween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
            tween.start();
        }
    }

    void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        gameObject.SetActive(false);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        if (doInstant)
            UIAnimation(visibleScale, MenuTweenState.Visible, true, null);

        yield return null;

        if (!doInstant)
        {
            Action<ITween<Vector3>> waitUntilTweenIsDone = delegate (ITween<Vector3> tween)
            {
                CountrySelectionUI mUI = (CountrySelectionUI)tween.context;
                mUI.ShowCompleted();
            };

            UIAnimation(visibleScale, MenuTweenState.Visible, false, waitUntilTweenIsDone);
        }

    }

    protected override void SetupMenu(int width, int height)
    {
        visibleScale = new Vector3(globalScaleFactor, globalScaleFactor, 1f);
        Transform backButton = FindGameObject(transform, "BackButton").transform;
        Transform backButtonText = FindGameObject(transform, "BackButtonText").transform;
        // Dividing by globalScaleFactor cancels the menu's own scale before
        // globalScaleFactorForMenus is applied. For example, with factors 2 and 1.5 the button's
        // local scale becomes 0.75, which the parent's scale of 2 brings to 1.5.
        backButton.localScale /= globalScaleFactor;
        backButton.localScale *= globalScaleFactorForMenus;
        backButtonText.localScale /= globalScaleFactor;
        backButtonText.localScale *= globalScaleFactorForMenus;

        // The menu starts at hiddenScale until a show animation runs.
        transform.localScale = hiddenScale;
    }

    public override void HardwareBackButtonPressed()
    {
        Close();
    }

    public void Close()
    {
        ControllerHelper.audioManager.PlayButtonClick();
        // Close goes through rootUI.OnOrOffMenu with this menu's type instead of hiding itself
        // directly.
        ControllerHelper.rootUI.OnOrOffMenu(typeof(CountrySelectionUI));
    }

    public delegate void CountryChanged(short countryCode);

    /// <summary>
    /// Deriving from Button gives each flag created by AddFlag the onClick event its listener is
    /// attached to.
    /// </summary>
    public class CountryButton : Button
    {
        public int countryCode;
        public Sprite countryFlag;
    }
}
