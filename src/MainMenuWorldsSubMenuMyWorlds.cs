/*
 * Runs a Worlds sub-panel listing the player's favorite worlds with their current player counts.
 * Showing scales the panel up from hiddenScale. When the show finishes, it shows the back button
 * and a loading indicator, hooks PopulateFavoriteWorlds onto the network client and sends the
 * request. The reply unhooks the handler and updates the title with the local favorites count and
 * the configured maximum. It pairs each locally stored favorite name with the count at the same
 * index in the reply and hands the result to InitPlanets. When there are no favorites, it shows a
 * hint popup. Hiding clears the animating flag and deactivates Contents.
 */
using UnityEngine;
using Prime31.ZestKit;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Collections;
using Kernys.Bson;
using TMPro;

/// <summary>
/// MainMenuWorldsSubMenuMyWorlds.
/// Goal: Control the main menu's Worlds submenu UI element for favorite worlds
/// </summary>
public class MainMenuWorldsSubMenuMyWorlds : BaseMenuUI
{
    //Public
    public TextMeshProUGUI title;

    // cached variables
    private Transform groupPlanets;
    /// <summary>
    /// These are cached in Awake and passed to InitPlanets on every reply.
    /// </summary>
    private ScrollRect scrollrectPlanets;
    /// <summary>
    /// This is the "Contents/BotPopupUI" child that holds the empty-list hint. It is hidden on
    /// refresh and shown or hidden again once the reply arrives.
    /// </summary>
    private BotPopupUI botPopup;

    // internal variables
    private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;

    /// <summary>
    /// The contents are looked up in FindOwnComponents, which must run before DoVisualRefresh or
    /// HideCompleted touches this field.
    /// </summary>
    private GameObject contents;
    /// <summary>
    /// This must be set through SetOurMainMenuLogic before any transition, because the tween setup,
    /// the completion handlers and InitPlanets all use it.
    /// </summary>
    private MainMenuLogic ourMainMenuLogic;
    private ITween<Vector3> mainMenuWorldsSubMenuMyWorldsUITween;
    private string urlMyWorlds = "http://cdn.worlds.example/planets.bson";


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
        botPopup = transform.Find("Contents/BotPopupUI").GetComponent<BotPopupUI>();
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
        contents.SetActive(true);
        // The hint starts hidden so that it appears only after a reply has been checked against
        // the favorites list.
        botPopup.gameObject.SetActive(false);
    }

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        if (doInstant)
        {
            // The instant path snaps the scale and runs the completion in the same frame. The
            // coroutine then yields once.
            MainMenuWorldsUIAnimation(hiddenScale, MenuTweenState.Hidden, true, null);
        }
        yield return null;
        if (doInstant == false)
        {
            Action<ITween<Vector3>> tweenFinished = tween =>
            {
                ((MainMenuWorldsSubMenuMyWorlds)tween.context).HideCompleted();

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
                ((MainMenuWorldsSubMenuMyWorlds)tween.context).ShowCompleted();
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
            // The state is set first because the branches below read it to choose between
            // HideCompleted and ShowCompleted. Any running tween is stopped before the scale is
            // written.
            tweenState = newState;

            if (mainMenuWorldsSubMenuMyWorldsUITween != null)
                mainMenuWorldsSubMenuMyWorldsUITween.stop(true);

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

            // The state stays Tweening until the completion handler, bound through
            // setContext(this), calls HideCompleted or ShowCompleted.
            mainMenuWorldsSubMenuMyWorldsUITween = transform.ZKlocalScaleTo(newLocalScale, ourMainMenuLogic.timeMenuTransition);
            mainMenuWorldsSubMenuMyWorldsUITween.setEaseType(ourMainMenuLogic.animMenuTransition);
            mainMenuWorldsSubMenuMyWorldsUITween.setContext(this);
            mainMenuWorldsSubMenuMyWorldsUITween.setCompletionHandler(doAfterTween);
            mainMenuWorldsSubMenuMyWorldsUITween.start();
        }
    }

    // flow control
    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        ourMainMenuLogic.SetMenuAnimating(false);
        // The panel remains inactive until the next DoVisualRefresh.
        contents.SetActive(false); // disable hidden menu GameObject for performance
    }

    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
        ourMainMenuLogic.ShowBackButton();
        // The loading indicator is raised before the request, and a new request goes out on every
        // completed show.
        ourMainMenuLogic.ShowLoading("Loading", false, String.Empty, false);
        LoadFavoriteWorlds();
    }
    #endregion

    #region Networking

    private void PopulateFavoriteWorlds(BSONObject worlds)
    {
        // Remove action to unregister for this message as we only want the most recent one
        ControllerHelper.networkClient.actionMainMenuFavoritedWorlds = null;
        // If the reply lacks Count, this list stays empty and an empty array still reaches
        // InitPlanets.
        List<BSONObject> planets = new List<BSONObject>();

        if (title != null)
        {
            // The title uses the local list count and the config maximum, for example "Favorite
            // Worlds   3/10" when the maximum is 10.
            title.text = "Favorite Worlds   " + StaticPlayer.playerData.FavoriteWorldList.Count + "/" + ConfigData.favoriteWorldListMaxCount; 
        }


        if (worlds.ContainsKey(NetStrings.Count))
        {
            // Names come from the local favorites and counts come from the reply, matched by
            // index. For example, favorites [A, B] with counts [5, 0] give A with 5 players and B
            // with 0.
            List<int> playerCounts = worlds[NetStrings.Count].int32ListValue;
            for (int i = 0; i < StaticPlayer.playerData.FavoriteWorldList.Count; i++)
            {
                BSONObject planet = new BSONObject();
                planet["name"] = StaticPlayer.playerData.FavoriteWorldList[i];
                planet["players"] = playerCounts[i];

                planets.Add(planet);
            }
        }

        // This is called whether or not the reply held counts, so the scroll view is handed the
        // possibly empty array.
        ourMainMenuLogic.InitPlanets(planets.ToArray(), groupPlanets, scrollrectPlanets);

        // The hint depends only on the local favorites list, not on what the reply contained.
        if (StaticPlayer.playerData.FavoriteWorldList.Count < 1)
        {
            botPopup.gameObject.SetActive(true);
            botPopup.SetText($"You can add Worlds here by visiting them and selecting as Favorites from Options -menu");
        }
        else
        {
            botPopup.gameObject.SetActive(false);
        }
    }

    private void LoadFavoriteWorlds()
    {
        // Register with networking for collecting message about favorite worlds
        ControllerHelper.networkClient.actionMainMenuFavoritedWorlds = PopulateFavoriteWorlds;

        // The handler is assigned before the request is sent, replacing any earlier one, so it is
        // in place when the reply arrives.
        OutgoingMessages.MenuFavoriteWorlds();
    }
    #endregion
}
