/*
 * Drives an admin popup that lists the other players in the world, lets the local user tick
 * players to ban, and shows the selected player's account details and ban and warning history.
 * PopulateScrollList clones a template row per player and encodes id and name into each row's
 * GameObject name, which later click handlers split apart to find the player again. Ticked ids
 * build up in the static playersToBan list, and pressing the accept button chains into the reason
 * screen and then the duration slider before BanPlayersAndClosePopup sends one ban per id.
 * ClosePopup and ClearStaticDataAfterButtonPress must both run on every exit so the rows, the
 * shared lists and the info tab are reset before the next opening.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Popup menu for banning players from the game; show and hide are scale tweens between hiddenScale
/// and visibleScale driven by the BaseMenuUI tween state.
/// </summary>
public class AdminToolsBanPlayerFromGameUI : BaseMenuUI {
    
    private Button positiveBanButton = null;
    private Button negativeBackButton = null;
    private Button banAllButton = null;
    private RectTransform checkBoxBGBanAll = null;
    private RectTransform checkBoxBanAll = null;
    private TextMeshProUGUI textBanAll = null;
    private RectTransform popupBG = null;
    private RectTransform bodyBG = null;
    private RectTransform scrollView = null;
    private TextMeshProUGUI topicText = null;
    private TextMeshProUGUI positiveBanText = null;
    private TextMeshProUGUI negativeBanText = null;
    private GameObject cloneableScrollElement = null;
    private UISpriteStorage uiSpriteStorage = null;

    private static int screenWidth = 0;
    private static int screenHeight = 0;

    /// <summary>
    /// Running show or hide tween, kept so a forced (instant) transition can stop it before
    /// snapping the scale.
    /// </summary>
    private Prime31.ZestKit.ITween<Vector3> itemAdminBanPlayerUITween = null;

    /// <summary>
    /// Replaced in SetupMenu by the global menu scale factor on x and y, with z left at 1.
    /// </summary>
    private Vector3 visibleScale = Vector3.one;
    private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;

    /// <summary>
    /// Player ids ticked for banning; static, so it outlives a single opening until
    /// ClearStaticDataAfterButtonPress empties it.
    /// </summary>
    private static List<string> playersToBan = new List<string>();

    /// <summary>
    /// Set by SaveBanReasonAndShowTimeSlider and read by BanPlayersAndClosePopup, so it must be
    /// stored before the ban is sent.
    /// </summary>
    private string reasonToBan = string.Empty;
    
    private TextMeshProUGUI selectedPlayerName = null;
    private TextMeshProUGUI selectedPlayerWarnings = null;
    private TextMeshProUGUI selectedPlayerBans = null;
    private TextMeshProUGUI selectedPlayerAccountAge = null;
    private TextMeshProUGUI selectedPlayerGems = null;
    private TextMeshProUGUI selectedPlayerActiveVIP = null;

    private GameObject selectedPlayerGemsInfoGameObject = null;
    private GameObject selectedPlayerActiveVIPInfoGameObject = null;

    private GameObject selectedPlayerGemsGameObject = null;
    private GameObject selectedPlayerActiveVIPGameObject = null;

    private TextMeshProUGUI selectedModBansGiven = null;
    private TextMeshProUGUI selectedModWarningsGiven = null;

    /// <summary>
    /// Four objects each for the given-bans and given-warnings rows (label, button image, value,
    /// button), toggled together in ShowPlayerInfo.
    /// </summary>
    private GameObject[] selectedModExtraInfo = new GameObject[4 * 2];

    /// <summary>
    /// Flat lists from the server that alternate a timestamp at even indexes with a detail string
    /// at the following odd index.
    /// </summary>
    private static List<string> receivedBansInfo = new List<string>();
    private static List<string> receivedWarningsInfo = new List<string>();
    private static List<string> givenBansInfo = new List<string>();
    private static List<string> givenWarningsInfo = new List<string>();

    /// <summary>
    /// Other players shown in the list; staff members are taken out of it in PopulateScrollList, so
    /// ban-all only covers bannable players.
    /// </summary>
    private static List<PlayerIdName> playersInTheWorldIdName = null;

    private GameObject moreTab = null;
    private GameObject selectPlayerToSeeInfoText = null;
    private GameObject selectedPlayerImage = null;

    /// <summary>
    /// Prefix of every cloned row name; ClearScrollList relies on it to destroy only cloned rows
    /// and leave the template.
    /// </summary>
    private static readonly string elementName = "Element";

    /// <summary>
    /// Called with the screen size; leaves the popup at hidden scale and the info tab closed until
    /// a player is picked.
    /// </summary>
    protected override void SetupMenu(int width, int height) {
        screenWidth = width;
        screenHeight = height;

        visibleScale = new Vector3(BaseMenuUI.globalScaleFactorForMenus, BaseMenuUI.globalScaleFactorForMenus, 1.0f);

        topicText.text = TextManager.GetText("Ban from Game");

        transform.localScale = hiddenScale;

        moreTab.SetActive(false);
        selectedPlayerImage.SetActive(false);

        // Moderators viewing the popup never see the target's gems or VIP state.
        if (StaticPlayer.playerData.playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Moderator) {
            selectedPlayerGemsInfoGameObject.SetActive(false);
            selectedPlayerActiveVIPInfoGameObject.SetActive(false);

            selectedPlayerGemsGameObject.SetActive(false);
            selectedPlayerActiveVIPGameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Rebuilds the rows on each refresh; rows from an earlier opening are expected to be gone
    /// already, because ClosePopup clears them.
    /// </summary>
    public override void DoVisualRefresh() {
        this.transform.localScale = hiddenScale;

        PopulateScrollList();

    }

    public override bool DoesMenuNeedBlackVeil() {
        return true;
    }
    public override int GetBlackVeilLayer() {
        return 1;
    }

    /// <summary>
    /// Resets every info label to its placeholder regardless of iconOn; the single-space name is
    /// what BanOrWarningButtonsClicked tests for when no player is selected.
    /// </summary>
    public override void SetPlayerMenuStatusIcon(bool iconOn) {
        selectedPlayerName.text = TextManager.GetText(" ");
        selectedPlayerWarnings.text = TextManager.GetText("0");
        selectedPlayerBans.text = TextManager.GetText("0");
        selectedPlayerAccountAge.text = TextManager.GetText("0");
        selectedPlayerGems.text = TextManager.GetText("0");
        selectedPlayerActiveVIP.text = TextManager.GetText("0");
        selectedModBansGiven.text = TextManager.GetText("0");
        selectedModWarningsGiven.text = TextManager.GetText("0");
    }

    /// <summary>
    /// Toggles this menu through the root UI, then undoes per-opening state so the next
    /// PopulateScrollList starts from a clean list.
    /// </summary>
    private void ClosePopup() {
        ControllerHelper.rootUI.OnOrOffMenu(typeof(AdminToolsBanPlayerFromGameUI));

        // The highlight image may be parented to a row; moving it back first keeps it from being
        // destroyed with that row.
        selectedPlayerImage.transform.SetParent(moreTab.transform.parent);

        // Schoon de Scroll list weer op zodat het correct geupdate kan worden
        ClearScrollList();

        // Drops the info callback so a late server reply no longer writes into this menu's labels.
        ControllerHelper.networkClient.playerInfoUpdate = null;

        checkBoxBanAll.GetComponent<UnityEngine.UI.Image>().sprite = uiSpriteStorage.GetToggleIcon(false);
    }

    protected override void FindOwnComponents() {
        positiveBanButton = this.FindComponent<UnityEngine.UI.Button>("AcceptBanButton");
        negativeBackButton = this.FindComponent<UnityEngine.UI.Button>("BackButton");
        banAllButton = this.FindComponent<UnityEngine.UI.Button>("ButtonBanAll");
        checkBoxBGBanAll = this.FindComponent<RectTransform>("CheckBoxBGBanAll");
        checkBoxBanAll = this.FindComponent<RectTransform>("CheckBoxBanAll");
        textBanAll = this.FindComponent<TMPro.TextMeshProUGUI>("TextBanAll");
        topicText = this.FindComponent<TMPro.TextMeshProUGUI>("HeaderText");

        positiveBanText = this.FindComponent<TMPro.TextMeshProUGUI>("AcceptBanButtonText");
        negativeBanText = this.FindComponent<TMPro.TextMeshProUGUI>("BackButtonText");

        // Template row that every player row is cloned from.
        cloneableScrollElement = this.FindGameObject("PlayerTab/Scroll View/Viewport/Content/CloneableElement");


        popupBG = this.FindComponent<RectTransform>("SettingsBG");
        bodyBG = this.FindComponent<RectTransform>("BodyBG");
        scrollView = this.FindComponent<RectTransform>("PlayerTab");

        uiSpriteStorage = ControllerHelper.uiSpriteStorage;


        selectedPlayerName = this.FindComponent<TextMeshProUGUI>("MoreTab/PlayerNameText");
        selectedPlayerWarnings = this.FindComponent<TextMeshProUGUI>("MoreTab/Viewport/Content/WarningsText");
        selectedPlayerBans = this.FindComponent<TextMeshProUGUI>("MoreTab/Viewport/Content/ReceivedBansText");
        selectedPlayerAccountAge = this.FindComponent<TextMeshProUGUI>("MoreTab/Viewport/Content/AccountAgeText");
        selectedPlayerGems = this.FindComponent<TextMeshProUGUI>("MoreTab/Viewport/Content/GemsText");
        selectedPlayerActiveVIP = this.FindComponent<TextMeshProUGUI>("MoreTab/Viewport/Content/ActiveVIPText");

        selectedPlayerGemsInfoGameObject = this.FindGameObject("MoreTab/Viewport/Content/GemsInfoText");
        selectedPlayerActiveVIPInfoGameObject = this.FindGameObject("MoreTab/Viewport/Content/ActiveVIPInfoText");

        selectedPlayerGemsGameObject = this.FindGameObject("MoreTab/Viewport/Content/GemsText");
        selectedPlayerActiveVIPGameObject = this.FindGameObject("MoreTab/Viewport/Content/ActiveVIPText");

        selectedModBansGiven = this.FindComponent<TextMeshProUGUI>("MoreTab/Viewport/Content/GivenBansText");
        selectedModWarningsGiven = this.FindComponent<TextMeshProUGUI>("MoreTab/Viewport/Content/WarningsGivenText");

        // Indexes 0 to 3 belong to given bans and 4 to 7 to given warnings.
        selectedModExtraInfo[0] = this.FindGameObject("MoreTab/Viewport/Content/GivenBansInfoText");
        selectedModExtraInfo[1] = this.FindGameObject("MoreTab/Viewport/Content/GivenBansInfoButtonImage");
        selectedModExtraInfo[2] = this.FindGameObject("MoreTab/Viewport/Content/GivenBansText");
        selectedModExtraInfo[3] = this.FindGameObject("MoreTab/Viewport/Content/GivenBansInfoButton");
        selectedModExtraInfo[4] = this.FindGameObject("MoreTab/Viewport/Content/WarningsGivenInfoText");
        selectedModExtraInfo[5] = this.FindGameObject("MoreTab/Viewport/Content/WarningsGivenInfoButtonImage");
        selectedModExtraInfo[6] = this.FindGameObject("MoreTab/Viewport/Content/WarningsGivenText");
        selectedModExtraInfo[7] = this.FindGameObject("MoreTab/Viewport/Content/WarningsGivenInfoButton");


        moreTab = this.FindGameObject("MoreTab");
        selectPlayerToSeeInfoText = this.FindGameObject("MoreTabNotSelectedPlayerText");
        selectedPlayerImage = this.FindGameObject("PlayerTab/ElementSelectedImage");

        // The ban-all checkbox starts unticked.
        checkBoxBanAll.GetComponent<UnityEngine.UI.Image>().sprite = uiSpriteStorage.GetToggleIcon(false);
    }

    /// <summary>
    /// Builds one row per other player, sorted by name; admins and moderators still get a row, but
    /// without ban controls and in a staff colour.
    /// </summary>
    private void PopulateScrollList() {
        // Activated first so the clones start active.
        cloneableScrollElement.SetActive(true);

        Transform contentParent = cloneableScrollElement.transform.parent;

        playersInTheWorldIdName = NetworkPlayers.GetPlayerIdAndNameOfOtherPlayers();

        playersInTheWorldIdName.Sort(delegate(PlayerIdName x, PlayerIdName y) {
            return x.playerName.CompareTo(y.playerName);
        });

        // Alternates per row, staff rows included, so row backgrounds stripe.
        bool nextElementIsDarker = true;
        bool isAdmin = false;
        bool isMod = false;

        for (int i = 0; i < playersInTheWorldIdName.Count; i++) {
            string playerIdAndName = PlayerIdNameHelper.CombineIdAndName(playersInTheWorldIdName[i].playerId, playersInTheWorldIdName[i].playerName);

            GameObject tempGO = Instantiate(cloneableScrollElement);
            tempGO.transform.SetParent(contentParent);
            tempGO.transform.localScale = cloneableScrollElement.transform.localScale;

            PlayerData.AdminStatus status = NetworkPlayers.GetNetworkPlayerData(playersInTheWorldIdName[i].playerId).playerAdminStatus;
            // Staff cannot be banned from here, so they are taken out of the list that ban-all
            // works on.
            if (status == PlayerData.AdminStatus.AdminStatus_Admin || status == PlayerData.AdminStatus.AdminStatus_Moderator) {
                // Stepping i back keeps the loop on the element that moved into the removed slot;
                // for example removing index 2 of 5 leaves the old index 3 at 2, which is read
                // next.
                playersInTheWorldIdName.Remove(playersInTheWorldIdName[i]);
                i--;

                if (status == PlayerData.AdminStatus.AdminStatus_Moderator) {
                    isMod = true;
                } else {
                    isAdmin = true;
                }
            }

            // Uses the id and name combined before the removal, so the staff row still shows the
            // right name.
            UpdateScrollElementData(tempGO.transform, playerIdAndName, isAdmin, nextElementIsDarker, isMod);

            // The flags are reset after each row so one staff member does not mark the rows that
            // follow.
            nextElementIsDarker = !nextElementIsDarker;
            isAdmin = false;
            isMod = false;
        }

        // Clone scroll element met een actieve view kan niet weggehaald worden
        // om die reden zet we hem alleen uit.
        cloneableScrollElement.SetActive(false);
    }

    /// <summary>
    /// Fills one cloned row and renames it so later clicks can recover the player from GameObject
    /// names alone.
    /// </summary>
    private void UpdateScrollElementData(Transform elementParent, string playerIdAndName, bool isAdmin, bool nextElementIsDark, bool isMod) {
        GameObject buttonBan = elementParent.Find("ButtonBan").gameObject;

        // Index 0 of the result is used as the id and index 1 as the name throughout this class.
        string[] splitted = PlayerIdNameHelper.SplitCombined(playerIdAndName);

        TextMeshProUGUI playerName = elementParent.Find("Name").GetComponent<TextMeshProUGUI>();
        playerName.text = splitted[1];

        // Staff rows lose the ban button, its label and both checkbox images, so they can never be
        // ticked.
        if (isAdmin || isMod) {
            Destroy(buttonBan);
            Destroy(elementParent.Find("TextBan").gameObject);
            Destroy(elementParent.Find("CheckBoxBGBan").gameObject);
            Destroy(elementParent.Find("CheckBoxBan").gameObject);

            // Color code admins differently
            if (isMod) {
                playerName.color = new Color32(67, 231, 255, 255);
            } else {
                playerName.color = new Color32(231, 68, 222, 255);
            }

        } else {
            // The ban button's name carries the combined id and name after a space;
            // BanButtonClicked and SwapBanAllButtonToOnOrOff both depend on this format.
            SwapBanButtonToOnOrOff(buttonBan, false);
            buttonBan.name = "ButtonBan " + playerIdAndName;
        }

        UnityEngine.UI.Image tempUIImage = elementParent.GetComponent<UnityEngine.UI.Image>();
        // Every second row (when nextElementIsDark is false) gets its background alpha set to 0.5,
        // keeping its colour.
        if (tempUIImage != null && !nextElementIsDark) {
            Color tempColor = tempUIImage.color;

            elementParent.GetComponent<UnityEngine.UI.Image>().color = new Color(tempColor.r, tempColor.g, tempColor.b, 0.5f);
        }
        // Row name format is prefix;id;name, which ShowPlayerInfo splits on ';' to read the id at
        // index 1 and the name at index 2.
        elementParent.name = elementName + ";" + splitted[0] + ";" + splitted[1];
    }

    /// <summary>
    /// Removes cloned rows only, matched by the name prefix; the template row keeps its own name
    /// and survives.
    /// </summary>
    private void ClearScrollList() {
        Transform contentParent = cloneableScrollElement.transform.parent;

        int childCount = contentParent.childCount;
        // Destroy takes effect at the end of the frame, so childCount and GetChild indexes stay
        // stable during this loop.
        for (int i = 0; i < childCount; i++) {
            Transform element = contentParent.GetChild(i);

            if (element.name.StartsWith(elementName)) {
                Destroy(element.gameObject);
            }
        }
    }


    /// <summary>
    /// Does nothing when no player is ticked; otherwise opens the reason screen, passing this
    /// popup's GameObject to it.
    /// </summary>
    public void PositiveButtonClicked() {
        if (!ShouldWeHandleButtonPress() || playersToBan.Count == 0) {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();

        AdminToolsReasonForWarningsAndBansUI.SetReasonsUIValues(false, base.gameObject);
        ControllerHelper.rootUI.OnOrOffMenu(typeof(AdminToolsReasonForWarningsAndBansUI));  
    }

    /// <summary>
    /// Stores the reason, then opens the duration slider; moderators get the slider with its
    /// moderator setting on.
    /// </summary>
    public void SaveBanReasonAndShowTimeSlider(string reasonForBan, string recommendedBanTime) {
        reasonToBan = reasonForBan;

        bool modTime = false;
        if (StaticPlayer.playerData.playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Moderator) {
            modTime = true;
        }

        SliderUIForBanDuration.SetSliderForBanDuration(24, base.gameObject, reasonForBan, recommendedBanTime, modTime, 1, 1);
        ControllerHelper.rootUI.OnOrOffMenu(typeof(SliderUIForBanDuration));
    }

    /// <summary>
    /// Converts the chosen duration to seconds, sends one ban message per ticked id, then resets
    /// everything.
    /// </summary>
    public void BanPlayersAndClosePopup(int duration, bool inDays) {
        int banTimeSeconds = 0;

        // For example 3 days gives 3 * 86400 = 259200 seconds, and 5 hours gives 5 * 3600 = 18000
        // seconds.
        if (inDays) {
            banTimeSeconds = duration * 24 * 60 * 60;
        } else {
            banTimeSeconds = duration * 60 * 60;
        }
        
        for (int i = 0; i < playersToBan.Count; i++) {
            OutgoingMessages.BanAndKickPlayerFromGame(playersToBan[i], reasonToBan, banTimeSeconds);
        }

        // Closing before clearing keeps the row cleanup and the static data reset in the same
        // order as the negative path.
        ClosePopup();
        ClearStaticDataAfterButtonPress();
    }

    public void NegativeButtonClicked() {
        if (!ShouldWeHandleButtonPress()) {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        
        CloseByNegative();
    }

    private void CloseByNegative() {
        ClosePopup();
        ClearStaticDataAfterButtonPress();
    }

    /// <summary>
    /// Empties every static list and the reason and returns the info area to its "select a player"
    /// state; skipping it would carry ticks into the next opening.
    /// </summary>
    private void ClearStaticDataAfterButtonPress() {
        playersToBan.Clear();

        receivedBansInfo.Clear();
        receivedWarningsInfo.Clear();
        givenBansInfo.Clear();
        givenWarningsInfo.Clear();

        reasonToBan = string.Empty;
        
        moreTab.SetActive(false);
        selectPlayerToSeeInfoText.SetActive(true);
        selectedPlayerImage.SetActive(false);
    }

    public override void HardwareBackButtonPressed() {
        NegativeButtonClicked();
    }

    /// <summary>
    /// Acts as a toggle: if not every listed player is ticked, all are ticked; if every one already
    /// is, all are unticked and the list is emptied.
    /// </summary>
    public void BanAllButtonClicked(GameObject button) {
        if (!ShouldWeHandleButtonPress()) {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        bool isOn = true;
        // With 3 listed players and 1 ticked, the counts differ, so the other 2 are added and isOn
        // is false, which ticks all boxes below; with all 3 ticked, isOn stays true and they are
        // cleared. Two empty lists also compare equal and take the clear path.
        if (playersInTheWorldIdName.Count != playersToBan.Count) {
            isOn = false;
            for (int i = 0; i < playersInTheWorldIdName.Count; i++) {
                if (!playersToBan.Contains(playersInTheWorldIdName[i].playerId)) {
                    playersToBan.Add(playersInTheWorldIdName[i].playerId);
                }
            }
        }

        // The list passed is the filtered one, so staff rows are never looked up.
        SwapBanAllButtonToOnOrOff(!isOn, playersInTheWorldIdName);
    }

    /// <summary>
    /// The clicked button belongs to a row; clicking it both shows that player's info and flips the
    /// player's tick.
    /// </summary>
    public void BanButtonClicked(GameObject button) {
        if (!ShouldWeHandleButtonPress()) {
            return;
        }
        // The second space-separated part of the button name is the combined id and name set in
        // UpdateScrollElementData.
        string[] splitted = button.name.Split(new char[] { ' ' });
        string[] playerIdAndName = PlayerIdNameHelper.SplitCombined(splitted[1]);

        ShowPlayerInfo(button.transform.parent.gameObject);

        ControllerHelper.audioManager.PlayButtonClick();

        bool wasOn = false;
        // The id is in the list if and only if the box was ticked, so presence decides which way
        // to flip.
        if (playersToBan.Contains(playerIdAndName[0])) {
            playersToBan.Remove(playerIdAndName[0]);
            wasOn = true;
        } else {
            playersToBan.Add(playerIdAndName[0]);
        }

        SwapBanButtonToOnOrOff(button, !wasOn);
    }

    /// <summary>
    /// Sets the checkbox sprite in the same row as the button; does nothing if the sprite store is
    /// missing.
    /// </summary>
    private void SwapBanButtonToOnOrOff(GameObject button, bool isOn) {
        if (uiSpriteStorage != null) {
            button.transform.parent.Find("CheckBoxBan").GetComponent<UnityEngine.UI.Image>().sprite = uiSpriteStorage.GetToggleIcon(isOn);
        }
    }

    /// <summary>
    /// Updates the ban-all box, then the boxes of the ticked rows, finding each row's button by its
    /// name.
    /// </summary>
    private void SwapBanAllButtonToOnOrOff(bool isOn, List<PlayerIdName> playerIdNameList) {
        if (uiSpriteStorage != null) {
            checkBoxBanAll.GetComponent<UnityEngine.UI.Image>().sprite = uiSpriteStorage.GetToggleIcon(isOn);
        }

        // Runs before any clearing so the ids still in playersToBan decide which row boxes are
        // updated.
        for (int i = 0; i < playerIdNameList.Count; i++) {
            if (playersToBan.Contains(playerIdNameList[i].playerId)) {
                string playerIdAndName = PlayerIdNameHelper.CombineIdAndName(playerIdNameList[i].playerId, playerIdNameList[i].playerName);
                string elementGOName = "ButtonBan " + playerIdAndName;
                GameObject elementButtonGO = GameObject.Find(elementGOName);

                SwapBanButtonToOnOrOff(elementButtonGO, isOn);
            }
        }
        // Clearing happens only when unticking, after the row sprites were switched off.
        if (!isOn) {
            playersToBan.Clear();
        }
    }

    /// <summary>
    /// The parameter is a row GameObject, not a name; its prefix;id;name name drives what is shown.
    /// </summary>
    public void ShowPlayerInfo(GameObject playerIdAndName) {
        if (!moreTab.activeSelf) {
            moreTab.SetActive(true);
        }

        if (selectPlayerToSeeInfoText.activeSelf) {
            selectPlayerToSeeInfoText.SetActive(false);
        }

        if (!selectedPlayerImage.activeSelf) {
            selectedPlayerImage.SetActive(true);
        }
        // Places the highlight on the row, then parents it so it scrolls with that row.
        selectedPlayerImage.transform.position = playerIdAndName.transform.position;

        selectedPlayerImage.transform.SetParent(playerIdAndName.transform);
        string[] splitted = playerIdAndName.name.Split(new char[] { ';' });

        selectedPlayerName.text = TextManager.GetText(splitted[2]);

        // The given-bans and given-warnings rows are shown only when the target is staff and the
        // viewer is not a moderator.
        bool isModerator = false;
        PlayerData.AdminStatus status = NetworkPlayers.GetNetworkPlayerData(splitted[1]).playerAdminStatus;
        if ((status == PlayerData.AdminStatus.AdminStatus_Admin || status == PlayerData.AdminStatus.AdminStatus_Moderator) &&
            StaticPlayer.playerData.playerAdminStatus != PlayerData.AdminStatus.AdminStatus_Moderator) {
            isModerator = true;
        } else {
            isModerator = false;
        }

        for (int i = 0; i < selectedModExtraInfo.Length; i++) {
            selectedModExtraInfo[i].SetActive(isModerator);
        }

        // Uses the same staff colours as the row names, and white for everyone else.
        if (status == PlayerData.AdminStatus.AdminStatus_Moderator) {
            selectedPlayerName.color = new Color32(67, 231, 255, 255);
        } else if (status == PlayerData.AdminStatus.AdminStatus_Admin) {
            selectedPlayerName.color = new Color32(231, 68, 222, 255);
        } else {
            selectedPlayerName.color = new Color32(255, 255, 255, 255);
        }

        // The callback is set before the query is sent, so the reply for this player is routed to
        // UpdateTextsAfterServerResponse.
        ControllerHelper.networkClient.playerInfoUpdate = UpdateTextsAfterServerResponse;
        OutgoingMessages.QueryPlayerInfo(splitted[1]);
    }

    /// <summary>
    /// Expects newValues[0] to hold the summary fields at indexes 2 to 8 and lists 1 to 4 to hold
    /// the history in received-bans, received-warnings, given-bans, given-warnings order.
    /// </summary>
    private void UpdateTextsAfterServerResponse(List<List<string>> newValues) {
        selectedPlayerAccountAge.text = newValues[0][2];
        selectedPlayerActiveVIP.text = newValues[0][3];
        selectedPlayerGems.text = newValues[0][4];
        selectedPlayerBans.text = newValues[0][5];
        selectedPlayerWarnings.text = newValues[0][6];
        selectedModBansGiven.text = newValues[0][7];
        selectedModWarningsGiven.text = newValues[0][8];

        // These lists replace the static ones wholesale and are what the info buttons read.
        receivedBansInfo = newValues[1];
        receivedWarningsInfo = newValues[2];
        givenBansInfo = newValues[3];
        givenWarningsInfo = newValues[4];
    }

    /// <summary>
    /// Builds display entries from one of the four history lists and opens the info dialog with
    /// them; the four public handlers below pick which list.
    /// </summary>
    private void BanOrWarningButtonsClicked(bool banWasClicked, bool received) {
        // A single-space name means no player's info is shown yet.
        if (!ShouldWeHandleButtonPress() || selectedPlayerName.text == " ") {
            return;
        }
        // Each entry carries who acted, the reason and a "time ago" text.
        BanAndWarningInfo info = new BanAndWarningInfo(string.Empty, string.Empty, string.Empty);
        List<BanAndWarningInfo> infoList = new List<BanAndWarningInfo>();
        List<string> tempInfoList;
        if (received) {
            if (banWasClicked) {
                tempInfoList = new List<string>(receivedBansInfo);
            } else {
                tempInfoList = new List<string>(receivedWarningsInfo);
            }
        } else {
            if (banWasClicked) {
                tempInfoList = new List<string>(givenBansInfo);
            } else {
                tempInfoList = new List<string>(givenWarningsInfo);
            }
        }

        // Starts at 1 and steps by 2 so i is always a detail string and i - 1 its timestamp.
        for (int i = 1; i < tempInfoList.Count; i += 2) {
            // The detail string is split on '.' into key:value parts, and the text after the first
            // ':' of a part is taken as its value.
            string[] banReasonSplitted = tempInfoList[i].Split(new char[] { '.' });

            // Bans have the actor in part 1 and the reason in part 2; warnings have the reason in
            // part 0 and the actor in part 1.
            if (banWasClicked) {
                info.byWho = banReasonSplitted[1].Split(new char[] { ':' })[1];
                info.reason = banReasonSplitted[2].Split(new char[] { ':' })[1];
            } else {
                info.reason = banReasonSplitted[0].Split(new char[] { ':' })[1];
                info.byWho = banReasonSplitted[1].Split(new char[] { ':' })[1];
            }

            DateTime nowUTC = DateTime.Now;
            // Timestamps use the format shown and are read as UTC.
            DateTime dateFromTheThing = DateTime.ParseExact(tempInfoList[i - 1], "yyyy/MM/dd-HH:mm:ss.ffffff", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);

            TimeSpan timeSpan = nowUTC.Subtract(dateFromTheThing);

            // Only the largest non-zero unit is shown: 1 day 3 hours gives "1 days ago", and 2
            // hours 45 minutes gives "2 hours ago".
            if (timeSpan.Days == 0) {
                if (timeSpan.Hours == 0) {
                    if (timeSpan.Minutes == 0) {
                        if (timeSpan.Seconds == 0) {
                            if (timeSpan.Milliseconds != 0) {
                                info.howLongAgo = timeSpan.Milliseconds.ToString() + " milliseconds ago";
                            }
                        } else {
                            info.howLongAgo = timeSpan.Seconds.ToString() + " seconds ago";
                        }                            
                    } else {
                        info.howLongAgo = timeSpan.Minutes.ToString() + " minutes ago";
                    }
                } else {
                    info.howLongAgo = timeSpan.Hours.ToString() + " hours ago";
                }
            } else {
                info.howLongAgo = timeSpan.Days.ToString() + " days ago";
            }

            infoList.Add(info);
        }

        // show big dialog with infoLines
        AdminToolsBanAndWarningInfoUI.SetBanAndWarnInfoUIValues(banWasClicked, infoList, received);
        ControllerHelper.audioManager.PlayButtonClick();
        ControllerHelper.rootUI.OnOrOffMenu(typeof(AdminToolsBanAndWarningInfoUI));
    }

    public void BanInfoButtonClicked() {
        BanOrWarningButtonsClicked(true, true);
    }

    public void WarningInfoButtonClicked() {
        BanOrWarningButtonsClicked(false, true);
    }

    public void BansGivenInfoButtonClicked() {
        BanOrWarningButtonsClicked(true, false);
    }

    public void WarningsGivenInfoButtonClicked() {
        BanOrWarningButtonsClicked(false, false);
    }

    /// <summary>
    /// Hides with a tween unless doInstant is set; the completion handler recovers this menu from
    /// the tween context.
    /// </summary>
    protected override System.Collections.IEnumerator DoHideAnimation(bool doInstant=false) {
        // Waits one frame before the tween starts.
        yield return null;

        Action<Prime31.ZestKit.ITween<Vector3>> completionHandlerHideAnimation = (tween) => {
            AdminToolsBanPlayerFromGameUI adminToolsBanPlayerFromGameUI = (AdminToolsBanPlayerFromGameUI)tween.context;
            adminToolsBanPlayerFromGameUI.HideCompleted();
        };

        // Shares AdminToolsBanUIAnimation with the show path, differing only in target scale, end
        // state and handler.
        AdminToolsBanUIAnimation(hiddenScale, MenuTweenState.Hidden, doInstant, completionHandlerHideAnimation);
    }

    protected override System.Collections.IEnumerator DoShowAnimation(bool doInstant=false) {
        yield return null;
        
        Action<Prime31.ZestKit.ITween<Vector3>> completionHandlerShowAnimation = (tween) => {
            AdminToolsBanPlayerFromGameUI adminToolsBanPlayerFromGameUI = (AdminToolsBanPlayerFromGameUI)tween.context;
            adminToolsBanPlayerFromGameUI.ShowCompleted();
        };

        AdminToolsBanUIAnimation(visibleScale, MenuTweenState.Visible, doInstant, completionHandlerShowAnimation);
    }

    /// <summary>
    /// A forced call jumps straight to newState and newLocalScale; otherwise the state is Tweening
    /// until the handler sets the final state.
    /// </summary>
    private void AdminToolsBanUIAnimation(Vector3 newLocalScale,
                                             MenuTweenState newState,
                                             bool forced,
                                             Action<Prime31.ZestKit.ITween<Vector3>> doAfterTween) {
        // Stops a running tween first so it cannot overwrite the snapped scale or fire its handler
        // later.
        if (forced) {
            tweenState = newState;

            if (itemAdminBanPlayerUITween != null) {
                itemAdminBanPlayerUITween.stop(true);
            }
            this.transform.localScale = newLocalScale;
        } else { 
            tweenState = MenuTweenState.Tweening;

            // The context is this menu so the static-free completion lambdas can reach it.
            itemAdminBanPlayerUITween = this.transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
            itemAdminBanPlayerUITween.start();
        }
    }

    /// <summary>
    /// Ends a show tween by marking the menu visible.
    /// </summary>
    private void ShowCompleted() {
        tweenState = MenuTweenState.Visible;
    }

    /// <summary>
    /// Ends a hide tween by marking the menu hidden and deactivating its GameObject.
    /// </summary>
    private void HideCompleted() {
        tweenState = MenuTweenState.Hidden;
        this.gameObject.SetActive(false);
    }
}
