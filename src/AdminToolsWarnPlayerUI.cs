/*
 * Runs an admin pop-up that lists the other players in the world, lets the user tick players to
 * warn and shows details about the last player clicked. PopulateScrollList clones a hidden
 * template row for each player, and each row's name carries the id and name that the click
 * handlers later split back out. Clicking a row's warn button toggles that id in a static
 * selection, shows the detail panel and asks the server for the player's info, which comes back
 * through the network client's playerInfoUpdate callback. Confirming opens a reason menu, and
 * WarnPlayersAndClosePopup then sends the warnings. Closing tears down the clones and clears all
 * static state.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdminToolsWarnPlayerUI : BaseMenuUI
{
    //set references in SetupMenu when UI is starting
    private static int screenWidth = 0;
    private static int screenHeight = 0;

    private Button positiveWarnButton;
    private Button negativeBackButton;
    private RectTransform popupBG;
    private RectTransform bodyBG;
    private RectTransform scrollView;
    private TMPro.TextMeshProUGUI topicText;
    private TMPro.TextMeshProUGUI positiveWarnText;
    private TMPro.TextMeshProUGUI negativeWarnText;
    private GameObject cloneableScrollElement;
    private UISpriteStorage uiSpriteStorage;

    /// <summary>
    /// Holds the running scale tween so that an instant show or hide can stop it before setting the
    /// scale directly.
    /// </summary>
    private Prime31.ZestKit.ITween<Vector3> itemAdminWarnPlayerUITween;

    private TMPro.TextMeshProUGUI selectedPlayerName;
    private TMPro.TextMeshProUGUI selectedPlayerWarnings;
    private TMPro.TextMeshProUGUI selectedPlayerBans;
    private TMPro.TextMeshProUGUI selectedPlayerAccountAge;
    private TMPro.TextMeshProUGUI selectedPlayerGems;
    private TMPro.TextMeshProUGUI selectedPlayerActiveVIP;
    private GameObject selectedPlayerGemsInfoGameObject;
    private GameObject selectedPlayerActiveVIPInfoGameObject;

    private GameObject selectedPlayerGemsGameObject;
    private GameObject selectedPlayerActiveVIPGameObject;

    private TMPro.TextMeshProUGUI selectedModBansGiven;
    private TMPro.TextMeshProUGUI selectedModWarningsGiven;
    /// <summary>
    /// Holds the eight labels and buttons for the bans given and warnings given rows, listed in
    /// FindOwnComponents. ShowPlayerInfo switches all of them on or off together.
    /// </summary>
    private GameObject[] selectedModExtraInfo = new GameObject[8];

    /// <summary>
    /// Rebuilt and sorted by PopulateScrollList. Admins and moderators are removed from it, though
    /// their rows are still shown.
    /// </summary>
    private static List<PlayerIdName> playersInTheWorldIdName;

    /// <summary>
    /// Holds player ids only, the first part of the split id and name, not the names. It is static,
    /// so it outlives a single instance until ClearStaticDataAfterButtonPress empties it.
    /// </summary>
    private static List<string> playersToWarn = new List<string>();

    private GameObject moreTab;
    private GameObject selectPlayerToSeeInfoText;

    private GameObject selectedPlayerImage;

    private GameObject previousClickedElement;
    private Color previousImageColor;

    /// <summary>
    /// Prefix of every cloned row's name ("Element;id;name"). ClearScrollList uses it to tell
    /// clones apart from the template and other children.
    /// </summary>
    private static readonly string elementName = "Element";

    /// <summary>
    /// The four lists below hold the history pairs from the last server reply.
    /// UpdateTextsAfterServerResponse replaces them, and the info buttons read them.
    /// </summary>
    private static List<string> receivedBansInfo = new List<string>();
    private static List<string> receivedWarningsInfo = new List<string>();
    private static List<string> givenBansInfo = new List<string>();
    private static List<string> givenWarningsInfo = new List<string>();

    private Vector3 visibleScale = Vector3.one;
    private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;

    protected override void SetupMenu(int width, int height)
    {
        // The fields below must already have been set by FindOwnComponents, because this method
        // dereferences them.
        screenWidth = width;
        screenHeight = height;

        // The visible scale uses the shared menu factor with z kept at 1. The menu starts at the
        // hidden scale until a show animation runs.
        visibleScale = new Vector3(BaseMenuUI.globalScaleFactorForMenus, BaseMenuUI.globalScaleFactorForMenus, 1f);

        this.topicText.text = TextManager.GetText("Give Warning");

        this.transform.localScale = hiddenScale;

        moreTab.SetActive(false);
        selectedPlayerImage.SetActive(false);

        // When the local user is a moderator, the gems and VIP labels and values stay hidden for
        // every player they select.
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
        // Snaps back to the hidden scale before rebuilding the rows. Each call adds a new set of
        // clones, which ClearScrollList removes when the pop-up closes.
        this.transform.localScale = hiddenScale;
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

    /// <summary>
    /// Ignores iconOn and resets every detail text to its empty placeholder, with a space for the
    /// name and "0" for the counts.
    /// </summary>
    public override void SetPlayerMenuStatusIcon(bool iconOn)
    {
        this.selectedPlayerName.text = TextManager.GetText(" ");

        this.selectedPlayerWarnings.text = TextManager.GetText("0");
        this.selectedPlayerBans.text = TextManager.GetText("0");
        this.selectedPlayerAccountAge.text = TextManager.GetText("0");
        this.selectedPlayerGems.text = TextManager.GetText("0");
        this.selectedPlayerActiveVIP.text = TextManager.GetText("0");

        this.selectedModBansGiven.text = TextManager.GetText("0");
        this.selectedModWarningsGiven.text = TextManager.GetText("0");
    }

    private void ClosePopup()
    {
        ControllerHelper.rootUI.OnOrOffMenu(typeof(AdminToolsWarnPlayerUI));
        // Moves the selection highlight out of the row it was parented to, so destroying the rows
        // does not destroy it too. Clearing the callback stops late server replies from writing
        // into this menu.
        selectedPlayerImage.transform.SetParent(moreTab.transform.parent);
        ClearScrollList();
        ControllerHelper.networkClient.playerInfoUpdate = null;
    }

    protected override void FindOwnComponents()
    {
        positiveWarnButton = this.FindComponent<Button>("GiveWarningButton");
        negativeBackButton = this.FindComponent<Button>("BackButton");
        topicText = this.FindComponent<TMPro.TextMeshProUGUI>("HeaderText");
        positiveWarnText = this.FindComponent<TMPro.TextMeshProUGUI>("GiveWarningButtonText");
        negativeWarnText = this.FindComponent<TMPro.TextMeshProUGUI>("BackButtonText");
        // Every path is relative to this menu's root. The template row sits beside the clones in
        // the same Content parent.
        cloneableScrollElement = this.FindGameObject("PlayerTab/Scroll View/Viewport/Content/CloneableElement");
        popupBG = this.FindComponent<RectTransform>("SettingsBG");
        bodyBG = this.FindComponent<RectTransform>("BodyBG");
        scrollView = this.FindComponent<RectTransform>("PlayerTab");
        uiSpriteStorage = ControllerHelper.uiSpriteStorage;

        this.selectedPlayerName = this.FindComponent<TMPro.TextMeshProUGUI>("MoreTab/PlayerNameText");

        this.selectedPlayerWarnings = this.FindComponent<TMPro.TextMeshProUGUI>("MoreTab/Viewport/Content/WarningsText");
        this.selectedPlayerBans = this.FindComponent<TMPro.TextMeshProUGUI>("MoreTab/Viewport/Content/ReceivedBansText");
        this.selectedPlayerAccountAge = this.FindComponent<TMPro.TextMeshProUGUI>("MoreTab/Viewport/Content/AccountAgeText");
        this.selectedPlayerGems = this.FindComponent<TMPro.TextMeshProUGUI>("MoreTab/Viewport/Content/GemsText");
        this.selectedPlayerActiveVIP = this.FindComponent<TMPro.TextMeshProUGUI>("MoreTab/Viewport/Content/ActiveVIPText");

        this.selectedPlayerGemsInfoGameObject = this.FindGameObject("MoreTab/Viewport/Content/GemsInfoText");
        this.selectedPlayerActiveVIPInfoGameObject = this.FindGameObject("MoreTab/Viewport/Content/ActiveVIPInfoText");

        this.selectedPlayerGemsGameObject = this.FindGameObject("MoreTab/Viewport/Content/GemsText");
        this.selectedPlayerActiveVIPGameObject = this.FindGameObject("MoreTab/Viewport/Content/ActiveVIPText");

        this.selectedModBansGiven = this.FindComponent<TMPro.TextMeshProUGUI>("MoreTab/Viewport/Content/GivenBansText");
        this.selectedModWarningsGiven = this.FindComponent<TMPro.TextMeshProUGUI>("MoreTab/Viewport/Content/WarningsGivenText");

        selectedModExtraInfo[0] = this.FindGameObject("MoreTab/Viewport/Content/GivenBansInfoText");
        selectedModExtraInfo[1] = this.FindGameObject("MoreTab/Viewport/Content/GivenBansInfoButtonImage");
        selectedModExtraInfo[2] = this.FindGameObject("MoreTab/Viewport/Content/GivenBansText");
        selectedModExtraInfo[3] = this.FindGameObject("MoreTab/Viewport/Content/GivenBansInfoButton");
        selectedModExtraInfo[4] = this.FindGameObject("MoreTab/Viewport/Content/WarningsGivenInfoText");
        selectedModExtraInfo[5] = this.FindGameObject("MoreTab/Viewport/Content/WarningsGivenInfoButtonImage");
        selectedModExtraInfo[6] = this.FindGameObject("MoreTab/Viewport/Content/WarningsGivenText");
        selectedModExtraInfo[7] = this.FindGameObject("MoreTab/Viewport/Content/WarningsGivenInfoButton");

        this.moreTab = this.FindGameObject("MoreTab");
        this.selectPlayerToSeeInfoText = this.FindGameObject("MoreTabNotSelectedPlayerText");

        this.selectedPlayerImage = this.FindGameObject("PlayerTab/ElementSelectedImage");
    }

    private void PopulateScrollList()
    {
        // Turns the template on so its clones are created active, then turns it off again at the
        // end so only the clones show.
        cloneableScrollElement.SetActive(true);
        Transform elementParent = cloneableScrollElement.transform.parent;

        playersInTheWorldIdName = NetworkPlayers.GetPlayerIdAndNameOfOtherPlayers();

        // Sorts by name with string.CompareTo, which uses the current culture. Rows therefore
        // appear alphabetically.
        playersInTheWorldIdName.Sort(delegate (PlayerIdName x, PlayerIdName y)
        {
            return x.playerName.CompareTo(y.playerName);
        });

        // Alternates per row, starting dark. Rows where it is false get a half-transparent
        // background in UpdateScrollElementData.
        bool nextElementIsDark = true;
        bool alreadyInstantiatedAnAdmin = false;
        bool alreadyInstantiatedAMod = false;

        for (int i = 0; i < playersInTheWorldIdName.Count; ++i)
        {
            string idAndName = PlayerIdNameHelper.CombineIdAndName(playersInTheWorldIdName[i].playerId, playersInTheWorldIdName[i].playerName);
            GameObject scrollElement = (GameObject)GameObject.Instantiate(cloneableScrollElement);
            scrollElement.transform.SetParent(elementParent);
            scrollElement.transform.localScale = this.cloneableScrollElement.transform.localScale;

            // An admin or moderator still gets a row, but it has no warn controls. The player is
            // removed from the list, and i is stepped back so that the next loop pass reads the
            // player that moved into this index. For example, with [A, Mod, B], i=1 removes Mod, i
            // goes back to 1, and the next pass handles B at index 1.
            PlayerData.AdminStatus networkAdminStatus = NetworkPlayers.GetNetworkPlayerData(playersInTheWorldIdName[i].playerId).playerAdminStatus;

            if (networkAdminStatus == PlayerData.AdminStatus.AdminStatus_Admin ||
                networkAdminStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
            {
                playersInTheWorldIdName.Remove(playersInTheWorldIdName[i]);
                --i;

                if (networkAdminStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
                {
                    alreadyInstantiatedAMod = true;
                }
                else
                {
                    alreadyInstantiatedAnAdmin = true;
                }
            }

            UpdateScrollElementData(scrollElement.transform, idAndName, alreadyInstantiatedAnAdmin, nextElementIsDark, alreadyInstantiatedAMod);
            nextElementIsDark = !nextElementIsDark;
            // The flags are reset every pass, so they only describe the row just built.
            alreadyInstantiatedAnAdmin = false;
            alreadyInstantiatedAMod = false;
        }
        cloneableScrollElement.SetActive(false);
    }

    /// <summary>
    /// elementParent is the cloned row. Its children ButtonWarn, Name, TextWarn, CheckBoxBGWarn and
    /// CheckBoxWarn must exist, because Find results are used without null checks.
    /// </summary>
    private void UpdateScrollElementData(Transform elementParent, string playerIdAndName, bool isAdmin, bool nextElementIsDark, bool isMod)
    {
        GameObject buttonWarn = elementParent.Find("ButtonWarn").gameObject;
        // Index 0 of the split is the id and index 1 is the name. The same order is written into
        // the row's own name below.
        string[] idAndName = PlayerIdNameHelper.SplitCombined(playerIdAndName);

        TMPro.TextMeshProUGUI elementNameText = elementParent.Find("Name").GetComponent<TMPro.TextMeshProUGUI>();
        elementNameText.text = idAndName[1];

        // For staff rows the warn controls are destroyed, and the name is tinted with the same
        // moderator or admin colour that ShowPlayerInfo uses for the selected name.
        if (isAdmin || isMod)
        {
            GameObject.Destroy(buttonWarn);
            GameObject.Destroy(elementParent.Find("TextWarn").gameObject);
            GameObject.Destroy(elementParent.Find("CheckBoxBGWarn").gameObject);
            GameObject.Destroy(elementParent.Find("CheckBoxWarn").gameObject);

            if (isMod)
            {
                elementNameText.color = new Color32(67, 231, 255, 255);
            }
            else
            {
                elementNameText.color = new Color32(231, 68, 222, 255);
            }
        }
        else
        {
            SwapWarnButtonToOnOrOff(buttonWarn, false);
            // WarnButtonClicked recovers the player by splitting this name on spaces and taking
            // the second part.
            buttonWarn.name = "ButtonWarn " + playerIdAndName;
        }

        Image elementBGImage = elementParent.GetComponent<Image>();

        if (elementBGImage != null)
        {
            if (!nextElementIsDark)
            {
                Color elementBGColor = elementParent.GetComponent<Image>().color;
                elementParent.GetComponent<Image>().color = new Color(elementBGColor.r, elementBGColor.g, elementBGColor.b, 0.5f);
            }
        }

        // ShowPlayerInfo splits this name on ';', where index 1 is the id and index 2 is the name.
        // ClearScrollList matches the "Element" prefix.
        elementParent.name = elementName + ";" + idAndName[0] + ";" + idAndName[1];
    }

    private void ClearScrollList()
    {
        Transform elementParent = cloneableScrollElement.transform.parent;
        // Unity's Destroy only takes effect at the end of the frame, so child indices stay valid
        // while this loop runs. The template is kept because its name does not start with the
        // prefix.
        int childCount = elementParent.childCount;

        for (int i = 0; i < childCount; ++i)
        {
            Transform child = elementParent.GetChild(i);
            if (child.name.StartsWith(elementName))
            {
                GameObject.Destroy(child.gameObject);
            }
        }
    }

    public void PositiveButtonClicked()
    {
        // Does nothing unless at least one player is ticked. The reason menu receives true and
        // this menu's GameObject.
        if (!ShouldWeHandleButtonPress() || playersToWarn.Count == 0)
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

        AdminToolsReasonForWarningsAndBansUI.SetReasonsUIValues(true, gameObject);
        ControllerHelper.rootUI.OnOrOffMenu(typeof(AdminToolsReasonForWarningsAndBansUI));
    }

    /// <summary>
    /// Sends one warn message per selected id, all with the same reason, then closes the menu and
    /// resets the selection and history.
    /// </summary>
    public void WarnPlayersAndClosePopup(string reasonForWarning)
    {
        for (int i = 0; i < playersToWarn.Count; ++i)
        {
            OutgoingMessages.WarnPlayer(playersToWarn[i], reasonForWarning);
        }
        ClosePopup();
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

    private void CloseByNegative()
    {
        ClosePopup();
        ClearStaticDataAfterButtonPress();
    }

    /// <summary>
    /// Also returns the detail area to its first state, with the panel and highlight hidden and the
    /// prompt text shown.
    /// </summary>
    private void ClearStaticDataAfterButtonPress()
    {
        playersToWarn.Clear();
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

    public void WarnButtonClicked(GameObject button)
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        // The button name is "ButtonWarn " + combined id and name, so index 1 is the combined part
        // up to any later space. Index 0 of its split is the id that gets stored.
        string[] buttonNameSplit = button.name.Split(' ');
        string[] playerIdAndName = PlayerIdNameHelper.SplitCombined(buttonNameSplit[1]);

        ShowPlayerInfo(button.transform.parent.gameObject);

        ControllerHelper.audioManager.PlayButtonClick();

        // Toggle rule: if the id was already chosen it is removed, and isClicked becomes true so
        // the box is drawn off. Otherwise the id is added and the box is drawn on.
        bool isClicked = false;

        if (playersToWarn.Contains(playerIdAndName[0]))
        {
            playersToWarn.Remove(playerIdAndName[0]);
            isClicked = true;
        }
        else
        {
            playersToWarn.Add(playerIdAndName[0]);
        }

        SwapWarnButtonToOnOrOff(button, !isClicked);
    }

    private void SwapWarnButtonToOnOrOff(GameObject button, bool isOn)
    {
        // Skipped when no sprite store was found. The selection still changes in that case, only
        // the icon stays the same.
        if (uiSpriteStorage != null)
        {
            button.transform.parent.Find("CheckBoxWarn").GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(isOn);
        }
    }

    /// <summary>
    /// The argument is a cloned row, whose name must have the form "Element;id;name".
    /// </summary>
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
        // Moves the highlight onto the clicked row and parents it there, so it scrolls with that
        // row.
        selectedPlayerImage.transform.position = playerIdAndName.transform.position;
        selectedPlayerImage.transform.SetParent(playerIdAndName.transform);

        string[] idAndName = playerIdAndName.name.Split(';');

        this.selectedPlayerName.text = TextManager.GetText(idAndName[2]);

        // The given-bans and given-warnings rows appear only when the chosen player is staff and
        // the local user is not a moderator. For example, an admin viewing a moderator sees them,
        // but a moderator viewing an admin does not.
        bool isMod = false;
        var statusOfPlayer = NetworkPlayers.GetNetworkPlayerData(idAndName[1]).playerAdminStatus;
        if ((statusOfPlayer != PlayerData.AdminStatus.AdminStatus_Admin && statusOfPlayer != PlayerData.AdminStatus.AdminStatus_Moderator) ||
            StaticPlayer.playerData.playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
        {
            isMod = false;
        }
        else
        {
            isMod = true;
        }

        for (int i = 0; i < selectedModExtraInfo.Length; ++i)
        {
            selectedModExtraInfo[i].SetActive(isMod);
        }

        if(statusOfPlayer == PlayerData.AdminStatus.AdminStatus_Moderator)
        {
            this.selectedPlayerName.color = new Color32(67, 231, 255, 255);
        }
        else if(statusOfPlayer == PlayerData.AdminStatus.AdminStatus_Admin)
        {
            this.selectedPlayerName.color = new Color32(231, 68, 222, 255);
        }
        else
        {
            this.selectedPlayerName.color = new Color32(255, 255, 255, 255);
        }

        // The callback is set before the query is sent, so the reply is routed to this menu. A
        // later click replaces the callback, so the older reply's handler is dropped.
        ControllerHelper.networkClient.playerInfoUpdate = UpdateTextsAfterServerResponse;
        OutgoingMessages.QueryPlayerInfo(idAndName[1]);
    }

    /// <summary>
    /// Expects newValues[0] to have at least nine entries, with indices 2 to 8 mapped to the text
    /// fields below. Entries 1 to 4 are the received bans, received warnings, given bans and given
    /// warnings lists, each made of timestamp and detail pairs.
    /// </summary>
    private void UpdateTextsAfterServerResponse(List<List<string>> newValues)
    {
        this.selectedPlayerAccountAge.text = newValues[0][2];
        this.selectedPlayerActiveVIP.text = newValues[0][3];
        this.selectedPlayerGems.text = newValues[0][4];
        this.selectedPlayerBans.text = newValues[0][5];
        this.selectedPlayerWarnings.text = newValues[0][6];
        this.selectedModBansGiven.text = newValues[0][7];
        this.selectedModWarningsGiven.text = newValues[0][8];

        receivedBansInfo = newValues[1];
        receivedWarningsInfo = newValues[2];
        givenBansInfo = newValues[3];
        givenWarningsInfo = newValues[4];
    }

    private void BanOrWarningButtonsClicked(bool banWasClicked, bool received)
    {
        // Returns when the name text is a single space, which is the value SetPlayerMenuStatusIcon
        // writes.
        if (!ShouldWeHandleButtonPress() || this.selectedPlayerName.text == " ")
        {
            return;
        }

        BanAndWarningInfo banOrWarningInfo =
            new BanAndWarningInfo(string.Empty, string.Empty, string.Empty);

        List<BanAndWarningInfo> allBansOrWarningsOfPlayers =
            new List<BanAndWarningInfo>();

        List<string> infoList;

        if (received)
        {
            if (banWasClicked)
            {
                infoList = new List<string>(receivedBansInfo);
            }
            else
            {
                infoList = new List<string>(receivedWarningsInfo);
            }
        }
        else
        {
            if (banWasClicked)
            {
                infoList = new List<string>(givenBansInfo);
            }
            else
            {
                infoList = new List<string>(givenWarningsInfo);
            }
        }

        // Entries come in pairs: the timestamp at an even index and the details at the next odd
        // one. Details are split on '.' into "label:value" parts, and the text after the first ':'
        // is kept. Bans read the giver from part 1 and the reason from part 2. Warnings read the
        // reason from part 0 and the giver from part 1.
        for (int i = 1; i < infoList.Count; i += 2)
        {
            string[] givenByAndReason = infoList[i].Split('.');

            if (banWasClicked)
            {
                banOrWarningInfo.byWho = givenByAndReason[1].Split(':')[1];
                banOrWarningInfo.reason = givenByAndReason[2].Split(':')[1];
            }
            else
            {
                banOrWarningInfo.reason = givenByAndReason[0].Split(':')[1];
                banOrWarningInfo.byWho = givenByAndReason[1].Split(':')[1];
            }

            DateTime dt1 = DateTime.Now;
            // The stamp is parsed as UTC and turned into local time, so subtracting DateTime.Now
            // compares two local times.
            DateTime dt2 = DateTime.ParseExact(infoList[i - 1], "yyyy/MM/dd-HH:mm:ss.ffffff", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);

            // Only the largest non-zero unit is shown. For example, 3 hours and 20 minutes ago
            // gives Days 0 and Hours 3, so the text is "3 hours ago". If every unit is zero,
            // howLongAgo keeps its earlier value.
            TimeSpan difference = dt1.Subtract(dt2);

            //Days
            if (difference.Days == 0)
            {
                //Hours
                if (difference.Hours == 0)
                {
                    //Minutes
                    if (difference.Minutes == 0)
                    {
                        //Seconds
                        if (difference.Seconds == 0)
                        {
                            //MilliSeconds
                            if (difference.Milliseconds != 0)
                            {
                                banOrWarningInfo.howLongAgo = difference.Milliseconds.ToString() + " milliseconds ago";
                            }
                        }
                        else
                        {
                            banOrWarningInfo.howLongAgo = difference.Seconds.ToString() + " seconds ago";
                        }
                    }
                    else
                    {
                        banOrWarningInfo.howLongAgo = difference.Minutes.ToString() + " minutes ago";
                    }
                }
                //Hours
                else
                {
                    banOrWarningInfo.howLongAgo = difference.Hours.ToString() + " hours ago";
                }
            }
            //Days
            else
            {
                banOrWarningInfo.howLongAgo = difference.Days.ToString() + " days ago";
            }

            allBansOrWarningsOfPlayers.Add(banOrWarningInfo);
        }

        // The info menu gets the built list and which of the four kinds was clicked before it is
        // opened.
        AdminToolsBanAndWarningInfoUI.SetBanAndWarnInfoUIValues(banWasClicked, allBansOrWarningsOfPlayers, received);
        ControllerHelper.audioManager.PlayButtonClick();
        ControllerHelper.rootUI.OnOrOffMenu(typeof(AdminToolsBanAndWarningInfoUI));
    }

    public void BanInfoButtonClicked()
    {
        this.BanOrWarningButtonsClicked(true, true);
    }

    public void WarningInfoButtonClicked()
    {
        this.BanOrWarningButtonsClicked(false, true);
    }

    public void BansGivenInfoButtonClicked()
    {
        this.BanOrWarningButtonsClicked(true, false);
    }

    public void WarningsGivenInfoButtonClicked()
    {
        this.BanOrWarningButtonsClicked(false, false);
    }

    protected override System.Collections.IEnumerator DoHideAnimation(bool doInstant = false)
    {
        // Waits one frame before starting the tween.
        yield return null;

        Action<Prime31.ZestKit.ITween<Vector3>> endAction = delegate (Prime31.ZestKit.ITween<Vector3> tween)
        {
            // The context is the object passed to setContext in AdminToolsWarnUIAnimation, so this
            // cast gets back the same menu.
            AdminToolsWarnPlayerUI hostObject = (AdminToolsWarnPlayerUI)tween.context;
            hostObject.HideCompleted();
        };

        this.AdminToolsWarnUIAnimation(hiddenScale, MenuTweenState.Hidden, doInstant, endAction);
    }

    protected override System.Collections.IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;

        Action<Prime31.ZestKit.ITween<Vector3>> endAction = delegate (Prime31.ZestKit.ITween<Vector3> tween)
        {
            AdminToolsWarnPlayerUI hostObject = (AdminToolsWarnPlayerUI)tween.context;
            hostObject.ShowCompleted();
        };

        this.AdminToolsWarnUIAnimation(visibleScale, MenuTweenState.Visible, doInstant, endAction);
    }

    /// <summary>
    /// When forced is true, the state and scale change at once and no completion handler runs, so
    /// an instant hide leaves the GameObject active. Otherwise the state stays Tweening until the
    /// handler calls ShowCompleted or HideCompleted.
    /// </summary>
    private void AdminToolsWarnUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<Prime31.ZestKit.ITween<Vector3>> doAfterTween)
    {
        if (forced)
        {
            tweenState = newState;
            if (itemAdminWarnPlayerUITween != null)
            {
                itemAdminWarnPlayerUITween.stop(true);
            }
            this.transform.localScale = newLocalScale;
        }
        else
        {
            tweenState = MenuTweenState.Tweening;

            itemAdminWarnPlayerUITween =
                transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).
                    setContext(this).
                    setCompletionHandler(doAfterTween);

            itemAdminWarnPlayerUITween.start();
        }
    }

    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    /// <summary>
    /// Deactivates the whole menu once the hide tween has finished.
    /// </summary>
    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        this.gameObject.SetActive(false);
    }
}
