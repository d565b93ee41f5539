/*
 * Runs a popup menu that lists the other players in the world, lets an admin or moderator tick
 * players and send a kill request for each ticked one, and shows details of one picked player.
 * PopulateScrollList clones a template row per player, and each row's name and kill-button name
 * carry the player id so the click handlers can recover it. The ticked ids, the filtered player
 * list and the ban and warning lists sit in static fields shared by the handlers. ShowPlayerInfo
 * registers a network callback that fills the detail texts and lists, which the four info buttons
 * format for a second menu. Closing clears the rows, the callback and that static state.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AdminToolsKillPlayerUI : BaseMenuUI
{
	private static int screenWidth = 0;

	private static int screenHeight = 0;

	private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
	/// <summary>
	/// Starts at one but is replaced in SetupMenu by the global menu scale factor, and is the
	/// target scale of the show tween.
	/// </summary>
	private Vector3 visibleScale = Vector3.one;

	private UnityEngine.UI.Button positiveKillButton;

	private UnityEngine.UI.Button negativeBackButton;

	private UnityEngine.UI.Button killAllButton;

    private RectTransform checkBoxBGKillAll;

    private RectTransform checkBoxKillAll;

    private TextMeshProUGUI textKillAll;

    private RectTransform popupBG;

    private RectTransform bodyBG;

    private RectTransform scrollView;

    private TextMeshProUGUI topicText;

    private TextMeshProUGUI positiveKillText;

    private TextMeshProUGUI negativeKillText;

    private GameObject cloneableScrollElement;

    private UISpriteStorage uiSpriteStorage;

    private ITween<Vector3> itemAdminKillPlayerUITween;

    /// <summary>
    /// Holds the eight given-bans and given-warnings labels, texts and buttons, filled in
    /// FindOwnComponents and shown or hidden together in ShowPlayerInfo.
    /// </summary>
    private GameObject[] selectedModExtraInfo = new GameObject[8];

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

    private GameObject moreTab;

    private GameObject selectPlayerToSeeInfoText;

    private GameObject selectedPlayerImage;

	/// <summary>
	/// After PopulateScrollList this holds only players whose rows have kill controls, because
	/// admins and moderators are removed from it while their rows are built; the kill-all logic
	/// compares against this list.
	/// </summary>
	private static List<PlayerIdName> playersInTheWorldIdName;

	/// <summary>
	/// Ids ticked for killing; shared by the single and kill-all toggles and emptied after either
	/// footer button is pressed.
	/// </summary>
	private static List<string> playersToKill = new List<string>();

	/// <summary>
	/// Prefix of every cloned row's name, so ClearScrollList can tell rows from the template and
	/// other children of the scroll content.
	/// </summary>
	private static readonly string elementName = "Element";

	/// <summary>
	/// Each of the four info lists alternates entries: even index is a timestamp, the next odd
	/// index is the matching dot-separated detail text, as read in BanOrWarningButtonsClicked.
	/// </summary>
	private static List<string> receivedBansInfo = new List<string>();

	private static List<string> receivedWarningsInfo = new List<string>();

	private static List<string> givenBansInfo = new List<string>();

	private static List<string> givenWarningsInfo = new List<string>();

    protected override void SetupMenu(int width, int height)
    {
        screenWidth = width;
        screenHeight = height;
        // Computed here rather than in the field initializer because the global factor is read at
        // setup time.
        visibleScale = new Vector3(BaseMenuUI.globalScaleFactorForMenus, BaseMenuUI.globalScaleFactorForMenus, 1f);

        topicText.text = TextManager.GetText("Kill player from World");
        // The menu starts shrunk to the hidden scale; DoShowAnimation grows it to visibleScale.
        transform.localScale = hiddenScale;

        moreTab.SetActive(false);
        selectedPlayerImage.SetActive(false);

        // Moderator does not see gems or active vip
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
		// Shrinks the menu first, then rebuilds the rows from the current player list.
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
        // Resets every detail text to a placeholder, whatever iconOn is; a single-space name is
        // what BanOrWarningButtonsClicked treats as no player selected.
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
		ControllerHelper.rootUI.OnOrOffMenu(typeof(AdminToolsKillPlayerUI));

        // Moves the selection highlight off its row before the rows are destroyed, so it is not
        // destroyed with them.
        selectedPlayerImage.transform.SetParent(moreTab.transform.parent);

        ClearScrollList();
        // Unregisters the callback set in ShowPlayerInfo, so a player-info response is no longer
        // routed to this menu's texts.
        ControllerHelper.networkClient.playerInfoUpdate = null;
        checkBoxKillAll.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(false);
	}

    protected override void FindOwnComponents()
    {
        positiveKillButton = FindComponent<Button>("AcceptKillButton");
		negativeBackButton = FindComponent<Button>("BackButton");
		killAllButton = FindComponent<Button>("ButtonKillAll");
		checkBoxBGKillAll = FindComponent<RectTransform>("CheckBoxBGKillAll");
		checkBoxKillAll = FindComponent<RectTransform>("CheckBoxKillAll");
		textKillAll = FindComponent<TextMeshProUGUI>("TextKillAll");
		topicText = FindComponent<TextMeshProUGUI>("HeaderText");
		positiveKillText = FindComponent<TextMeshProUGUI>("AcceptKillButtonText");
		negativeKillText = FindComponent<TextMeshProUGUI>("BackButtonText");
		// The template row is kept inactive; PopulateScrollList switches it on only while cloning
		// so the clones start active.
		cloneableScrollElement = FindGameObject("PlayerTab/Scroll View/Viewport/Content/CloneableElement");
		popupBG = FindComponent<RectTransform>("SettingsBG");
		bodyBG = FindComponent<RectTransform>("BodyBG");
		scrollView = FindComponent<RectTransform>("PlayerTab");

        uiSpriteStorage = ControllerHelper.uiSpriteStorage;

        // PLAYER INFO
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

        // ONLY VISIBLE TO ADMIN/MOD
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

        // The kill-all checkbox starts unticked; ClosePopup resets it again each time the menu
        // closes.
        checkBoxKillAll.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(false);
    }

	private void PopulateScrollList()
	{
		cloneableScrollElement.SetActive(true);
		Transform scrollContent = cloneableScrollElement.transform.parent;

		// Replaced on every refresh, so ids in playersToKill refer to players listed at the last
		// population.
		playersInTheWorldIdName = NetworkPlayers.GetPlayerIdAndNameOfOtherPlayers();

        // Sort alphabetically
        playersInTheWorldIdName.Sort(delegate(PlayerIdName x, PlayerIdName y)
            {
                return x.playerName.CompareTo(y.playerName);
            }
        );

        // Rows alternate between full and half background alpha, starting with full: rows 0, 2, 4
        // stay full, rows 1, 3, 5 get 0.5 alpha.
        bool isDark = true;
        bool isAdmin = false;
        bool isMod = false;
        for (int i = 0; i < playersInTheWorldIdName.Count; i++)
        {
            string text = PlayerIdNameHelper.CombineIdAndName(playersInTheWorldIdName[i].playerId, playersInTheWorldIdName[i].playerName);
            // A row is cloned for every player, including admins and moderators, before their
            // status is checked.
            GameObject scrollElement = UnityEngine.Object.Instantiate(cloneableScrollElement);
            scrollElement.transform.SetParent(scrollContent);
            scrollElement.transform.localScale = cloneableScrollElement.transform.localScale;

            PlayerData.AdminStatus foundAdminStatus = NetworkPlayers.GetNetworkPlayerData(playersInTheWorldIdName[i].playerId).playerAdminStatus;
            if (foundAdminStatus == PlayerData.AdminStatus.AdminStatus_Admin || foundAdminStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
            {
                // Dropping the entry and stepping i back makes the next pass read the player that
                // slid into this index, so no player is skipped; the row already cloned for the
                // dropped player is still filled below. Example: with players A, B(admin), C,
                // index 1 is B, B is removed, i goes back to 1 and the next pass handles C.
                playersInTheWorldIdName.Remove(playersInTheWorldIdName[i]);
                i--;
                if (foundAdminStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
                {
                    isMod = true;
                }
                else
                {
                    isAdmin = true;
                }
            }

            UpdateScrollElementData(scrollElement.transform, text, isAdmin, isDark, isMod);
            isDark = !isDark;
            // The status flags are reset each pass so one admin or moderator does not mark later
            // rows.
            isAdmin = false;
            isMod = false;
        }

		// Hiding the template again keeps it out of the visible list; rows already cloned stay
		// active.
		cloneableScrollElement.SetActive(false);
	}

	private void UpdateScrollElementData(Transform elementParent, string playerIdAndName, bool isAdmin, bool nextElementIsDark, bool isMod)
	{
		// Looked up before any destroy because it is either destroyed with the other kill controls
		// or renamed below.
		GameObject killButton = elementParent.Find("ButtonKill").gameObject;

		string[] idAndName = PlayerIdNameHelper.SplitCombined(playerIdAndName);
        TextMeshProUGUI nameText = elementParent.Find("Name").GetComponent<TextMeshProUGUI>();
		// SplitCombined yields the id at index 0 and the name at index 1, the order also used for
		// the row name below.
		nameText.text = idAndName[1];
		
        if (isAdmin || isMod)
        {
            // Admins and moderators get no kill button, label or checkbox, so they cannot be
            // ticked; their names are coloured instead, with the same colours ShowPlayerInfo uses.
            UnityEngine.Object.Destroy(killButton);
            UnityEngine.Object.Destroy(elementParent.Find("TextKill").gameObject);
            UnityEngine.Object.Destroy(elementParent.Find("CheckBoxBGKill").gameObject);
            UnityEngine.Object.Destroy(elementParent.Find("CheckBoxKill").gameObject);

            if (isMod)
            {
                nameText.color = new Color32(67, 231, 255, 255);
            }
            else
            {
                nameText.color = new Color32(231, 68, 222, 255);
            }
		}
		else
		{
            SwapKillButtonToOnOrOff(killButton, false);
			// The button name carries the combined id and name, which KillButtonClicked splits
			// back out and SwapKillAllButtonToOnOrOff searches for with GameObject.Find.
			killButton.name = "ButtonKill " + playerIdAndName;
		}

		Image elementImage = elementParent.GetComponent<Image>();
		if (elementImage != null && !nextElementIsDark)
		{
			Color color = elementImage.color;
            elementParent.GetComponent<Image>().color = new Color(color.r, color.g, color.b, 0.5f);
		}

        // The row name has the form prefix;id;name; ShowPlayerInfo reads the id from field 1 and
        // the name from field 2.
        elementParent.name = elementName + ";" + idAndName[0] + ";" + idAndName[1];
	}

	private void ClearScrollList()
	{
        Transform scrollContent = this.cloneableScrollElement.transform.parent;
		int childCount = scrollContent.childCount;
		// Destroy takes effect after the current frame, so the child count and indices stay stable
		// through this loop.
		for (int i = 0; i < childCount; i++)
		{
            Transform child = scrollContent.GetChild(i);
            // Only cloned rows match the prefix; the template, named CloneableElement, does not
            // and survives.
            if (child.name.StartsWith(elementName))
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}
	}

	public void PositiveButtonClicked()
	{
		// Does nothing while no player is ticked.
		if (ShouldWeHandleButtonPress() && playersToKill.Count != 0)
		{
			ControllerHelper.audioManager.PlayButtonClick();
            // ClosePopup leaves playersToKill untouched, so the ids are still there for the send
            // loop; they are cleared only afterwards.
            ClosePopup();

            for (int i = 0; i < playersToKill.Count; i++)
            {
                // One kill message is sent per ticked id.
                OutgoingMessages.KillPlayer(playersToKill[i]);
            }

            ClearStaticDataAfterButtonPress();
        }
	}

	public void NegativeButtonClicked()
	{
		if (ShouldWeHandleButtonPress())
		{
			ControllerHelper.audioManager.PlayButtonClick();
			CloseByNegative();
		}
	}

	private void CloseByNegative()
	{
        ClosePopup();
        ClearStaticDataAfterButtonPress();
    }

    private void ClearStaticDataAfterButtonPress()
    {
        playersToKill.Clear();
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

	public void KillAllButtonClicked(GameObject button)
	{
		if (ShouldWeHandleButtonPress())
		{
			ControllerHelper.audioManager.PlayButtonClick();
			bool isOn = true;
            // The counts match when every listed player is already ticked; isOn then stays true
            // and the call below unticks everything. Otherwise the missing ids are added and all
            // are ticked. Example: with 3 listed players and 1 ticked, 2 ids are added and all 3
            // boxes show ticked.
            if (playersInTheWorldIdName.Count == playersToKill.Count)
            {
            }
            else
            {
                isOn = false;
                for (int i = 0; i < playersInTheWorldIdName.Count; i++)
                {
                    if (!playersToKill.Contains(playersInTheWorldIdName[i].playerId))
                    {
                        playersToKill.Add(playersInTheWorldIdName[i].playerId);
                    }
                }
            }

			SwapKillAllButtonToOnOrOff(!isOn, playersInTheWorldIdName);
        }
	}

	public void KillButtonClicked(GameObject button)
	{
		if (ShouldWeHandleButtonPress())
		{
            // Takes the second space-separated piece of the name given to the button in
            // UpdateScrollElementData and splits it into id and name.
            string[] nameArray = button.name.Split(' ');
            string[] idAndName = PlayerIdNameHelper.SplitCombined(nameArray[1]);

			ControllerHelper.audioManager.PlayButtonClick();
			bool isOn = false;
            // Toggles the id: a ticked id is removed and its box shown unticked, an unticked one
            // is added and shown ticked.
            if (playersToKill.Contains(idAndName[0]))
            {
                playersToKill.Remove(idAndName[0]);
                isOn = true;
            }
            else
            {
                playersToKill.Add(idAndName[0]);
            }

            SwapKillButtonToOnOrOff(button, !isOn);
        }
	}

    private void SwapKillButtonToOnOrOff(GameObject button, bool isOn)
    {
        if (uiSpriteStorage != null)
        {
            // The checkbox is a sibling of the button under the same row.
            button.transform.parent.Find("CheckBoxKill").GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(isOn);
        }
    }

    private void SwapKillAllButtonToOnOrOff(bool isOn, List<PlayerIdName> playerIdNameList)
    {
        if (uiSpriteStorage != null)
        {
            checkBoxKillAll.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(isOn);
        }

        // Only rows whose id is ticked are changed; when unticking all, this runs before the list
        // is cleared so every ticked row is reset first.
        for (int i = 0; i < playerIdNameList.Count; i++)
        {
			if (playersToKill.Contains(playerIdNameList[i].playerId))
			{
                string playerIdAndName = PlayerIdNameHelper.CombineIdAndName(playerIdNameList[i].playerId, playerIdNameList[i].playerName);
                string buttonName = "ButtonKill " + playerIdAndName;
				// GameObject.Find searches active objects by name, which works because each kill
				// button was given a unique id-based name.
				GameObject button = GameObject.Find(buttonName);
                SwapKillButtonToOnOrOff(button, isOn);
			}
		}

        if (!isOn)
        {
            playersToKill.Clear();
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
        // The highlight is moved onto the clicked row and parented to it, so it stays with that
        // row while the list scrolls.
        selectedPlayerImage.transform.position = playerIdAndName.transform.position;
        selectedPlayerImage.transform.SetParent(playerIdAndName.transform);

        // The clicked object is a row, whose name follows the prefix;id;name form.
        string[] nameArray = playerIdAndName.name.Split(';');
        selectedPlayerName.text = TextManager.GetText(nameArray[2]);

		bool doExtraInfoObjectsStayVisible = false;
        PlayerData.AdminStatus reveiveAdminStatus = NetworkPlayers.GetNetworkPlayerData(nameArray[1]).playerAdminStatus;
        // Given-bans and given-warnings details show only when the picked player is an admin or
        // moderator and the viewer is not a moderator; for every other case the flag stays false.
        if (reveiveAdminStatus == PlayerData.AdminStatus.AdminStatus_Admin || reveiveAdminStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
        {
            if (StaticPlayer.playerData.playerAdminStatus != PlayerData.AdminStatus.AdminStatus_Moderator)
            {
                doExtraInfoObjectsStayVisible = true;
            }
            else
            {
                doExtraInfoObjectsStayVisible = false;
            }
        }

        for (int i = 0; i < selectedModExtraInfo.Length; i++)
        {
            selectedModExtraInfo[i].SetActive(doExtraInfoObjectsStayVisible);
        }

        if (reveiveAdminStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
        {
            selectedPlayerName.color = new Color32(67, 231, 255, 255);
        }
        else if (reveiveAdminStatus == PlayerData.AdminStatus.AdminStatus_Admin)
        {
            selectedPlayerName.color = new Color32(231, 68, 222, 255);
        }
        else
        {
            selectedPlayerName.color = new Color32(255, 255, 255, 255);
        }

        // The callback is set before the query is sent, so the reply fills this menu's texts.
        ControllerHelper.networkClient.playerInfoUpdate = UpdateTextsAfterServerResponse;
        OutgoingMessages.QueryPlayerInfo(nameArray[1]);
	}

    private void UpdateTextsAfterServerResponse(List<List<string>> newValues)
    {
        // Row 0 holds scalar fields at indices 2 to 8; rows 1 to 4 are the received-bans,
        // received-warnings, given-bans and given-warnings lists, which replace the static lists.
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
		// Returns early while the name text is a single space, the placeholder left when no player
		// is shown.
		if (!ShouldWeHandleButtonPress() || selectedPlayerName.text == " ")
		{
			return;
		}

		BanAndWarningInfo helperBanAndWarningInfo = new BanAndWarningInfo(string.Empty, string.Empty, string.Empty);
		List<BanAndWarningInfo> infoList = new List<BanAndWarningInfo>();
		List<string> infoEntries;
		if (received)
		{
			if (banWasClicked)
			{
				// Copies of the static lists are used, so a reply arriving meanwhile does not
				// change the list being read.
				infoEntries = new List<string>(receivedBansInfo);
			}
			else
			{
				infoEntries = new List<string>(receivedWarningsInfo);
			}
		}
		else if (banWasClicked)
		{
			infoEntries = new List<string>(givenBansInfo);
		}
		else
		{
			infoEntries = new List<string>(givenWarningsInfo);
		}
		// Starts at 1 and steps by 2 to visit each detail text, with its timestamp one index
		// earlier.
		for (int i = 1; i < infoEntries.Count; i += 2)
		{
			// Each detail splits on dots into label:value fields; for bans field 1 is who and
			// field 2 the reason, for warnings field 0 is the reason and field 1 who.
			string[] fields = infoEntries[i].Split('.');
			
            if (banWasClicked)
			{
                helperBanAndWarningInfo.byWho = fields[1].Split(':')[1];
                helperBanAndWarningInfo.reason = fields[2].Split(':')[1];
			}
			else
			{
                helperBanAndWarningInfo.reason = fields[0].Split(':')[1];
                helperBanAndWarningInfo.byWho = fields[1].Split(':')[1];
            }

            DateTime now = DateTime.Now;
            // The timestamp is read in invariant culture and treated as UTC, and the result is
            // compared with the local current time.
            DateTime endedAt = DateTime.ParseExact(infoEntries[i-1], "yyyy/MM/dd-HH:mm:ss.ffffff", System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);

            TimeSpan timeDifference = now.Subtract(endedAt);

            // BEAUTIFY
            if (timeDifference.Days == 0)
            {
                if (timeDifference.Hours == 0)
                {
                    if (timeDifference.Minutes == 0)
                    {
                        if (timeDifference.Seconds == 0)
                        {
                            // When the difference is zero down to the millisecond, howLongAgo is
                            // not set in this pass.
                            if (timeDifference.Milliseconds != 0)
                            {
                                helperBanAndWarningInfo.howLongAgo = timeDifference.Milliseconds.ToString() + " milliseconds ago";
                            }
                        }
                        else
                        {
                            helperBanAndWarningInfo.howLongAgo = timeDifference.Seconds + " seconds ago";
                        }
                    }
                    else
                    {
                        helperBanAndWarningInfo.howLongAgo = timeDifference.Minutes + " minutes ago";
                    }
                }
                else
                {
                    helperBanAndWarningInfo.howLongAgo = timeDifference.Hours + " hours ago";
                }
            }
            else
            {
                helperBanAndWarningInfo.howLongAgo = timeDifference.Days + " days ago";
            }

			infoList.Add(helperBanAndWarningInfo);
		}
		// The formatted entries are passed to the info menu before it is opened, so it has them
		// when it appears.
		AdminToolsBanAndWarningInfoUI.SetBanAndWarnInfoUIValues(banWasClicked, infoList, received);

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
		// Waits one frame before starting the tween.
		yield return null;

		Action<ITween<Vector3>> action = delegate(ITween<Vector3> tween)
		{
			// The tween context is set to this menu in AdminToolsKillUIAnimation, so the cast
			// recovers it here.
			var menu = (AdminToolsKillPlayerUI)tween.context;
			menu.HideCompleted();
		};

		AdminToolsKillUIAnimation(hiddenScale, MenuTweenState.Hidden, doInstant, action);
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;

		Action<ITween<Vector3>> action = delegate(ITween<Vector3> tween)
		{
			var menu = (AdminToolsKillPlayerUI)tween.context;
			menu.ShowCompleted();
		};

		AdminToolsKillUIAnimation(visibleScale, MenuTweenState.Visible, doInstant, action);
	}

	private void AdminToolsKillUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
	{
		// Forced changes set the state and scale at once and stop any running tween; the
		// completion action is not run in this path.
		if (forced)
		{
			tweenState = newState;
			if (itemAdminKillPlayerUITween != null)
			{
				itemAdminKillPlayerUITween.stop(true);
			}
			transform.localScale = newLocalScale;
		}
		else
		{
			// The state stays Tweening until the completion handler calls ShowCompleted or
			// HideCompleted.
			tweenState = MenuTweenState.Tweening;
			itemAdminKillPlayerUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements);
			itemAdminKillPlayerUITween.setContext(this);
			itemAdminKillPlayerUITween.setCompletionHandler(doAfterTween);
			itemAdminKillPlayerUITween.start();
		}
	}

	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}

	private void HideCompleted()
	{
        tweenState = MenuTweenState.Hidden;
        // The menu object is deactivated only after a non-forced hide tween finishes.
        gameObject.SetActive(false);
	}
}
