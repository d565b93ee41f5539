/*
 * Runs a Worlds sub-panel that lists the worlds the server reports as active. Showing scales the
 * panel from hiddenScale up to full size. When the show finishes, it shows the back button and a
 * loading indicator, hooks PopulateActiveWorlds onto the network client and sends the request. The
 * reply unhooks the handler and turns the parallel name and count lists into one BSON entry per
 * world for MainMenuLogic.InitPlanets. Hiding scales the panel back down, clears the menu's
 * animating flag and deactivates Contents. SetOurMainMenuLogic must be called before any
 * transition, because the tween and both completion paths go through that reference.
 */
using UnityEngine;
using Prime31.ZestKit;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Collections;
using Kernys.Bson;

/// <summary>
/// MainMenuWorldsSubMenuActiveWorlds.
/// Goal: Control the main menu's Worlds submenu UI element for active worlds
/// </summary>
public class MainMenuWorldsSubMenuActiveWorlds : BaseMenuUI
{
    // cached variables
    private Transform groupPlanets;
    /// <summary>
    /// Set in Awake together with groupPlanets; both are passed to InitPlanets with every reply, so
    /// each reply fills the same scroll view.
    /// </summary>
    private ScrollRect scrollrectPlanets;

    // internal variables
    private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;

    /// <summary>
    /// The "Contents" child is looked up in FindOwnComponents. DoVisualRefresh activates it and
    /// HideCompleted deactivates it, so the lookup must have run before either.
    /// </summary>
    private GameObject contents;
    private MainMenuLogic ourMainMenuLogic;
    /// <summary>
    /// Kept so that a forced transition can stop a tween that is still running before it sets the
    /// scale directly.
    /// </summary>
    private ITween<Vector3> mainMenuWorldsSubMenuActiveWorldsUITween;
    private string urlActiveWorlds = "http://cdn.worlds.example/planets.bson";

    #region Award Initial Setup

    protected override void FindOwnComponents()
    {
        contents = transform.Find("Contents").gameObject;
    }

    protected override void SetupMenu(int width, int height)
    {
        tweenState = MenuTweenState.Visible;
    }

    private void Awake()
    {
        groupPlanets = transform.Find("Contents/Scroll Group/Content");
        scrollrectPlanets = transform.Find("Contents/Scroll Group").GetComponent<ScrollRect>();
    }
    #endregion

    #region Award Workings
    public void SetOurMainMenuLogic(MainMenuLogic newMainMenuLogic)
    {
        ourMainMenuLogic = newMainMenuLogic;
    }

    public override void DoVisualRefresh()
    {
        // The panel starts collapsed but active, so the show tween has something to grow from
        // hiddenScale to Vector3.one.
        transform.localScale = hiddenScale;
        contents.SetActive(true);
    }

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        // The instant path runs before the first yield, so the scale change and its completion
        // happen in the same frame as the call. The coroutine then waits one frame and ends.
        if (doInstant)
        {
            MainMenuWorldsUIAnimation(hiddenScale, MenuTweenState.Hidden, true, null);
        }
        yield return null;
        if (doInstant == false)
        {
            // setContext(this) in MainMenuWorldsUIAnimation makes this cast yield this panel.
            // HideCompleted therefore runs only once the tween ends, not when it starts.
            Action<ITween<Vector3>> tweenFinished = tween =>
            {
                ((MainMenuWorldsSubMenuActiveWorlds)tween.context).HideCompleted();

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
                ((MainMenuWorldsSubMenuActiveWorlds)tween.context).ShowCompleted();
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
            // The state is assigned before the checks below because they read tweenState to pick
            // which completion to run. Callers pass only Hidden or Visible, so one of the two
            // branches runs.
            tweenState = newState;

            if (mainMenuWorldsSubMenuActiveWorldsUITween != null)
                mainMenuWorldsSubMenuActiveWorldsUITween.stop(true);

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
            // The state stays Tweening until the completion handler runs. Both the duration
            // (tweenTimeForElements) and the ease from MainMenuLogic are read at the moment the
            // tween starts.
            tweenState = MenuTweenState.Tweening;

            mainMenuWorldsSubMenuActiveWorldsUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements);
            mainMenuWorldsSubMenuActiveWorldsUITween.setEaseType(ourMainMenuLogic.animMenuTransition);
            mainMenuWorldsSubMenuActiveWorldsUITween.setContext(this);
            mainMenuWorldsSubMenuActiveWorldsUITween.setCompletionHandler(doAfterTween);
            mainMenuWorldsSubMenuActiveWorldsUITween.start();
        }
    }

    // flow control
    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        // This releases the menu's animating flag only once the panel is fully hidden. The
        // contents stay inactive until the next DoVisualRefresh.
        ourMainMenuLogic.SetMenuAnimating(false);
        contents.SetActive(false); // disable hidden menu GameObject for performance
    }

    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
        ourMainMenuLogic.ShowBackButton();
        // The indicator goes up before the request, and the request is sent again on every
        // completed show. Each show therefore asks for a fresh list.
        ourMainMenuLogic.ShowLoading("Loading", false, String.Empty, false);
        LoadActiveWorlds();
    }
    #endregion

    #region Networking

    private void PopulateActiveWorlds(BSONObject worlds)
    {
        // Remove action to unregister for this message as we only want the most recent one
        ControllerHelper.networkClient.actionMainMenuActiveWorlds = null;

        // A reply without WorldKey leaves the list untouched, because InitPlanets is not called.
        if (worlds.ContainsKey(NetStrings.WorldKey))
        {
            // The array is sized by the WorldKey list, and cont always equals i. For example, with
            // three WorldKey entries, entry 1 takes its name from WorldNameKey[1] and its player
            // count from Count[1].
            BSONObject[] planets = new BSONObject[worlds[NetStrings.WorldKey].stringListValue.Count];
            int cont = 0;
            for (int i = 0; i < worlds[NetStrings.WorldKey].stringListValue.Count; i++)
            {
                planets[cont] = new BSONObject();
                planets[cont]["name"] = worlds[NetStrings.WorldNameKey].stringListValue[cont];
                planets[cont]["players"] = worlds[NetStrings.Count].int32ListValue[cont];
                cont++;
            }

            ourMainMenuLogic.InitPlanets(planets, groupPlanets, scrollrectPlanets);
        }
    }

    private void LoadActiveWorlds()
    {
        // Register with networking for collecting message about active worlds
        ControllerHelper.networkClient.actionMainMenuActiveWorlds = PopulateActiveWorlds;
        // The handler is assigned before the request is sent, so it is in place when the reply is
        // dispatched. Assigning it also replaces any earlier handler.
        OutgoingMessages.MenuActiveWorlds();
    }
    #endregion
}
