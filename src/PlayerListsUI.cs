/*
 * Runs the social popup with two tabs, world players and friends, each a PlayerListsTab that the
 * menu switches between by activating one and deactivating the other. A timer in Update, paused
 * while any face coroutine runs, periodically refreshes the current tab, and also the friends tab
 * while the world tab is shown. StartFaceUpdate loads a tab's player faces over several frames; if
 * the menu is inactive, the request is stored and run when the show tween completes. The layout is
 * rescaled in SetupMenu, and running face coroutines are stopped on each visual refresh and on
 * close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Prime31.ZestKit;
using TMPro;

public class PlayerListsUI : BaseMenuUI
{
    public static int visibleFriends = 0;

    #region PlayerListsTab
    /// <summary>
    /// UpdateFaceAtIndex returns whether a face was changed, and only changed faces count against
    /// the per-frame pacing in UpdateFaces. GetNumberOfSlots bounds that loop.
    /// </summary>
    public abstract class PlayerListsTab
    {
        protected bool active;
        public abstract void Refresh();
        public abstract void Activate();
        public abstract void Deactivate();
        public abstract bool UpdateFaceAtIndex(int index);
        public abstract int GetNumberOfSlots();

        protected readonly Color textEnabledColor = new Color(0.227f, 0.125f, 0.051f);
        protected readonly Color textDisabledColor = new Color(0.55f, 0.40f, 0.09f);
    }
    #endregion

    #region PlayerSlot
    public abstract class PlayerSlot
    {
        protected Image    playerFace;
        public abstract string GetPlayerID();
        public abstract string GetPlayerName();

        public abstract bool UpdateFaceSprite();
    }
    #endregion

    public Sprite     slotBgLight;
    public Sprite     slotBgDark;

    public Sprite     tabBgLight;
    public Sprite     tabBgDark;

    public GameObject playerSlotPrefab;
    public GameObject friendSlotPrefab;
    private const int MAX_FRIENDS = 25;

    private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
    /// <summary>
    /// Recomputed from the global scale factor in SetupMenu.
    /// </summary>
    private static Vector3          visibleScale = Vector3.one;

    private ITween<Vector3> playerListsUITween;

    private PlayerListsTab currentTab;
    private FriendsUI friendsUI;
    private WorldPlayerListUI worldPlayersUI;

    private static float scaleFactor = 1.0f;

    private static Image notificationIcon;

    /// <summary>
    /// Static countdown to the next list refresh. It starts at 0, so the first Update that runs
    /// without a face coroutine refreshes at once.
    /// </summary>
    private static float updateTimer = 0.0f;

    //CACHED VARIABLES
    private TextMeshProUGUI headerText;
    private Transform headerBG;
    private RectTransform friendsTabHeader;
    private RectTransform playersTabHeader;
    private Transform icon;
    private Transform closeButton;
    private RectTransform popupBG;
    private RectTransform friendsBG;
    private RectTransform playersBG;
    private RectTransform friendsViewport;
    private RectTransform playersViewport;

    /// <summary>
    /// True while UpdateFaces runs for that tab. These flags block a second coroutine for the same
    /// tab and pause the refresh timer.
    /// </summary>
    private bool updatingWorldPlayersTab = false;
    private bool updatingFriendsTab = false;

    private Coroutine worldPlayersFacesCoroutine;
    private Coroutine friendsFacesCoroutine;

    /// <summary>
    /// Holds a single StartFaceCoroutine call saved while the menu was inactive; ShowCompleted runs
    /// it and then clears it.
    /// </summary>
    private System.Action showCompletedCoroutineAction;

    /// <summary>
    /// Creates both tab objects and caches child objects by path; AdjustHeight uses these cached
    /// references.
    /// </summary>
    protected override void FindOwnComponents()
    {
        friendsUI = new FriendsUI();
        friendsUI.Init(this);

        worldPlayersUI = new WorldPlayerListUI();
        worldPlayersUI.Init(this);

        headerText = this.FindComponent<TextMeshProUGUI>("HeaderText");
        headerBG = this.FindComponent<Transform>("HeaderBG");
        friendsTabHeader = this.FindComponent<RectTransform>("PopupBG/FriendsTabHeaderBG");
        playersTabHeader = this.FindComponent<RectTransform>("PopupBG/PlayersTabHeaderBG");
        icon = this.FindComponent<Transform>("Icon");
        closeButton = this.FindComponent<Transform>("CloseButton");

        popupBG = this.FindComponent<RectTransform>("PopupBG");
        friendsBG = this.FindComponent<RectTransform>("PopupBG/FriendsTab");
        playersBG = this.FindComponent<RectTransform>("PopupBG/PlayersTab");
        friendsViewport = this.FindComponent<RectTransform>("PopupBG/FriendsTab/Viewport");
        playersViewport = this.FindComponent<RectTransform>("PopupBG/PlayersTab/Viewport");
    }

    protected override void SetupMenu(int width, int height)
    {
        scaleFactor = globalScaleFactor;
        visibleScale = new Vector3(scaleFactor,scaleFactor,1);

        // The multiplier is the scale factor plus 0.1, clamped to 0.6–1.0: a factor of 0.4 gives
        // 0.6, 0.75 gives 0.85 and 1.2 gives 1.0. AdjustHeight multiplies the current positions
        // and sizes, so each call scales on top of the previous layout.
        AdjustHeight(Mathf.Clamp(scaleFactor+0.1f, 0.6f, 1.0f));

        transform.localScale = hiddenScale;

        updatingFriendsTab = false;
        updatingWorldPlayersTab = false;
        showCompletedCoroutineAction = null;

        // The menu always starts on the world players tab, with friends deactivated.
        currentTab = worldPlayersUI;

        friendsUI.Deactivate();
        currentTab.Activate();
    }

    /// <summary>
    /// When the countdown expires it resets to listUpdateInterval. While the friends tab is
    /// current, only the friends tab is refreshed; the world tab is not.
    /// </summary>
    private void Update(){

        if(!updatingFriendsTab && !updatingWorldPlayersTab)
        {
            updateTimer -= Time.deltaTime;
        }

        if (updateTimer < 0){
            updateTimer = listUpdateInterval;

            //We only want to update this on the timer, not every time the player changes Tab
            if(currentTab == worldPlayersUI)
                friendsUI.Refresh();

            currentTab.Refresh();
        }
    }

    /// <summary>
    /// Coroutines can only start on an active object, so an inactive menu defers the request to
    /// ShowCompleted. Only the first pending tab is kept, and later requests are dropped until it
    /// has run.
    /// </summary>
    public void StartFaceUpdate(PlayerListsTab tab)
    {
        if(gameObject.activeSelf)
        {
            StartFaceCoroutine(tab);
        }
        else
        {
            if(showCompletedCoroutineAction == null)
            {
                PlayerListsTab lambdaTab = tab;
                showCompletedCoroutineAction = () => { StartFaceCoroutine(lambdaTab); };
            }
        }
    }

    /// <summary>
    /// Skips a tab that already has a running update. The handle is stored so that DoVisualRefresh
    /// and ClosePopup can stop it.
    /// </summary>
    private void StartFaceCoroutine(PlayerListsTab tab)
    {
        bool friendsTab = tab == friendsUI;
        if (friendsTab ? updatingFriendsTab : updatingWorldPlayersTab) return;
        Coroutine routine = StartCoroutine(UpdateFaces(tab));
        if (friendsTab) friendsFacesCoroutine = routine;
        else worldPlayersFacesCoroutine = routine;
    }

    /// <summary>
    /// Pacing follows ConfigData.playerListFacesUpdatedPerFrame. Below 1, it waits 1/value frames
    /// after each changed face, so 0.25 waits 4 frames. At 1 or more, it yields one frame when the
    /// index is a multiple of the value: with 3, it yields after changed faces at indexes 0, 3, 6
    /// and so on. Faces that did not change cost no frames.
    /// </summary>
    IEnumerator UpdateFaces(PlayerListsTab tab)
    {
        // StartCoroutine runs this body up to its first yield immediately, so the flag is already
        // set when StartFaceCoroutine returns.
        if(tab == friendsUI)
        {
            if(updatingFriendsTab) yield break;
            updatingFriendsTab = true;
        }
        else
        {
            if(updatingWorldPlayersTab) yield break;
            updatingWorldPlayersTab = true;
        }

        int totalFaces = tab.GetNumberOfSlots();
        for (int i = 0; i < totalFaces; ++i)
        {
            if(tab.UpdateFaceAtIndex(i))
            {
                if (ConfigData.playerListFacesUpdatedPerFrame < 1.0f)
                {
                    int framesToWait = (int)(1.0f / ConfigData.playerListFacesUpdatedPerFrame);
                    for(int j = 0; j < framesToWait; ++j)
                        yield return null;
                }
                else if (i % ConfigData.playerListFacesUpdatedPerFrame == 0)
                {
                    yield return null;
                }
            }
        }

        // Flags are cleared only when the loop finishes; a stopped coroutine never gets here, so
        // the code that stops one resets its flag by hand.
        if(tab == friendsUI)
        {
            updatingFriendsTab = false;
        }
        else
        {
            updatingWorldPlayersTab = false;
        }
    }

    public static string GetCurrentWorldName()
    {
        return ControllerHelper.worldController.world.worldName;
    }

    /// <summary>
    /// Stops any face coroutine and clears its flag so the Refresh calls below can start new
    /// updates. It also pushes the next timed refresh a full interval away and resets the scale for
    /// the show tween. The friends notification icon is hidden when the menu opens on the friends
    /// tab.
    /// </summary>
    public override void DoVisualRefresh()
    {
        if (updatingFriendsTab)
        {
            StopCoroutine(friendsFacesCoroutine);
            updatingFriendsTab = false;
        }

        if (updatingWorldPlayersTab)
        {
            StopCoroutine(worldPlayersFacesCoroutine);
            updatingWorldPlayersTab = false;
        }

        //We do the world players update first so that the friends sprites updated carry their updated
        //versions over to the next list
        worldPlayersUI.Refresh();
        friendsUI.Refresh();

        updateTimer = listUpdateInterval;

        transform.localScale = hiddenScale;

        if(currentTab == friendsUI)
            FriendsUI.ShowNotificationIcon(false);

    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    /// <summary>
    /// Waits one frame and then shrinks to the hidden scale. The handler gets the instance from the
    /// tween context, and HideCompleted deactivates the object when the tween ends.
    /// </summary>
    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        yield return null;

        System.Action<ITween<Vector3>> DoAfterTween = (tween) =>
        {
            PlayerListsUI thisInstance = (PlayerListsUI)tween.context;
            thisInstance.HideCompleted();
        };
        PopupAnimation(hiddenScale, MenuTweenState.Hidden, false, DoAfterTween);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;

        System.Action<ITween<Vector3>> DoAfterTween = (tween) =>
        {
            PlayerListsUI thisInstance = (PlayerListsUI)tween.context;
            thisInstance.ShowCompleted();
        };
        PopupAnimation(visibleScale, MenuTweenState.Visible, false, DoAfterTween);
    }

    /// <summary>
    /// Same scheme as the other menus: the forced path stops the running tween and snaps the scale
    /// and state. The tween path sets Tweening until the completion handler records the final
    /// state. There is no alpha fade here.
    /// </summary>
    private void PopupAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, System.Action<ITween<Vector3>> doAfterTween)
    {
        if (forced)
        {
            tweenState = newState;

            if (this.playerListsUITween != null)
            {
                this.playerListsUITween.stop(true);
            }

            this.transform.localScale = newLocalScale;
        }
        else
        {
            tweenState = MenuTweenState.Tweening;
            this.playerListsUITween = this.transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements);
            this.playerListsUITween.setContext(this);
            this.playerListsUITween.setCompletionHandler(doAfterTween);
            this.playerListsUITween.start();
        }
    }

    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Now that the object is active, runs and clears any face update deferred by StartFaceUpdate.
    /// </summary>
    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
        if(showCompletedCoroutineAction != null)
        {
            showCompletedCoroutineAction();
            showCompletedCoroutineAction = null;
        }
    }

    /// <summary>
    /// Scales the y positions of the header, icon and close button, and the popup height, by the
    /// multiplier; a popup 1000 high becomes 800 at 0.8. Tab backgrounds are scaled and then lose
    /// their header's height, and each header is placed 10 units below the top of its tab.
    /// Viewports subtract their layout group's top padding before scaling.
    /// </summary>
    private void AdjustHeight(float scaleMultiplier)
    {
        headerText.transform.localPosition= new Vector3(headerText.transform.localPosition.x, headerText.transform.localPosition.y *scaleMultiplier, headerText.transform.localPosition.z);
        headerBG.localPosition = new Vector3(headerBG.localPosition.x, headerBG.localPosition.y * scaleMultiplier, headerBG.localPosition.z);
        icon.localPosition = new Vector3(icon.localPosition.x, icon.localPosition.y * scaleMultiplier, icon.localPosition.z);
        closeButton.localPosition = new Vector3(closeButton.localPosition.x, closeButton.localPosition.y * scaleMultiplier, closeButton.localPosition.z);

        popupBG.sizeDelta = new Vector2(popupBG.sizeDelta.x, popupBG.sizeDelta.y * scaleMultiplier);
        friendsBG.sizeDelta = new Vector2(friendsBG.sizeDelta.x, (friendsBG.sizeDelta.y * scaleMultiplier) - friendsTabHeader.sizeDelta.y);
        playersBG.sizeDelta= new Vector2(playersBG.sizeDelta.x, (playersBG.sizeDelta.y * scaleMultiplier) - playersTabHeader.sizeDelta.y);

        friendsTabHeader.anchoredPosition = new Vector3(friendsTabHeader.localPosition.x, friendsBG.sizeDelta.y + friendsBG.anchoredPosition.y - 10, friendsTabHeader.localPosition.z);
        playersTabHeader.anchoredPosition = new Vector3(playersTabHeader.localPosition.x, playersBG.sizeDelta.y + playersBG.anchoredPosition.y - 10, playersTabHeader.localPosition.z);

        friendsViewport.sizeDelta = new Vector2(friendsViewport.sizeDelta.x, (friendsViewport.sizeDelta.y - friendsViewport.GetComponentInChildren<VerticalLayoutGroup>().padding.top) * scaleMultiplier );
        playersViewport.sizeDelta = new Vector2(playersViewport.sizeDelta.x, (playersViewport.sizeDelta.y - playersViewport.GetComponentInChildren<VerticalLayoutGroup>().padding.top) * scaleMultiplier);
    }

    /// <summary>
    /// Static reset that forwards to both tab types, so it needs no menu instance.
    /// </summary>
    public static void ClearValues()
    {
        FriendsUI.ClearValues();
        WorldPlayerListUI.ClearValues();
    }

    /// <summary>
    /// Stops running face coroutines and clears their flags before toggling the menu off.
    /// </summary>
    private void ClosePopup()
    {
        if (updatingFriendsTab)
        {
            StopCoroutine(friendsFacesCoroutine);
            updatingFriendsTab = false;
        }

        if (updatingWorldPlayersTab)
        {
            StopCoroutine(worldPlayersFacesCoroutine);
            updatingWorldPlayersTab = false;
        }

        ControllerHelper.rootUI.OnOrOffMenu(typeof(PlayerListsUI));
    }

    /// <summary>
    /// The other tab is deactivated and its background hidden before the new tab is activated and
    /// refreshed. This refresh leaves the timer untouched.
    /// </summary>
    public void FriendsTabClicked()
    {
        currentTab = friendsUI;

        worldPlayersUI.Deactivate();
        playersBG.gameObject.SetActive (false);

        friendsUI.Activate();
        friendsBG.gameObject.SetActive(true);
        friendsUI.Refresh();
    }

    /// <summary>
    /// Mirrors FriendsTabClicked; again the refresh does not reset the timer.
    /// </summary>
    public void WorldPlayersTabClicked()
    {
        currentTab = worldPlayersUI;

        friendsUI.Deactivate();
        friendsBG.gameObject.SetActive (false);

        worldPlayersUI.Activate();
        playersBG.gameObject.SetActive(true);
        currentTab.Refresh();
    }

    public void ShowOwnStatusClicked()
    {
        friendsUI.ToggleOwnOnlineStatus();
    }

    public void ShowOwnLocationClicked()
    {
        friendsUI.ToggleOwnLocation();
    }

    public void ShowOfflineFriendsClicked()
    {
        friendsUI.ShowOfflineFriends();
    }

    /// <summary>
    /// Closes whatever menu is on top, with no top-menu check.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        CloseClicked();
    }

    public void CloseClicked()
    {
        ControllerHelper.audioManager.PlayButtonClick();
        ClosePopup();
    }
}
