/*
 * Runs a popup that lists the other players in the world, lets the user tick players to kick, and
 * shows details for the last row tapped. While the menu is visible, Update re-runs
 * PopulateScrollList on a timer, reusing or cloning row objects under the template's parent. Each
 * row and its button are named after the player's id and name, and the click handlers split those
 * names back apart. Ticked ids sit in a static list until the kick is sent or the popup is
 * dismissed. Tapping a row registers a server callback and sends an info query; the reply fills
 * the detail texts and the ban and warning lists that the info buttons turn into entries for a
 * second menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AdminToolsKickPlayerUI : BaseMenuUI
{
    private static int screenWidth = 0;
    private static int screenHeight = 0;
    private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
    /// <summary>
    /// Holds player ids, the first part of the split id-and-name string, not the combined string.
    /// It is static, so ticks survive across refreshes and are only cleared by
    /// ClearStaticDataAfterButtonPress or by SwapKickAllButtonToOnOrOff.
    /// </summary>
    private static List<string> playersToKick = new List<string>();
    /// <summary>
    /// These four lists hold the latest server reply, replaced wholesale by
    /// UpdateTextsAfterServerResponse. Each is a flat sequence of pairs: a timestamp at each even
    /// index, followed by a details string.
    /// </summary>
    private static List<string> receivedBansInfo = new List<string>();
    private static List<string> receivedWarningsInfo = new List<string>();
    private static List<string> givenBansInfo = new List<string>();
    private static List<string> givenWarningsInfo = new List<string>();
    private Vector3 visibleScale = Vector3.one;
    private static readonly string elementName = "Element";

    private Button positiveKickButton;
    private Button negativeBackButton;
    private Button kickAllButton;
    private RectTransform checkBoxBGKickAll;
    private RectTransform checkBoxKickAll;
    private TextMeshProUGUI textKickAll;
    private RectTransform popupBG;
    private RectTransform bodyBG;
    private RectTransform scrollView;
    private TextMeshProUGUI topicText;
    private TextMeshProUGUI positiveKickText;
    private TextMeshProUGUI negativeKickText;
    private GameObject cloneableScrollElement;
    private UISpriteStorage uiSpriteStorage;
    private ITween<Vector3> itemAdminKickPlayerUITween;

    private TextMeshProUGUI selectedPlayerName;
    private TextMeshProUGUI selectedPlayerWarnings;
    private TextMeshProUGUI selectedPlayerBans;
    private TextMeshProUGUI selectedPlayerAccountAge;
    private TextMeshProUGUI selectedPlayerGems;
    private TextMeshProUGUI selectedPlayerActiveVIP;
    private GameObject selectedPlayerGemsInfoGameObject;
    private GameObject selectedPlayerActiveVIPInfoGameObject;
    private GameObject selectedPlayerGemsGameObject;
    private GameObject selectedPlayerActiveVIPGameObject;

    private TextMeshProUGUI selectedModBansGiven;
    private TextMeshProUGUI selectedModWarningsGiven;
    /// <summary>
    /// Eight objects making up the given-bans and given-warnings rows. ShowPlayerInfo switches all
    /// of them on or off together.
    /// </summary>
    private GameObject[] selectedModExtraInfo = new GameObject[8];

    /// <summary>
    /// This is a static countdown in seconds. When it drops below zero it is reset to
    /// listUpdateInterval and the list is rebuilt.
    /// </summary>
    private static float updateTimer = 0f;
    /// <summary>
    /// This list is rebuilt on every PopulateScrollList, and admins and moderators are removed from
    /// it there. KickAllButtonClicked compares its count against playersToKick, so only kickable
    /// players count toward "all".
    /// </summary>
    private static List<PlayerIdName> playersInTheWorldIdName;
    private GameObject moreTab;
    private GameObject selectPlayerToSeeInfoText;
    private GameObject selectedPlayerImage;

    void Update()
    {
        // The list is refreshed only while fully visible. During a tween or while hidden the timer
        // still resets, so the next check comes one interval later.
        updateTimer -= Time.deltaTime;
        if (updateTimer < 0.0f)
        {
            updateTimer = listUpdateInterval;
            if (tweenState == MenuTweenState.Visible) PopulateScrollList();
        }
    }

    protected override void SetupMenu(int width, int height)
    {
        screenWidth = width;
        screenHeight = height;
        // The shown scale comes from the shared menu factor, and the menu starts at hiddenScale
        // until DoShowAnimation tweens it to visibleScale.
        visibleScale = new Vector3(globalScaleFactorForMenus, globalScaleFactorForMenus, 1f);
        topicText.text = TextManager.GetText("Kick player from World");
        transform.localScale = hiddenScale;

        moreTab.SetActive(false);
        selectedPlayerImage.SetActive(false);
        // The gems and VIP rows are hidden when the viewing user is a moderator, so those values
        // are only ever visible to other statuses.
        if (StaticPlayer.playerData.playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
        {
            selectedPlayerGemsInfoGameObject.SetActive(false);
            selectedPlayerActiveVIPInfoGameObject.SetActive(false);
            selectedPlayerGemsGameObject.SetActive(false);
            selectedPlayerActiveVIPGameObject.SetActive(false);
        }
    }

    public override void DoVisualRefresh()
    {
        transform.localScale = hiddenScale;
        // The timer is reset so that the automatic refresh does not fire again right after this
        // manual one.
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

    public override void SetPlayerMenuStatusIcon(bool iconOn)
    {
        // Every detail text is reset to its placeholder. A name of a single space is what
        // BanOrWarningButtonsClicked later treats as "no player selected".
        selectedPlayerName.text = TextManager.GetText(" ");
        selectedPlayerWarnings.text = TextManager.GetText("0");
        selectedPlayerBans.text = TextManager.GetText("0");
        selectedPlayerAccountAge.text = TextManager.GetText("0");
        selectedPlayerGems.text = TextManager.GetText("0");
        selectedPlayerActiveVIP.text = TextManager.GetText("0");
        selectedModBansGiven.text = TextManager.GetText("0");
        selectedModWarningsGiven.text = TextManager.GetText("0");
    }

    private void ClosePopup()
    {
        ControllerHelper.rootUI.OnOrOffMenu(typeof(AdminToolsKickPlayerUI));
        // The highlight image is moved back out of the list before the rows are destroyed.
        // ShowPlayerInfo parents it under a row, so destroying that row would take the highlight
        // with it.
        selectedPlayerImage.transform.SetParent(moreTab.transform.parent);
        ClearScrollList();
        // The callback is dropped so that a late info reply no longer writes into this closed
        // menu.
        ControllerHelper.networkClient.playerInfoUpdate = null;
        checkBoxKickAll.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(false);
    }

    protected override void FindOwnComponents()
    {
        positiveKickButton = FindComponent<Button>("AcceptKickButton");
        negativeBackButton = FindComponent<Button>("BackButton");
        kickAllButton = FindComponent<Button>("ButtonKickAll");
        checkBoxBGKickAll = FindComponent<RectTransform>("CheckBoxBGKickAll");
        checkBoxKickAll = FindComponent<RectTransform>("CheckBoxKickAll");
        textKickAll = FindComponent<TextMeshProUGUI>("TextKickAll");
        topicText = FindComponent<TextMeshProUGUI>("HeaderText");
        positiveKickText = FindComponent<TextMeshProUGUI>("AcceptKickButtonText");
        negativeKickText = FindComponent<TextMeshProUGUI>("BackButtonText");
        // The template row sits inside the scroll content. PopulateScrollList uses its parent as
        // the container for all player rows.
        cloneableScrollElement = FindGameObject("PlayerTab/Scroll View/Viewport/Content/CloneableElement");
        popupBG = FindComponent<RectTransform>("SettingsBG");
        bodyBG = FindComponent<RectTransform>("BodyBG");
        scrollView = FindComponent<RectTransform>("PlayerTab");
        uiSpriteStorage = ControllerHelper.uiSpriteStorage;
        selectedPlayerName = FindComponent<TextMeshProUGUI>("MoreTab/PlayerNameText");
        selectedPlayerWarnings = FindComponent<TextMeshProUGUI>("MoreTab/Viewport/Content/WarningsText");
        selectedPlayerBans = FindComponent<TextMeshProUGUI>("MoreTab/Viewport/Content/ReceivedBansText");
        selectedPlayerAccountAge = FindComponent<TextMeshProUGUI>("MoreTab/Viewport/Content/AccountAgeText");
        selectedPlayerGems = FindComponent<TextMeshProUGUI>("MoreTab/Viewport/Content/GemsText");
        selectedPlayerActiveVIP = FindComponent<TextMeshProUGUI>("MoreTab/Viewport/Content/ActiveVIPText");
        selectedPlayerGemsInfoGameObject = FindGameObject("MoreTab/Viewport/Content/GemsInfoText");
        selectedPlayerActiveVIPInfoGameObject = FindGameObject("MoreTab/Viewport/Content/ActiveVIPInfoText");
        selectedPlayerGemsGameObject = FindGameObject("MoreTab/Viewport/Content/GemsText");
        selectedPlayerActiveVIPGameObject = FindGameObject("MoreTab/Viewport/Content/ActiveVIPText");
        selectedModBansGiven = FindComponent<TextMeshProUGUI>("MoreTab/Viewport/Content/GivenBansText");
        selectedModWarningsGiven = FindComponent<TextMeshProUGUI>("MoreTab/Viewport/Content/WarningsGivenText");
        selectedModExtraInfo[0] = FindGameObject("MoreTab/Viewport/Content/GivenBansInfoText");
        selectedModExtraInfo[1] = FindGameObject("MoreTab/Viewport/Content/GivenBansInfoButtonImage");
        selectedModExtraInfo[2] = FindGameObject("MoreTab/Viewport/Content/GivenBansText");
        selectedModExtraInfo[3] = FindGameObject("MoreTab/Viewport/Content/GivenBansInfoButton");
        selectedModExtraInfo[4] = FindGameObject("MoreTab/Viewport/Content/WarningsGivenInfoText");
        selectedModExtraInfo[5] = FindGameObject("MoreTab/Viewport/Content/WarningsGivenInfoButtonImage");
        selectedModExtraInfo[6] = FindGameObject("MoreTab/Viewport/Content/WarningsGivenText");
        selectedModExtraInfo[7] = FindGameObject("MoreTab/Viewport/Content/WarningsGivenInfoButton");
        moreTab = FindGameObject("MoreTab");
        selectPlayerToSeeInfoText = FindGameObject("MoreTabNotSelectedPlayerText");
        selectedPlayerImage = FindGameObject("PlayerTab/ElementSelectedImage");
        // The kick-all box starts unticked, matching the empty playersToKick list.
        checkBoxKickAll.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(false);
    }

    private void PopulateScrollList()
    {
        // The template is enabled only while cloning, so that the copies start active. It is
        // disabled again at the end.
        cloneableScrollElement.SetActive(true);
        Transform scrollElementParentTransform = cloneableScrollElement.transform.parent;
        playersInTheWorldIdName = NetworkPlayers.GetPlayerIdAndNameOfOtherPlayers();
        // Players are sorted by name so that row order stays stable between refreshes.
        playersInTheWorldIdName.Sort((PlayerIdName x, PlayerIdName y) => { return x.playerName.CompareTo(y.playerName); });
        // Player rows begin at child index 2, because the first two children of the content are
        // not player rows.
        int index = 2;

        // Rows left over from a larger previous list are deactivated rather than destroyed. For
        // example, with 5 children (3 rows) and 1 player, i runs from 1 to 2 and children 3 and 4
        // are hidden.
        if ((scrollElementParentTransform.childCount - 2 > playersInTheWorldIdName.Count))
        {
            for (int i = playersInTheWorldIdName.Count; i < scrollElementParentTransform.childCount - 2; i++)
            {
                scrollElementParentTransform.GetChild(i + 2).gameObject.SetActive(false);
            }
        }
        bool nextElementIsDark = true;
        bool thisElementIsAdmin = false;
        bool thisElementIsMod = false;
        for (int i = 0; i < playersInTheWorldIdName.Count; i++)
        {
            string playerIdAndName = PlayerIdNameHelper.CombineIdAndName(playersInTheWorldIdName[i].playerId, playersInTheWorldIdName[i].playerName);

            GameObject scrollElement = null;
            // When the row at index does not exist yet, a new clone is created. SetParent appends
            // it as the last child, which is exactly index, because rows are filled in order.
            if (scrollElementParentTransform.childCount - 1 < index) //-1 because we want iterator behind amount of elements e.g. 1 element is 2 elements in array
            {//Create the element if it does not exist yet
                scrollElement = GameObject.Instantiate(cloneableScrollElement);
                scrollElement.transform.SetParent(scrollElementParentTransform);
                scrollElement.transform.localScale = cloneableScrollElement.transform.localScale;
            }
            else
            {//Otherwise enable it and grab it
                scrollElement = scrollElementParentTransform.GetChild(index).gameObject;
                scrollElement.SetActive(true);
            }
            PlayerData.AdminStatus playerStatus = NetworkPlayers.GetNetworkPlayerData(playersInTheWorldIdName[i].playerId).playerAdminStatus; 
            if (playerStatus == PlayerData.AdminStatus.AdminStatus_Admin || playerStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
            {
                // Admins and moderators still get a row, but they are removed from the list so
                // that kick-all ignores them. The i-- makes the next player, now shifted into slot
                // i, get processed, while index still advances to the next row.
                playersInTheWorldIdName.Remove(playersInTheWorldIdName[i]);
                i--;
                if (playerStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
                {
                    thisElementIsMod = true;
                }
                else
                {
                    thisElementIsAdmin = true;
                }
            }
            UpdateScrollElementData(scrollElement.transform, playerIdAndName, thisElementIsAdmin, nextElementIsDark, thisElementIsMod);
            index++;
            // Row shading alternates. The first row is dark, and rows passed false get a
            // half-transparent background.
            nextElementIsDark = !nextElementIsDark;
            thisElementIsAdmin = false;
            thisElementIsMod = false;
        }
        cloneableScrollElement.SetActive(false);
    }

    private void UpdateScrollElementData(Transform elementParent, string playerIdAndName, bool isAdmin, bool nextElementIsDark, bool isMod)
    {
        // Child 0 must be the row's kick button. The code then looks up the label, the kick text
        // and both checkbox images by name.
        GameObject elementButton = elementParent.GetChild(0).gameObject; //Element order depends on how it is in the hierarchy, change with care!
        string[] playerIdAndNameSeparated = PlayerIdNameHelper.SplitCombined(playerIdAndName);
        TextMeshProUGUI playerName = elementParent.Find("Name").GetComponent<TextMeshProUGUI>();
        playerName.text = playerIdAndNameSeparated[1];
        // For admins and moderators the kick controls are hidden and the name is tinted, using one
        // colour for moderators and another for admins.
        if (isAdmin || isMod)
        {
            elementButton.SetActive(false);
            elementParent.Find("TextKick").gameObject.SetActive(false);
            elementParent.Find("CheckBoxBGKick").gameObject.SetActive(false);
            elementParent.Find("CheckBoxKick").gameObject.gameObject.SetActive(false);
            if (isMod)
            {
                playerName.color = new Color32(67, 231, 255, 255);
            }
            else
            {
                playerName.color = new Color32(231, 68, 222, 255);
            }
        }
        else
        {
            elementButton.SetActive(true);
            elementParent.Find("TextKick").gameObject.SetActive(true);
            elementParent.Find("CheckBoxBGKick").gameObject.SetActive(true);
            elementParent.Find("CheckBoxKick").gameObject.gameObject.SetActive(true);
            playerName.color = new Color32(255, 255, 255, 255);
            bool buttonIsOn = false; //helps us know the neccessity of updating the button later
            // The tick is restored from playersToKick, so a refresh keeps any player the user had
            // already selected.
            if (playersToKick.Contains(playerIdAndNameSeparated[0]))
            {
                buttonIsOn = true; //helps us know the neccessity of updating the button later
            }
            SwapKickButtonToOnOrOff(elementButton, buttonIsOn);
            // The button name holds "ButtonKick " plus the combined id and name. KickButtonClicked
            // and SwapKickAllButtonToOnOrOff both rely on this exact format.
            elementButton.name = "ButtonKick " + playerIdAndName;
        }
        Image elementBackground = elementParent.GetComponent<Image>();
        if (elementBackground != null && !nextElementIsDark)
        {
            Color elementColor = elementBackground.color;
            elementParent.GetComponent<Image>().color = new Color(elementColor.r, elementColor.g, elementColor.b, 0.5f);
        }
        // The row name becomes "Element;id;name". ClearScrollList matches the prefix, and
        // ShowPlayerInfo splits on ';' to get the id at [1] and the name at [2].
        elementParent.name = elementName + ";" + playerIdAndNameSeparated[0] + ";" + playerIdAndNameSeparated[1];
    }

    private void ClearScrollList()
    {
        Transform scrollElementParentTransform = cloneableScrollElement.transform.parent;
        int childCount = scrollElementParentTransform.childCount;
        // Unity's Destroy is deferred until the end of the frame, so child indices stay valid for
        // the rest of this loop.
        for (int i = 0; i < childCount; i++)
        {
            Transform child = scrollElementParentTransform.GetChild(i);
            if (child.name.StartsWith(elementName)) GameObject.Destroy(child.gameObject); //Be sure we are not destroying any pre-existing components!
        }
    }

    public void PositiveButtonClicked()
    {
        // Nothing happens when no player is ticked, so an empty kick never closes the popup.
        if (!ShouldWeHandleButtonPress() || playersToKick.Count == 0)
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        // The popup closes before the kick messages are sent. playersToKick is only cleared
        // afterwards, so the loop still has the ids.
        ClosePopup();
        for(int i = 0; i < playersToKick.Count; i++)
        {
            OutgoingMessages.KickPlayer(playersToKick[i]);
        }
        ClearStaticDataAfterButtonPress();
    }

    public void NegativeButtonClicked()
    {
        if (!ShouldWeHandleButtonPress()) return;
        ControllerHelper.audioManager.PlayButtonClick();
        CloseByNegative();
    }

    private void CloseByNegative()
    {
        ClosePopup();
        ClearStaticDataAfterButtonPress();
    }

    private void ClearStaticDataAfterButtonPress()
    {
        playersToKick.Clear();
        receivedBansInfo.Clear();
        receivedWarningsInfo.Clear();
        givenBansInfo.Clear();
        givenWarningsInfo.Clear();
        moreTab.SetActive(false);
        selectPlayerToSeeInfoText.SetActive(true);
        selectedPlayerImage.SetActive(false);
    }

    public override void HardwareBackButtonPressed()
    {
        NegativeButtonClicked();
    }

    public void KickAllButtonClicked(GameObject button)
    {
        if (!ShouldWeHandleButtonPress()) return;

        ControllerHelper.audioManager.PlayButtonClick();
        bool shouldKickAll = true;
        // When the ticked count differs from the kickable count, every missing id is added and
        // everything is shown ticked. When the counts already match, the same call with isOn false
        // unticks all and clears the list. For example, with 3 players and 1 ticked, 2 ids are
        // added, giving 3 of 3 ticked.
        if (playersInTheWorldIdName.Count != playersToKick.Count)
        {
            shouldKickAll = false;
            for (int i = 0; i < playersInTheWorldIdName.Count; i++)
            {
                if (!playersToKick.Contains(playersInTheWorldIdName[i].playerId))
                {
                    playersToKick.Add(playersInTheWorldIdName[i].playerId);
                }
            }
        }
        SwapKickAllButtonToOnOrOff(!shouldKickAll, playersInTheWorldIdName);
    }

    public void KickButtonClicked(GameObject button)
    {
        if (!ShouldWeHandleButtonPress()) return;

        // The combined id-and-name string follows the space in the button name, and its first part
        // is the id.
        string[] buttonName = button.name.Split(' ');
        string[] idAndName = PlayerIdNameHelper.SplitCombined(buttonName[1]);
        ControllerHelper.audioManager.PlayButtonClick();
        // Tapping a kick box also selects that row for the detail panel.
        ShowPlayerInfo(button.transform.parent.gameObject);
        bool isOn = false;
        // isOn records whether the player was ticked before the tap, so the new sprite is its
        // opposite.
        if (playersToKick.Contains(idAndName[0]))
        {
            playersToKick.Remove(idAndName[0]);
            isOn = true;
        }
        else
        {
            playersToKick.Add(idAndName[0]);
        }
        SwapKickButtonToOnOrOff(button, !isOn);
    }

    private void SwapKickButtonToOnOrOff(GameObject button, bool isOn)
    {
        if (uiSpriteStorage != null)
        {
            button.transform.parent.Find("CheckBoxKick").GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(isOn);
        }
    }

    private void SwapKickAllButtonToOnOrOff(bool isOn, List<PlayerIdName> playerIdNameList)
    {
        if (uiSpriteStorage != null) checkBoxKickAll.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(isOn);
        for(int i = 0; i < playerIdNameList.Count; i++)
        {
            if (playersToKick.Contains(playerIdNameList[i].playerId))
            {
                string playerIdAndName = PlayerIdNameHelper.CombineIdAndName(playerIdNameList[i].playerId, playerIdNameList[i].playerName);
                string buttonName = "ButtonKick " + playerIdAndName;
                // GameObject.Find searches by name and only returns active objects, which matches
                // the row buttons named in UpdateScrollElementData.
                GameObject button = GameObject.Find(buttonName);
                SwapKickButtonToOnOrOff(button, isOn);
            }
        }
        // Turning kick-all off leaves nobody ticked.
        if (!isOn)
        {
            playersToKick.Clear();
        }
        // After ticking, the box reverts to off and the list is emptied whenever the counts still
        // differ. This happens, for instance, when playersToKick holds an id that is no longer
        // among the kickable players.
        if (isOn && playersInTheWorldIdName.Count != playersToKick.Count)
        {
            playersToKick.Clear();
            if (uiSpriteStorage != null)checkBoxKickAll.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(!isOn);
        }
    }

    public void ShowPlayerInfo(GameObject playerIdAndName)
    {
        if (!moreTab.activeSelf)
        {
            moreTab.SetActive(true);
        }
        if (selectPlayerToSeeInfoText.activeSelf)
        {
            selectPlayerToSeeInfoText.SetActive(false);
        }
        if (!selectedPlayerImage.activeSelf)
        {
            selectedPlayerImage.SetActive(true);
        }
        // The highlight is moved onto the tapped row and parented to it, so that it follows the
        // row as the list scrolls.
        selectedPlayerImage.transform.position = playerIdAndName.transform.position;
        selectedPlayerImage.transform.SetParent(playerIdAndName.transform);

        string[] name = playerIdAndName.name.Split(';');
        selectedPlayerName.text = TextManager.GetText(name[2]);
        bool nameIsAdminOrMod;
        PlayerData.AdminStatus playerStatus = NetworkPlayers.GetNetworkPlayerData(name[1]).playerAdminStatus;
        // Because && binds tighter than ||, the condition is false only when the target is an
        // admin or moderator and the viewer is not a moderator. Only in that case are the
        // given-bans and given-warnings rows shown.
        if (playerStatus != PlayerData.AdminStatus.AdminStatus_Admin
            && playerStatus != PlayerData.AdminStatus.AdminStatus_Moderator
            || StaticPlayer.playerData.playerAdminStatus
            == PlayerData.AdminStatus.AdminStatus_Moderator)
        {
            nameIsAdminOrMod = false;
        }
        else
        {
            nameIsAdminOrMod = true;
        }
        for (int i = 0; i < selectedModExtraInfo.Length; i++)
        {
            selectedModExtraInfo[i].SetActive(nameIsAdminOrMod);
        }
        if (playerStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
        {
            selectedPlayerName.color = new Color32(67, 231, 255, 255);
        }
        else if (playerStatus == PlayerData.AdminStatus.AdminStatus_Admin)
        {
            selectedPlayerName.color = new Color32(231, 68, 222, 255);
        }
        else
        {
            selectedPlayerName.color = new Color32(255, 255, 255, 255);
        }

        // The callback is registered before the query is sent, so the reply lands in
        // UpdateTextsAfterServerResponse. ClosePopup clears it again.
        ControllerHelper.networkClient.playerInfoUpdate = UpdateTextsAfterServerResponse;
        OutgoingMessages.QueryPlayerInfo(name[1]);
    }

    private void UpdateTextsAfterServerResponse(List<List<string>> newValues)
    {
        // Row 0 carries the scalar values at fields 2 to 8, and rows 1 to 4 are the received-bans,
        // received-warnings, given-bans and given-warnings lists, in that order.
        selectedPlayerAccountAge.text = newValues[0][2];
        selectedPlayerActiveVIP.text = newValues[0][3];
        selectedPlayerGems.text = newValues[0][4];
        selectedPlayerBans.text = newValues[0][5];
        selectedPlayerWarnings.text = newValues[0][6];

        selectedModBansGiven.text = newValues[0][7];
        selectedModWarningsGiven.text = newValues[0][8];
        receivedBansInfo = newValues[1];
        receivedWarningsInfo = newValues[2];
        givenBansInfo = newValues[3];
        givenWarningsInfo = newValues[4];
    }

    private void BanOrWarningButtonsClicked(bool banWasClicked, bool received)
    {
        // It returns early while the name text is a single space, the placeholder left when no
        // player has been shown.
        if (!ShouldWeHandleButtonPress() || selectedPlayerName.text == " ") return;

        BanAndWarningInfo newInfo = new BanAndWarningInfo(string.Empty, string.Empty, string.Empty);
        List<BanAndWarningInfo> banAndWarningInfoList = new List<BanAndWarningInfo>();
        List<string> givenValues;
        if (received)
        {
            if (banWasClicked)
            {
                // A copy is taken, so a reply that arrives mid-loop and replaces the static list
                // does not change the data being read here.
                givenValues = new List<string>(receivedBansInfo);
            }
            else 
            {
                givenValues = new List<string>(receivedWarningsInfo);
            }
        }
        else
        {
            if (banWasClicked)
            {
                givenValues = new List<string>(givenBansInfo);
            }
            else
            {
                givenValues = new List<string>(givenWarningsInfo);
            }
        }
        // i walks the odd indices: givenValues[i] is the details string and givenValues[i - 1] is
        // its timestamp. A trailing unpaired entry is skipped.
        for(int i = 1; i < givenValues.Count; i += 2)
        {
            // Details are '.'-separated "label:value" fields. A ban reads who from field 1 and the
            // reason from field 2, while a warning reads the reason from field 0 and who from
            // field 1.
            string[] misc = givenValues[i].Split('.');
            if (banWasClicked)
            {
                newInfo.byWho = misc[1].Split(':')[1];
                newInfo.reason = misc[2].Split(':')[1];
            }
            else
            {
                newInfo.reason = misc[0].Split(':')[1];
                newInfo.byWho = misc[1].Split(':')[1];
            }
            DateTime timeNow = DateTime.Now;
            // The timestamp is parsed as UTC. With AssumeUniversal and no AdjustToUniversal, the
            // result is converted to local time, so it can be compared with DateTime.Now.
            DateTime banDateTime = DateTime.ParseExact(givenValues[i - 1], "yyyy/MM/dd-HH:mm:ss.ffffff",
                        CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
            TimeSpan howLongAgo = timeNow.Subtract(banDateTime);
            // Only the largest non-zero unit is shown. For example, 1 day 3 hours gives "1 days
            // ago", and 2 hours 59 minutes gives "2 hours ago". If every unit is zero, howLongAgo
            // keeps its earlier value.
            if (howLongAgo.Days == 0)
            {
                if (howLongAgo.Hours == 0)
                {
                    if (howLongAgo.Minutes == 0)
                    {
                        if (howLongAgo.Seconds == 0)
                        {
                            if (howLongAgo.Milliseconds != 0)
                            {
                                newInfo.howLongAgo = howLongAgo.Milliseconds.ToString() + " milliseconds ago";
                            }
                        }
                        else
                        {
                            newInfo.howLongAgo = howLongAgo.Seconds.ToString() + " seconds ago";
                        }
                    }
                    else
                    {
                        newInfo.howLongAgo = howLongAgo.Minutes.ToString() + " minutes ago";
                    }
                }
                else
                {
                    newInfo.howLongAgo = howLongAgo.Hours.ToString() + " hours ago";
                }
            }
            else
            {
                newInfo.howLongAgo = howLongAgo.Days.ToString() + " days ago";
            }
            banAndWarningInfoList.Add(newInfo);
        }
        // The entries are handed to the info menu before it is toggled on, so it has its data when
        // it opens.
        AdminToolsBanAndWarningInfoUI.SetBanAndWarnInfoUIValues(banWasClicked, banAndWarningInfoList, received);
        ControllerHelper.audioManager.PlayButtonClick();
        ControllerHelper.rootUI.OnOrOffMenu(typeof(AdminToolsBanAndWarningInfoUI));
    }

    public void BanInfoButtonClicked()
    {
        BanOrWarningButtonsClicked(true, true);
    }

    public void WarningInfoButtonClicked()
    {
        BanOrWarningButtonsClicked(false, true);
    }

    public void BansGivenInfoButtonClicked()
    {
        BanOrWarningButtonsClicked(true, false);
    }

    public void WarningsGivenInfoButtonClicked()
    {
        BanOrWarningButtonsClicked(false, false);
    }

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        // Waiting one frame starts the tween on the next frame rather than in the call that asked
        // for it.
        yield return null;
        Action<ITween<Vector3>> hideCompletion = t =>
        {
            // The handler gets this menu back through the tween context set in
            // AdminToolsKickUIAnimation.
            AdminToolsKickPlayerUI pop = (AdminToolsKickPlayerUI)t.context;
            pop.HideCompleted();
        };
        AdminToolsKickUIAnimation(hiddenScale, MenuTweenState.Hidden, doInstant, hideCompletion);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;
        Action<ITween<Vector3>> showCompletion = t =>
        {
            AdminToolsKickPlayerUI pop = (AdminToolsKickPlayerUI)t.context;
            pop.ShowCompleted();
        };
        AdminToolsKickUIAnimation(visibleScale, MenuTweenState.Visible, doInstant, showCompletion);
    }

    private void AdminToolsKickUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
    {
        // The instant path sets the state and scale directly and stops any running tween. The
        // animated path marks the state as Tweening until the completion handler sets the final
        // state.
        if (forced)
        {
            tweenState = newState;
            if (itemAdminKickPlayerUITween != null) itemAdminKickPlayerUITween.stop(true);
            transform.localScale = newLocalScale;
        }
        else
        {
            tweenState = MenuTweenState.Tweening;
            itemAdminKickPlayerUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements)
                .setContext(this)
                .setCompletionHandler(doAfterTween);
            itemAdminKickPlayerUITween.start();
        }
    }

    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        // The object is deactivated only once the hide tween has finished, so the shrink animation
        // stays visible until then.
        gameObject.SetActive(false);
    }
}
