/*
 * Runs a popup in which the owner of a world lock picks players in the world to kick or ban.
 * Static fields hold the lock, map point and caller menu, which SetBanKickUIValues sets before the
 * menu opens, plus the pending kick and ban id lists. DoVisualRefresh resets the toggles, selects
 * the kick tab and builds the scroll list. Update rebuilds the list every listUpdateInterval while
 * the menu is visible and closes it when ShouldCloseMenuByPlayerValues says so. PopulateScrollList
 * reuses or clones rows and then starts a coroutine that loads player faces over several frames.
 * Accept sends ban-and-kick messages and then kick messages, and then clears the static state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Prime31.ZestKit;

/// <summary>
/// The UI which is opened when the owner of a world lock wants to kick or ban players from the world.
/// </summary>
public class LockBanKickUI : BaseMenuUI
{
    #region Private and Protected Variables

    /// <summary>
    /// Tab background sprites: the selected tab gets the light one and the other tab the dark one,
    /// swapped by KickTabClicked and BanTabClicked.
    /// </summary>
    public Sprite tabBgLight;
    public Sprite tabBgDark;

    /// <summary>
    /// Title colours for the selected tab (enabled) and the unselected tab (disabled).
    /// </summary>
    private readonly Color textEnabledColor = new Color( 0.227f, 0.125f, 0.051f );
    private readonly Color textDisabledColor = new Color( 0.55f, 0.4f, 0.09f );

    /// <summary>
    /// Localized header and button texts, filled in SetupMenu. DoVisualRefresh uses topic as a
    /// format string and passes it the block type name.
    /// </summary>
    private static string topic = string.Empty;
    private static string positive = string.Empty;
    private static string negative = string.Empty;

    private static int screenWidth = 0;
    private static int screenHeight = 0;

    /// <summary>
    /// Context from SetBanKickUIValues, kept static and shared by every instance. ClosePopup resets
    /// callerMenu, and ClearStaticDataAfterButtonPress resets currentLockWorld.
    /// </summary>
    private static BaseMenuUI callerMenu = null;
    private static ILockWorld currentLockWorld = null;
    private static World.BlockType currentLockType = World.BlockType.None;
    private static BasicTypes.Vector2i currentMapPoint;

    /// <summary>
    /// visibleScale is derived from the global scale factor in SetupMenu. hiddenScale is the tween
    /// target when hiding and the start scale set in DoVisualRefresh.
    /// </summary>
    private static Vector3 visibleScale = Vector3.one;
    private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;

    /// <summary>
    /// Counts down to the next list rebuild in Update. It does not advance while a face pass is
    /// running.
    /// </summary>
    private static float updateTimer = 0f;

    /// <summary>
    /// Pending actions, stored as player ids. Queuing a ban also queues a kick for the same id, so
    /// on Accept a banned player gets both a ban-and-kick message and a kick message.
    /// </summary>
    private static List<string> playersToBan = new List<string>();
    private static List<string> playersToKick = new List<string>();

    private Button positiveButton;
    private Button negativeButton;
    private Button kickBanAllButton;
    private RectTransform checkBoxBGKickBanAll;
    private RectTransform checkBoxKickBanAll;
    private TextMeshProUGUI textKickBanAll;
    private RectTransform popupBG;
    private Transform headerBG;
    private RectTransform bodyBG;
    private Transform wrenchIcon;
    private TextMeshProUGUI topicText;
    private TextMeshProUGUI positiveText;
    private TextMeshProUGUI negativeText;
    private Image kickTab;
    private Image banTab;
    private TextMeshProUGUI kickTabText;
    private TextMeshProUGUI banTabText;
    /// <summary>
    /// kickTabActive decides which list the row checkboxes show. kickAllActive and banAllActive are
    /// the states of the shared "all" toggle on each tab.
    /// </summary>
    private bool kickTabActive;
    private bool kickAllActive;
    private bool banAllActive;
    /// <summary>
    /// Template row that is cloned for each entry. The code treats sibling index 0 as the template
    /// and puts rows from index 1 on. The template stays inactive except while PopulateScrollList
    /// runs.
    /// </summary>
    private GameObject cloneableScrollElement;
    private UISpriteStorage uiSpriteStorage;

    private float basicScaleFactor;
    private ITween<Vector3> itemLockBanUITween;
    /// <summary>
    /// Players in the world without lock rights, sorted by name, with admins and moderators
    /// removed. It is rebuilt on every PopulateScrollList and is the target set of the "all"
    /// toggles.
    /// </summary>
    private static List<PlayerIdName> playersInTheWorldWithNoRightsIdName;
    /// <summary>
    /// Face update waiting to start once the object is active. ShowCompleted runs it once and then
    /// clears it.
    /// </summary>
    private System.Action showCompletedCoroutineAction;

    /// <summary>
    /// Every filled row gets this name. ClearScrollList, UpdateFaces and the tab handlers find rows
    /// by this prefix, and the template's own name does not start with it.
    /// </summary>
    private readonly static string elementName = "Element";
    /// <summary>
    /// updatingFaces stops a second face coroutine from starting. faceUpdateCoroutine is the handle
    /// used to stop the running one.
    /// </summary>
    private bool updatingFaces;
    private Coroutine faceUpdateCoroutine;

    #endregion

    // ====================================================
    #region Public Methods

    private void Update()
    {
        // The timer is frozen during a face pass, so the list is not rebuilt under a pass that is
        // still walking the rows.
        if (!updatingFaces)
        {
            updateTimer -= Time.deltaTime;
        }

        // When the timer runs out it is reset, and the list is rebuilt only if the menu is fully
        // visible, not while it is tweening or hidden.
        if (updateTimer < 0)
        {
            updateTimer = listUpdateInterval;

            if (tweenState == MenuTweenState.Visible)
            {
                PopulateScrollList();
            }
        }

        // This check runs every frame, independent of the timer. It closes the menu the same way
        // Cancel does, which drops all pending selections.
        if (ShouldCloseMenuByPlayerValues( currentMapPoint ))
        {
            CloseByNegative();
        }
    }

    /// <summary>
    /// Updates the face images of the players in the list, spread over several frames.
    /// </summary>
    private IEnumerator UpdateFaces()
    {
        // A second call while a pass runs ends at once and does not queue anything.
        if (updatingFaces)
        {
            yield break;
        }

        updatingFaces = true;

        // Rows are siblings of the template under the scroll content.
        Transform scrollElementsParent = cloneableScrollElement.transform.parent;

        List<PlayerIdName> playerIdNameList = new List<PlayerIdName>();
        // The candidates are the local player first, then the other network players. Rows are
        // matched to them by displayed name, ignoring case.
        playerIdNameList.Add( new PlayerIdName( StaticPlayer.playerData.playerId, StaticPlayer.theRealPlayername ) );
        playerIdNameList.AddRange( NetworkPlayers.GetPlayerIdAndNameOfOtherPlayers() );

        // Starts at 1 to skip the template at sibling index 0.
        for (int i = 1; i < scrollElementsParent.childCount; i++)
        {
            Transform tempChild = scrollElementsParent.GetChild( i );
            if (tempChild == null)
            {
                continue;
            }

            // Only rows that UpdateScrollElementData has named are handled.
            if (tempChild.name.StartsWith( elementName ))
            {
                string playerName = tempChild.Find( "Name" ).GetComponent<TextMeshProUGUI>().text;

                PlayerIdName ownplayerIdName = null;
                // The search starts at i modulo the candidate count and wraps around, so rows in
                // the same order as the candidates match on the first try. Example: with 3
                // candidates, row 4 tries indexes 1, 2 and 0.
                int playerCountSafety = i % playerIdNameList.Count;
                for (int j = 0; j < playerIdNameList.Count; j++)
                {
                    if (playerIdNameList[playerCountSafety].playerName.Equals( playerName, System.StringComparison.OrdinalIgnoreCase ))
                    {
                        ownplayerIdName = playerIdNameList[playerCountSafety];
                        break;
                    }

                    playerCountSafety = (playerCountSafety + 1) % playerIdNameList.Count;
                }

                // When no candidate matches, the row's face is left as it is. This continue, like
                // the one above, also skips the frame pacing at the end of the loop.
                if(ownplayerIdName == null)
                {
                    continue;
                }

                // The local player's own data is used for their row; any other player's data comes
                // from NetworkPlayers and may be null.
                PlayerData localPlayerToFindHeadImageFor = ownplayerIdName.playerId.Equals( StaticPlayer.playerData.playerId ) ? StaticPlayer.playerData : NetworkPlayers.GetNetworkPlayerData( ownplayerIdName.playerId );

                if (localPlayerToFindHeadImageFor != null)
                {
                    ControllerHelper.playerRenderingForHeadImage.Activate( localPlayerToFindHeadImageFor, tempChild.Find( "PlayerFace" ).GetComponent<Image>() );
                }
            }

            // Update faces on a per frame count, instead of every update.
            if (ConfigData.playerListFacesUpdatedPerFrame < 1f)
            {
                // A rate below 1 means one face every several frames. Example: 0.25 gives
                // (int)(1/0.25) = 4 frames of waiting after each row.
                int framesToWait = (int)(1f / ConfigData.playerListFacesUpdatedPerFrame);
                for (int i1 = 0; i1 < framesToWait; i1++)
                {
                    yield return null;
                }
            }
            else if (i % ConfigData.playerListFacesUpdatedPerFrame == 0)
            {
                yield return null;
            }
        }

        // Only reached when the loop finishes. Callers that stop the coroutine early reset the
        // flag themselves.
        updatingFaces = false;
    }

    /// <summary>
    /// Unity cannot start a coroutine on an inactive object, so the start is deferred to
    /// ShowCompleted. Only the first deferred request is kept.
    /// </summary>
    public void StartFaceUpdate()
    {
        if (gameObject.activeSelf)
        {
            if (!updatingFaces)
            {
                faceUpdateCoroutine = StartCoroutine( UpdateFaces() );
            }
        }
        else if (showCompletedCoroutineAction == null)
        {
            showCompletedCoroutineAction = () => { if (!updatingFaces) { faceUpdateCoroutine = StartCoroutine( UpdateFaces() ); } };
        }
    }

    #endregion

    // ====================================================
    #region Protected Methods

    /// <summary>
    /// Sets up the menu the first time.
    /// </summary>
    protected override void SetupMenu( int width, int height )
    {
        // Screen size and scale come from the menu system. Example: a scale factor of 0.4 clamps
        // to a height multiplier of 0.6, and 0.95 gives 1.05, which clamps to 1.
        screenWidth = width;
        screenHeight = height;
        basicScaleFactor = globalScaleFactor;
        visibleScale = new Vector3( basicScaleFactor, basicScaleFactor, 1f );
        // AdjustHeight multiplies the current sizes and positions, so each further call would
        // shrink the layout again. It also reads the references set in FindOwnComponents.
        AdjustHeight( Mathf.Clamp( basicScaleFactor + 0.1f, 0.6f, 1f ) );

        topic = TextManager.GetText( "Kick / Ban" );
        positive = TextManager.GetText( "Accept" );
        negative = TextManager.GetText( "Cancel" );

        // Starts with no face pass running or deferred.
        updatingFaces = false;
        showCompletedCoroutineAction = null;
    }

    public override void DoVisualRefresh()
    {
        // A running face pass is stopped before the rebuild. The flag is cleared here because the
        // stopped coroutine never reaches its own reset.
        if (updatingFaces)
        {
            StopCoroutine( faceUpdateCoroutine );
            updatingFaces = false;
        }

        // Both "all" toggles start off. The pending kick and ban lists are not touched here; they
        // are cleared when the popup closes.
        kickAllActive = false;
        banAllActive = false;
        KickTabClicked();
        // Starts at the hidden scale, so the show tween grows from there.
        transform.localScale = hiddenScale;
        // The lock's block type name goes into the localized header text.
        topicText.text = string.Format( topic, TextManager.GetBlockTypeName( currentLockType ) );
        positiveText.text = positive;
        negativeText.text = negative;
        // The timer is restarted because the list is rebuilt right below.
        updateTimer = listUpdateInterval;

        PopulateScrollList();
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    public override int GetBlackVeilLayer()
    {
        return 1;
    }

    public override void SetPlayerMenuStatusIcon( bool iconOn )
    {
        // Don't show a menu for this
    }

    #endregion

    // ====================================================
    #region Public Static Methods

    /// <summary>
    /// Call this before calling OnOrOffMenu etc.
    /// </summary>
    /// <param name="worldLock"></param>
    /// <param name="mapPoint"></param>
    /// <param name="caller"></param>
    public static void SetBanKickUIValues( ILockWorld worldLock, BasicTypes.Vector2i mapPoint, BaseMenuUI caller )
    {
        // The block type is set to LockWorld whatever worldLock is passed.
        callerMenu = caller;
        currentMapPoint = mapPoint;
        currentLockWorld = worldLock;
        currentLockType = World.BlockType.LockWorld;
    }

    #endregion

    // ====================================================
    #region Private Methods

    private void ClosePopup()
    {
        // The face pass is stopped first, since the rows it walks are destroyed below.
        if (updatingFaces)
        {
            StopCoroutine( faceUpdateCoroutine );
            updatingFaces = false;
        }

        // Hands the menu change to the root UI before the rows are torn down.
        ControllerHelper.rootUI.OnOrOffMenu( typeof( LockBanKickUI ) );
        // Destroys every row, so the next opening rebuilds them from the template.
        ClearScrollList();

        // Resets the "all" checkbox to its off sprite for the next opening.
        checkBoxKickBanAll.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon( false );

        // If the layer 1 veil is not showing, the veil is shown again at the caller's sibling
        // index on layer 0, which leaves the caller menu in front of it.
        if (callerMenu != null && ControllerHelper.rootUI.blackVeilTweenStates[GetBlackVeilLayer()] != RootUI.BlackVeilTweenState.Showing)
        {
            ControllerHelper.rootUI.ShowBlackVeil( true, callerMenu.transform.GetSiblingIndex(), 0 );
        } // Else This window is shown under the caller window

        callerMenu = null;
    }

    /// <summary>
    /// This function sets all the references to prefabs, like buttons and text
    /// Make sure you set the slected/default interactable component in EventSystem for buttons to work
    /// </summary>
    protected override void FindOwnComponents()
    {
        // Looks up the button, checkbox and label references used by AdjustHeight, the tab
        // handlers and the row updates.
        positiveButton = FindComponent<Button>( "PositiveButton" );
        negativeButton = FindComponent<Button>( "NegativeButton" );
        kickBanAllButton = FindComponent<Button>( "ButtonKickBanAll" );
        checkBoxBGKickBanAll = FindComponent<RectTransform>( "CheckBoxBGKickBanAll" );
        checkBoxKickBanAll = FindComponent<RectTransform>( "CheckBoxKickBanAll" );
        textKickBanAll = FindComponent<TextMeshProUGUI>( "TextKickBanAll" );

        topicText = FindComponent<TextMeshProUGUI>( "HeaderText" );
        positiveText = FindComponent<TextMeshProUGUI>( "PositiveText" );
        negativeText = FindComponent<TextMeshProUGUI>( "NegativeText" );

        // The template is found by its full path under the viewport content. Its parent is where
        // every row lives.
        cloneableScrollElement = FindGameObject( "PopupBG/BodyBG/Viewport/Content/CloneableElement" );

        popupBG = FindComponent<RectTransform>( "PopupBG" );
        headerBG = FindComponent<Transform>( "HeaderBG" );
        bodyBG = FindComponent<RectTransform>( "PopupBG/BodyBG" );
        wrenchIcon = FindComponent<Transform>( "WrenchIcon" );
        kickTab = FindComponent<Image>( "PopupBG/KickHeaderBG" );
        banTab = FindComponent<Image>( "PopupBG/BanHeaderBG" );
        kickTabText = FindComponent<TextMeshProUGUI>( "PopupBG/KickHeaderBG/KickTitle" );
        banTabText = FindComponent<TextMeshProUGUI>( "PopupBG/BanHeaderBG/BanTitle" );

        uiSpriteStorage = ControllerHelper.uiSpriteStorage;
        // The "all" checkbox starts in the off state.
        checkBoxKickBanAll.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon( false );
    }

    /// <summary>
    /// Scales vertical sizes and y positions by scaleMultiplier and keeps x and z. The body also
    /// loses one tab height, and both tabs sit 10 units below the body's top. Example: a body 500
    /// high with a multiplier of 0.8 and 40-high tabs becomes 360.
    /// </summary>
    private void AdjustHeight( float scaleMultiplier )
    {
        popupBG.sizeDelta = new Vector2( popupBG.sizeDelta.x, popupBG.sizeDelta.y * scaleMultiplier );
        headerBG.transform.localPosition = new Vector3( headerBG.transform.localPosition.x, headerBG.transform.localPosition.y * scaleMultiplier, headerBG.transform.localPosition.z );
        bodyBG.sizeDelta = new Vector2( bodyBG.sizeDelta.x, bodyBG.sizeDelta.y * scaleMultiplier - kickTab.rectTransform.sizeDelta.y );
        kickTab.rectTransform.anchoredPosition = new Vector3( kickTab.rectTransform.localPosition.x, bodyBG.sizeDelta.y + bodyBG.anchoredPosition.y - 10, kickTab.rectTransform.localPosition.z );
        banTab.rectTransform.anchoredPosition = new Vector3( banTab.rectTransform.localPosition.x, bodyBG.sizeDelta.y + bodyBG.anchoredPosition.y - 10, banTab.rectTransform.localPosition.z );
        wrenchIcon.localPosition = new Vector3( wrenchIcon.localPosition.x, wrenchIcon.localPosition.y * scaleMultiplier, wrenchIcon.localPosition.z );

        // Buttons, checkboxes and labels move in y only, in proportion to the popup height.
        positiveButton.transform.localPosition = new Vector3( positiveButton.transform.localPosition.x, positiveButton.transform.localPosition.y * scaleMultiplier, positiveButton.transform.localPosition.z );
        negativeButton.transform.localPosition = new Vector3( negativeButton.transform.localPosition.x, negativeButton.transform.localPosition.y * scaleMultiplier, negativeButton.transform.localPosition.z );
        kickBanAllButton.transform.localPosition = new Vector3( kickBanAllButton.transform.localPosition.x, kickBanAllButton.transform.localPosition.y * scaleMultiplier, kickBanAllButton.transform.localPosition.z );
        checkBoxBGKickBanAll.transform.localPosition = new Vector3( checkBoxBGKickBanAll.transform.localPosition.x, checkBoxBGKickBanAll.transform.localPosition.y * scaleMultiplier, checkBoxBGKickBanAll.transform.localPosition.z );
        checkBoxKickBanAll.transform.localPosition = new Vector3( checkBoxKickBanAll.transform.localPosition.x, checkBoxKickBanAll.transform.localPosition.y * scaleMultiplier, checkBoxKickBanAll.transform.localPosition.z );
        textKickBanAll.transform.localPosition = new Vector3( textKickBanAll.transform.localPosition.x, textKickBanAll.transform.localPosition.y * scaleMultiplier, textKickBanAll.transform.localPosition.z );

        topicText.transform.localPosition = new Vector3( topicText.transform.localPosition.x, topicText.transform.localPosition.y * scaleMultiplier, topicText.transform.localPosition.z );
        positiveText.transform.localPosition = new Vector3( positiveText.transform.localPosition.x, positiveText.transform.localPosition.y * scaleMultiplier, positiveText.transform.localPosition.z );
        negativeText.transform.localPosition = new Vector3( negativeText.transform.localPosition.x, negativeText.transform.localPosition.y * scaleMultiplier, negativeText.transform.localPosition.z );
    }

    private void PopulateScrollList()
    {
        // When the template is missing, no rows are built, but the face update below still starts.
        if (cloneableScrollElement != null)
        {
            // The template is activated while cloning so that the clones start active. It is
            // hidden again at the end.
            cloneableScrollElement.SetActive( true );
            Transform parent = cloneableScrollElement.transform.parent;

            int childIndex = 1;

            GameObject scrollElement1 = null;
            // The owner row always sits at sibling index 1. It is cloned only when the template is
            // the only child.
            if (cloneableScrollElement.transform.parent.childCount < 2)
            {
                scrollElement1 = Instantiate<GameObject>( cloneableScrollElement );
                scrollElement1.transform.SetParent( parent );
                scrollElement1.transform.localScale = cloneableScrollElement.transform.localScale;
            }
            else
            {
                scrollElement1 = cloneableScrollElement.transform.parent.GetChild( childIndex ).gameObject;
            }

            // Owner row: an empty id combined with the local player's name. It is flagged as owner
            // and as having rights, so it has no checkbox.
            UpdateScrollElementData( scrollElement1.transform, PlayerIdNameHelper.CombineIdAndName( string.Empty, StaticPlayer.playerName ), true, true, false, false, childIndex );
            childIndex++;

            List<string> playerIdNameList = new List<string>();
            // Without a lock the rights list is empty, so only the owner row and the players
            // without rights appear.
            if (currentLockWorld != null)
            {
                playerIdNameList = currentLockWorld.GetPlayersWhoHaveAccessToLock();
            }

            // Every rights holder's id is collected, even for players who are not in the world, so
            // that none of them lands in the third section.
            HashSet<string> playersWhoHaveRights = new HashSet<string>();
            for (int i = 0; i < playerIdNameList.Count; i++)
            {
                string playerId = PlayerIdNameHelper.GetPlayerIdFromCombined( playerIdNameList[i] );

                if (!playersWhoHaveRights.Contains( playerId ))
                {
                    playersWhoHaveRights.Add( playerId );
                }

                // Only rights holders who are present in the world get a row.
                bool isInWorld = NetworkPlayers.IsPlayerInWorld( playerId );

                if (isInWorld)
                {
                    GameObject scrollElement2 = null;
                    // childCount - 1 is the number of rows beyond the template. A row is cloned
                    // when none exists at childIndex; otherwise the existing one is reused and
                    // shown.
                    if (parent.childCount - 1 < childIndex)
                    {
                        scrollElement2 = Instantiate<GameObject>( cloneableScrollElement );
                        scrollElement2.transform.SetParent( parent );
                        scrollElement2.transform.localScale = cloneableScrollElement.transform.localScale;
                    }
                    else
                    {
                        scrollElement2 = parent.GetChild( childIndex ).gameObject;
                        scrollElement2.SetActive( true );
                    }

                    UpdateScrollElementData( scrollElement2.transform, playerIdNameList[i], false, true, false, false, childIndex );
                    childIndex++;
                }
            }

            // The remaining players without rights, sorted by name using string.CompareTo.
            playersInTheWorldWithNoRightsIdName = NetworkPlayers.GetPlayerIdAndNameOfOtherPlayers( playersWhoHaveRights );
            playersInTheWorldWithNoRightsIdName.Sort( (x, y) => x.playerName.CompareTo( y.playerName ) );

            // Hides rows left over from an earlier, longer list. Example: with childIndex 3, 2
            // players left and 7 children, i runs 4 and 5, so children 5 and 6 are hidden.
            if (parent.childCount > childIndex + playersInTheWorldWithNoRightsIdName.Count)
            {
                for (int i = childIndex + playersInTheWorldWithNoRightsIdName.Count - 1; i < parent.childCount - 1; i++)
                {
                    // disable unused ones
                    parent.GetChild( i + 1 ).gameObject.SetActive( false );
                }
            }

            bool isAdmin = false;
            bool isMod = false;
            // Admins and moderators are removed from the list, so the "all" toggles skip them, but
            // they still get a labelled row. The i-- keeps the loop on the next entry after a
            // removal.
            for (int i = 0; i < playersInTheWorldWithNoRightsIdName.Count; i++)
            {
                // The combined id and name is taken before any removal, so the row still shows the
                // removed admin or moderator.
                string idAndNameCombined = PlayerIdNameHelper.CombineIdAndName( playersInTheWorldWithNoRightsIdName[i].playerId, playersInTheWorldWithNoRightsIdName[i].playerName );
                GameObject scrollElement3 = null;
                
                if (parent.childCount - 1 < childIndex)
                {
                    scrollElement3 = Instantiate<GameObject>( cloneableScrollElement );
                    scrollElement3.transform.SetParent( parent );
                    scrollElement3.transform.localScale = cloneableScrollElement.transform.localScale;
                }
                else
                {
                    scrollElement3 = parent.GetChild( childIndex ).gameObject;
                    scrollElement3.SetActive( true );
                }

                // Cant ban instance admins
                PlayerData.AdminStatus adminStatus = NetworkPlayers.GetNetworkPlayerData( playersInTheWorldWithNoRightsIdName[i].playerId ).playerAdminStatus;
                if (adminStatus == PlayerData.AdminStatus.AdminStatus_Admin || adminStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
                {
                    playersInTheWorldWithNoRightsIdName.Remove( playersInTheWorldWithNoRightsIdName[i] );
                    i--;

                    if (adminStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
                    {
                        isMod = true;
                    }
                    else
                    {
                        isAdmin = true;
                    }
                }

                UpdateScrollElementData( scrollElement3.transform, idAndNameCombined, false, false, isAdmin, isMod, childIndex );
                childIndex++;

                // The flags are reset so they apply only to the row just written.
                isAdmin = false;
                isMod = false;
            }

            // The template is hidden again so it never shows as a row.
            cloneableScrollElement.SetActive( false );
        }

        // Faces are refreshed after every rebuild.
        StartFaceUpdate();
    }

    /// <summary>
    /// Fills one row. Index 0 of the split is the player id and index 1 is the name. childIndex
    /// picks the alternating background.
    /// </summary>
    private void UpdateScrollElementData( Transform elementParent, string playerIdAndName, bool isOwner, bool hasRights, bool isAdmin, bool isMod, int childIndex )
    {
        string[] playerIdName = PlayerIdNameHelper.SplitCombined( playerIdAndName );

        // The first Button under the row, including inactive ones, is taken as the row's kick/ban
        // button.
        Transform kickBanButton = elementParent.GetComponentInChildren<Button>( true ).transform;

        GameObject ownerText = elementParent.Find( "Owner" ).gameObject;
        TextMeshProUGUI adminText = ownerText.GetComponent<TextMeshProUGUI>();
        // Owner, rights, admin and moderator rows get no checkbox, only a label. Later checks
        // overwrite earlier ones, so moderator wins over admin and admin over rights. An owner row
        // keeps the template's "Owner" text.
        if (isOwner || hasRights || isAdmin || isMod)
        {
            kickBanButton.gameObject.SetActive( false );
            elementParent.Find( "TextKickBan" ).gameObject.SetActive( false );

            elementParent.Find( "CheckBoxBGKickBan" ).gameObject.SetActive( false );
            elementParent.Find( "CheckBoxKickBan" ).gameObject.SetActive( false );

            if (!isOwner && hasRights)
            {
                adminText.text = TextManager.GetText( "(rights)" );
            }

            if (isAdmin)
            {
                adminText.text = TextManager.GetText( "(admin)" );
            }

            if (isMod)
            {
                adminText.text = TextManager.GetText( "(mod)" );
            }
        }
        else
        {
            // A selectable row gets its button, label and checkbox back, since a reused row may
            // have had them hidden.
            kickBanButton.gameObject.SetActive( true );
            elementParent.Find( "TextKickBan" ).gameObject.SetActive( true );
            elementParent.Find( "CheckBoxBGKickBan" ).gameObject.SetActive( true );
            elementParent.Find( "CheckBoxKickBan" ).gameObject.SetActive( true );

            string playerId = playerIdName[0];

            // While an "all" toggle is on, players who newly appear are queued on each rebuild.
            // Ban-all queues a kick as well as a ban.
            if (banAllActive)
            {
                if (!playersToBan.Contains( playerId ))
                {
                    playersToBan.Add( playerId );
                    playersToKick.Add( playerId ); 
                }
            }
            else if (kickAllActive)
            {
                if (!playersToKick.Contains( playerId ))
                {
                    playersToKick.Add( playerId );
                }
            }

            // The checkbox shows membership in the list of the tab that is currently selected.
            bool isOn = kickTabActive ? playersToKick.Contains( playerId ) : playersToBan.Contains( playerId );

            SwapKickBanButtonToOnOrOff( kickBanButton.gameObject, isOn );

            // The button name carries the combined id and name after a space. The row click
            // handlers split it on ' ' and take part 1, and the "all" toggle finds buttons by this
            // exact name.
            kickBanButton.name = "ButtonKickBan " + playerIdAndName;
            elementParent.Find( "TextKickBan" ).GetComponent<TextMeshProUGUI>().text = kickTabActive ? TextManager.GetText( "Kick" ) : TextManager.GetText( "Ban" );

            // Selectable rows hide the label used for owner, rights and admin text.
            ownerText.SetActive( false );
        }
        elementParent.Find( "Name" ).GetComponent<TextMeshProUGUI>().text = playerIdName[1];

        if(uiSpriteStorage != null)
        {
            // Backgrounds alternate by sibling index: odd indexes pass true and even indexes pass
            // false.
            elementParent.Find( "BG" ).GetComponent<Image>().sprite = uiSpriteStorage.GetScrollElementsBG( childIndex % 2 == 0 ? false : true );
        }

        // Naming the row marks it for the prefix lookups in the other methods.
        elementParent.name = elementName;
    }

    private void ClearScrollList()
    {
        // childCount is read once. Destroy only takes effect at the end of the frame, so the
        // sibling indexes stay valid during the loop.
        Transform parent = cloneableScrollElement.transform.parent;
        int childCount = parent.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Transform child = parent.GetChild( i );
            if (child.name.StartsWith( elementName ))
            {
                Destroy( child.gameObject );
            }
        }
    }

    /// <summary>
    /// Closes first and then sends, for each queued ban, a ban-and-kick message, followed by a kick
    /// message for each queued kick. Nothing is sent without a lock.
    /// </summary>
    public void PositiveButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();
        ClosePopup();

        if(currentLockWorld != null)
        {
            for (int i = 0; i < playersToBan.Count; i++)
            {
                OutgoingMessages.BanAndKickPlayer( playersToBan[i] );
            }

            for (int i = 0; i < playersToKick.Count; i++)
            {
                OutgoingMessages.KickPlayer( playersToKick[i] );
            }
        }

        // Pending lists and the lock are cleared whether or not anything was sent.
        ClearStaticDataAfterButtonPress();
    }

    public void NegativeButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();
        CloseByNegative();
    }

    /// <summary>
    /// Closing this way discards every pending selection.
    /// </summary>
    private void CloseByNegative()
    {
        ClosePopup();
        ClearStaticDataAfterButtonPress();
    }

    /// <summary>
    /// callerMenu is reset in ClosePopup, so only the lock and the lists are cleared here.
    /// </summary>
    private void ClearStaticDataAfterButtonPress()
    {
        currentLockWorld = null;
        playersToBan.Clear();
        playersToKick.Clear();
    }

    public override void HardwareBackButtonPressed()
    {
        // The back button behaves like Cancel.
        NegativeButtonClicked();
    }

    public void KickTabClicked()
    {
        // The inactive tab goes just below the body and the active one just above it, so only the
        // selected tab is drawn over the body's edge.
        kickTabActive = true;
        kickTab.sprite = tabBgLight;
        banTab.sprite = tabBgDark;
        kickTabText.color = textEnabledColor;
        banTabText.color = textDisabledColor;
        banTab.transform.SetSiblingIndex( bodyBG.GetSiblingIndex() - 1 );
        // Moving kickTab to the body's index when it sits below places it right after the body,
        // because removing it first shifts the body down by one.
        if (bodyBG.GetSiblingIndex() > kickTab.transform.GetSiblingIndex())
        {
            kickTab.transform.SetSiblingIndex( bodyBG.GetSiblingIndex() );
        }

        // If we make textKickBan into an GameObject that is cloned and given texts later, then we won't need the below
        Transform parent = cloneableScrollElement.transform.parent;
        int childCount = parent.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Transform child = parent.GetChild( i );
            if (child.name.StartsWith( elementName ))
            {
                child.FindChild( "TextKickBan" ).GetComponent<TextMeshProUGUI>().text = TextManager.GetText("Kick");
            }
        }

        textKickBanAll.text = TextManager.GetText( "Kick All" );

        // The timer is restarted because the list is rebuilt now.
        updateTimer = listUpdateInterval;
        PopulateScrollList();

        // Passing false updates only the "all" checkbox and label for this tab and leaves the row
        // checkboxes alone.
        SwapKickBanAllButtonToOnOrOff( kickAllActive, playersInTheWorldWithNoRightsIdName, false );
    }

    public void BanTabClicked()
    {
        // Mirror of KickTabClicked with the two tabs swapped.
        kickTabActive = false;
        kickTab.sprite = tabBgDark;
        banTab.sprite = tabBgLight;
        banTabText.color = textEnabledColor;
        kickTabText.color = textDisabledColor;
        kickTab.transform.SetSiblingIndex( bodyBG.GetSiblingIndex() - 1 );
        if (bodyBG.GetSiblingIndex() > banTab.transform.GetSiblingIndex())
        {
            banTab.transform.SetSiblingIndex( bodyBG.GetSiblingIndex() );
        }

        // If we make textKickBan into an GameObject that is cloned and given texts later, then we won't need the below
        Transform parent = cloneableScrollElement.transform.parent;
        int childCount = parent.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Transform child = parent.GetChild( i );
            if (child.name.StartsWith( elementName ))
            {
                child.Find( "TextKickBan" ).GetComponent<TextMeshProUGUI>().text = TextManager.GetText("Ban");
            }
        }

        textKickBanAll.text = TextManager.GetText( "Ban All" );

        updateTimer = listUpdateInterval;
        PopulateScrollList();

        // Shows this tab's "all" state without touching the row checkboxes.
        SwapKickBanAllButtonToOnOrOff( banAllActive, playersInTheWorldWithNoRightsIdName, false );
    }

    /// <summary>
    /// Single click hook for every row button, sent to the handler of the selected tab.
    /// </summary>
    public void KickBanButtonClicked( GameObject button )
    {
        if (kickTabActive)
        {
            KickButtonClicked( button );
        }
        else
        {
            BanButtonClicked( button );
        }
    }

    public void BanButtonClicked( GameObject button )
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

        // Gets the player id back from the button name written by UpdateScrollElementData.
        string[] buttonAndPlayer = button.name.Split( ' ' );
        string[] idAndName = PlayerIdNameHelper.SplitCombined( buttonAndPlayer[1] );
        bool isOn = false;

        // Toggle: removing a ban leaves the player's queued kick in place, while adding a ban also
        // queues a kick if none is queued.
        if (playersToBan.Contains( idAndName[0] ))
        {
            playersToBan.Remove( idAndName[0] );
            isOn = true;
        }
        else
        {
            if (!playersToKick.Contains( idAndName[0] ))
            {
                playersToKick.Add( idAndName[0] );
            }
            playersToBan.Add( idAndName[0] );
        }

        // isOn records the old state, so the checkbox is set to the opposite.
        SwapKickBanButtonToOnOrOff( button, !isOn );

        // Any single change turns off the ban-all checkbox and label. The other players it queued
        // stay queued.
        if (banAllActive)
        {
            banAllActive = false;
            SwapKickBanAllButtonToOnOrOff( false, playersInTheWorldWithNoRightsIdName, false );
        }
    }

    public void KickBanAllButtonClicked(GameObject button)
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

        // Kick-all on queues a kick for every eligible player not already in either list. Kick-all
        // off clears both lists and both flags.
        if (kickTabActive) // kick all
        {
            if (!kickAllActive)
            {
                for (int i = 0; i < playersInTheWorldWithNoRightsIdName.Count; i++)
                {
                    if (!playersToBan.Contains( playersInTheWorldWithNoRightsIdName[i].playerId ) && !playersToKick.Contains( playersInTheWorldWithNoRightsIdName[i].playerId ))
                    {
                        playersToKick.Add( playersInTheWorldWithNoRightsIdName[i].playerId );
                    }
                }

                kickAllActive = true;
            }
            else
            {
                playersToKick.Clear();
                playersToBan.Clear();
                banAllActive = false;
                kickAllActive = false;
            }

            // Passing true also updates every visible row checkbox for the listed players.
            SwapKickBanAllButtonToOnOrOff( kickAllActive, playersInTheWorldWithNoRightsIdName, true );
        }
        else // ban all
        {
            // Ban-all on queues both a ban and a kick for each eligible player and also turns
            // kick-all on, so the kick tab shows its toggle as checked.
            if (!banAllActive)
            {
                for (int i = 0; i < playersInTheWorldWithNoRightsIdName.Count; i++)
                {
                    if (!playersToBan.Contains( playersInTheWorldWithNoRightsIdName[i].playerId ))
                    {
                        playersToBan.Add( playersInTheWorldWithNoRightsIdName[i].playerId );
                    }
                    
                    if (!playersToKick.Contains( playersInTheWorldWithNoRightsIdName[i].playerId ))
                    {
                        playersToKick.Add( playersInTheWorldWithNoRightsIdName[i].playerId );
                    }
                }

                kickAllActive = true;
                banAllActive = true;
            }
            else
            {
                // Turning ban-all off clears only the bans; queued kicks and kick-all stay.
                playersToBan.Clear();
                banAllActive = false;
            }

            SwapKickBanAllButtonToOnOrOff( banAllActive, playersInTheWorldWithNoRightsIdName, true );
        }
    }

    public void KickButtonClicked( GameObject button )
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

        string[] buttonAndPlayer = button.name.Split( ' ' );
        string[] idAndName = PlayerIdNameHelper.SplitCombined( buttonAndPlayer[1] );

        // Clicking kick on a banned player removes the ban first and clears ban-all, because a ban
        // implies a kick.
        if (playersToBan.Contains( idAndName[0] ))
        {
            playersToBan.Remove( idAndName[0] );
            banAllActive = false;
        }

        bool isOn = false;

        // Toggle: the kick is removed if it was queued and added if it was not.
        if (playersToKick.Contains( idAndName[0] ))
        {
            playersToKick.Remove( idAndName[0] );
            isOn = true;
        } 
        else
        {
            playersToKick.Add( idAndName[0] );
        }

        // Any single kick change turns off both "all" flags and resets the shared checkbox.
        // Players queued earlier stay queued.
        if (kickAllActive)
        {
            kickAllActive = false;
            banAllActive = false;

            SwapKickBanAllButtonToOnOrOff( false, playersInTheWorldWithNoRightsIdName, false );
        }

        SwapKickBanButtonToOnOrOff( button, !isOn );
    }

    /// <summary>
    /// The row's checkbox is a sibling of its button, under the same row.
    /// </summary>
    private void SwapKickBanButtonToOnOrOff( GameObject button, bool isOn)
    {
        if (uiSpriteStorage != null)
        {
            button.transform.parent.Find( "CheckBoxKickBan" ).GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon( isOn );
        }
    }

    /// <summary>
    /// Sets the shared checkbox and the label for the selected tab. Only with click true does it
    /// also set each listed player's row checkbox.
    /// </summary>
    private void SwapKickBanAllButtonToOnOrOff( bool isOn, List<PlayerIdName> playerIdNameList, bool click = true )
    {
        // Checkbox
        if (uiSpriteStorage != null)
        {
            checkBoxKickBanAll.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon( isOn );
        }

        if (kickTabActive)
        {
            textKickBanAll.text = isOn ? TextManager.GetText( "Kick None" ) : TextManager.GetText( "Kick All" );
        }
        else
        {
            textKickBanAll.text = isOn ? TextManager.GetText( "Ban None" ) : TextManager.GetText( "Ban All" );
        }

        if (click)
        {
            for (int i = 0; i < playerIdNameList.Count; i++)
            {
                string idAndNameCombined = PlayerIdNameHelper.CombineIdAndName( playerIdNameList[i].playerId, playerIdNameList[i].playerName );
                string elementName = "ButtonKickBan " + idAndNameCombined;
                // GameObject.Find searches the scene by name and returns only active objects, so
                // hidden rows are not updated.
                GameObject button = GameObject.Find( elementName );

                if (button != null)
                {
                    SwapKickBanButtonToOnOrOff( button, isOn );
                }
            }
        }
    }

    protected override IEnumerator DoHideAnimation( bool doInstant = false )
    {
        // The tween starts one frame after the coroutine begins.
        yield return null;

        // The tween context is this menu; the handler casts it back to call HideCompleted.
        LockBanKickUIAnimation( hiddenScale, MenuTweenState.Hidden, doInstant, ( tween ) =>
         {
             LockBanKickUI control = (LockBanKickUI)tween.context;
             control.HideCompleted();
         } );
    }

    protected override IEnumerator DoShowAnimation( bool doInstant = false )
    {
        yield return null;

        // Same as hiding, but grows to visibleScale and calls ShowCompleted when done.
        LockBanKickUIAnimation( visibleScale, MenuTweenState.Visible, doInstant, ( tween ) =>
         {
             LockBanKickUI control = (LockBanKickUI)tween.context;
             control.ShowCompleted();
         } );
    }

    private void LockBanKickUIAnimation( Vector3 newLocalScale, MenuTweenState newState, bool forced, System.Action<ITween<Vector3>> doAfterTween )
    {
        // The forced path stops any running tween and sets the scale and state at once. No
        // completion handler runs on this path.
        if (forced)
        {
            // instant tween, via the system above
            tweenState = newState;

            // If there is an old tween still (from non-forced call), remove it
            if (itemLockBanUITween != null)
            {
                itemLockBanUITween.stop( true );
            }

            transform.localScale = newLocalScale;
        }
        else
        {
            // Set the state
            tweenState = MenuTweenState.Tweening;

            // start the tween
            itemLockBanUITween = transform.ZKlocalScaleTo( newLocalScale, 0.25f ).setContext( this ).setCompletionHandler( doAfterTween );
            // Non-forced path: a 0.25 second scale tween whose handler finishes the show or hide.
            itemLockBanUITween.start();
        }
    }

    private void ShowCompleted()
    {
        // A face update deferred by StartFaceUpdate runs here, once, now that the object is
        // active.
        tweenState = MenuTweenState.Visible;
        if(showCompletedCoroutineAction != null)
        {
            showCompletedCoroutineAction();
            showCompletedCoroutineAction = null;
        }
    }

    private void HideCompleted()
    {
        // menu hide can be shortcutted, but show has to be done through the manager

        tweenState = MenuTweenState.Hidden;
        // The menu object is deactivated once hidden.
        gameObject.SetActive( false );
    }

    #endregion
}
