/*
 * Builds and runs the "Ban from World" admin popup, which lists the other players in the world,
 * lets staff tick players to ban and shows details about one selected player. PopulateScrollList
 * clones a template row for each player. Ban clicks and Ban All update the shared static
 * playersToBan list and the checkbox sprites. The accept button sends one ban-and-kick message per
 * ticked id, then clears the shared state. Selecting a row asks the server for player info, and
 * the reply fills the detail texts and four history lists that the info buttons later format for
 * AdminToolsBanAndWarningInfoUI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Prime31.ZestKit;
using System;
using System.Globalization;

public class AdminToolsBanPlayerFromWorldUI : BaseMenuUI
{
	private static int screenWidth = 0;
	private static int screenHeight = 0;

	private Vector3 visibleScale = Vector3.one;
	private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;

	private Button positiveBanButton;
	private Button negativeBackButton;
	private Button banAllButton;

	private RectTransform checkBoxBGBanAll;
	private RectTransform checkBoxBanAll;

	private TextMeshProUGUI textBanAll;

	private RectTransform popupBG;
	private RectTransform bodyBG;
	private RectTransform scrollView;

	private TextMeshProUGUI topicText;
	private TextMeshProUGUI positiveBanText;
	private TextMeshProUGUI negativeBanText;

	private GameObject cloneableScrollElement = null;
	private UISpriteStorage uiSpriteStorage;

	/// <summary>
	/// Static, so the ticked ids outlive a single open of the menu. Only
	/// ClearStaticDataAfterButtonPress and turning Ban All off empty it.
	/// </summary>
	private static List<string> playersToBan = new List<string>();

	private ITween<Vector3> itemAdminBanPlayerUITween;

	/// <summary>
	/// Each list comes from the server reply in UpdateTextsAfterServerResponse. Entries alternate
	/// between a timestamp and an info string, which BanOrWarningButtonsClicked reads in pairs.
	/// </summary>
	private static List<string> receivedBansInfo = new List<string>();
	private static List<string> receivedWarningsInfo = new List<string>();
	private static List<string> givenBansInfo = new List<string>();
	private static List<string> givenWarningsInfo = new List<string>();
	TextMeshProUGUI selectedPlayerName, selectedPlayerWarnings, selectedPlayerBans, selectedPlayerAccountAge, selectedPlayerGems, selectedPlayerActiveVIP;
	GameObject selectedPlayerGemsInfoGameObject, selectedPlayerActiveVIPInfoGameObject, selectedPlayerGemsGameObject, selectedPlayerActiveVIPGameObject;

	/// <summary>
	/// Holds the eight objects of the "given bans" and "given warnings" rows, so ShowPlayerInfo can
	/// switch them all at once.
	/// </summary>
	GameObject[] selectedModExtraInfo = new GameObject[8];
	TextMeshProUGUI selectedModBansGiven, selectedModWarningsGiven;

	/// <summary>
	/// After PopulateScrollList runs, this holds only the players without admin or moderator
	/// status, so Ban All never ticks staff.
	/// </summary>
	static List<PlayerIdName> playersInTheWorldIdName;

	GameObject moreTab;
	GameObject selectPlayerToSeeInfoText;

	GameObject selectedPlayerImage;

	static readonly string elementName = "Element";

	// used for sorting the list of players by name
	static Comparison<PlayerIdName> abs = delegate (PlayerIdName x, PlayerIdName y) {
		return x.playerName.CompareTo(y.playerName);
	};

    public AdminToolsBanPlayerFromWorldUI()
	{
	}

	protected override void SetupMenu(int width, int height)
	{
		screenWidth = width;
		screenHeight = height;
		visibleScale = new Vector3(globalScaleFactorForMenus, globalScaleFactorForMenus, 1);

		topicText.text = TextManager.GetText("Ban from World");
		this.transform.localScale = hiddenScale;

		moreTab.SetActive(false);

		selectedPlayerImage.SetActive(false);

		// A moderator viewing the menu never sees the gems and active VIP rows.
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
		// Puts every detail field back to its placeholder. A name of a single space is the value
		// BanOrWarningButtonsClicked treats as "no player selected".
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
		ControllerHelper.rootUI.OnOrOffMenu(typeof(AdminToolsBanPlayerFromWorldUI));
		// The selection highlight is a child of the selected row. It is moved back out before
		// ClearScrollList destroys the rows, because destroying a row also destroys its children.
		selectedPlayerImage.transform.SetParent(moreTab.transform.parent);
		ClearScrollList();

		// Drops the reply callback, so a late server answer about a player does not write into the
		// closed menu.
		ControllerHelper.networkClient.playerInfoUpdate = null;

		checkBoxBanAll.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(false);
    }

    protected override void FindOwnComponents()
	{
		positiveBanButton = this.FindComponent<Button>("AcceptBanButton");
		negativeBackButton = this.FindComponent<Button>("BackButton");
		banAllButton = this.FindComponent<Button>("ButtonBanAll");

		checkBoxBGBanAll = this.FindComponent<RectTransform>("CheckBoxBGBanAll");
		checkBoxBanAll = this.FindComponent<RectTransform>("CheckBoxBanAll");

		textBanAll = this.FindComponent<TextMeshProUGUI>("TextBanAll");

		topicText = this.FindComponent<TextMeshProUGUI>("HeaderText");
		positiveBanText = this.FindComponent<TextMeshProUGUI>("AcceptBanButtonText");
		negativeBanText = this.FindComponent<TextMeshProUGUI>("BackButtonText");

		// Only this template is looked up by path. Every row in the list is cloned from it.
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

		// The Ban All checkbox starts off, matching the empty playersToBan list.
		checkBoxBanAll.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(false);
	}

	private void PopulateScrollList()
	{
		// The template is switched on while cloning so that every clone starts active, and it is
		// switched off again at the end.
		cloneableScrollElement.SetActive(true);
		Transform scrollContent = cloneableScrollElement.transform.parent;

		playersInTheWorldIdName = NetworkPlayers.GetPlayerIdAndNameOfOtherPlayers();
		playersInTheWorldIdName.Sort(abs);
		
		bool nextElementIsLight = true;
		bool thisElementIsAdmin = false;
		bool thisElementIsMod = false;

		for (int i = 0; i < playersInTheWorldIdName.Count; i++)
		{
			string playerIdAndName = PlayerIdNameHelper.CombineIdAndName(playersInTheWorldIdName[i].playerId, playersInTheWorldIdName[i].playerName);
			GameObject element = GameObject.Instantiate(cloneableScrollElement);
			element.transform.SetParent(scrollContent);
			element.transform.localScale = cloneableScrollElement.transform.localScale;

			// Staff still get a row, but it is marked and they are removed from the id list. The
			// i-- keeps the next player from being skipped after the removal shifts the list. The
			// row's id and name were already read, so the removal does not affect this row.
			PlayerData.AdminStatus newPlayerStatus = NetworkPlayers.GetNetworkPlayerData(playersInTheWorldIdName[i].playerId).playerAdminStatus;
			if(newPlayerStatus == PlayerData.AdminStatus.AdminStatus_Admin || newPlayerStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
			{
				playersInTheWorldIdName.Remove(playersInTheWorldIdName[i]);
				i--;

				if (newPlayerStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
				{
					thisElementIsMod = true;
				}
				else thisElementIsAdmin = true;
			}

			UpdateScrollElementData(element.transform, playerIdAndName, thisElementIsAdmin, nextElementIsLight, thisElementIsMod);

			// Alternates the flag so rows take turns: the first row keeps its colour, the second
			// is faded, and so on.
			nextElementIsLight = !nextElementIsLight;
			thisElementIsAdmin = false;
			// The flags are reset for each row, so one staff member does not mark the rows after
			// it.
			thisElementIsMod = false;
		}

		cloneableScrollElement.SetActive(false);
	}

	/// <summary>
	/// Configures one cloned row. Staff rows lose their ban button, label and checkboxes and get a
	/// coloured name: cyan for moderators, magenta for admins. Other rows get an unticked checkbox
	/// and a button named "ButtonBan " plus the combined id and name, which BanButtonClicked and
	/// SwapBanAllButtonToOnOrOff use to find the player. Index 0 of the split is the id and index 1
	/// is the name.
	/// </summary>
	private void UpdateScrollElementData(Transform elementParent, string playerIdAndName, bool isAdmin, bool nextElementIsDark, bool isMod)
	{
		GameObject buttonBan = elementParent.Find("ButtonBan").gameObject;
		
		string[] playerID_And_playerName = PlayerIdNameHelper.SplitCombined(playerIdAndName);

		TextMeshProUGUI nameText = elementParent.Find("Name").GetComponent<TextMeshProUGUI>();
		nameText.text = playerID_And_playerName[1];

		if (isAdmin || isMod)
		{
			Destroy(buttonBan);
			Destroy(elementParent.Find("TextBan").gameObject);
			Destroy(elementParent.Find("CheckBoxBGBan").gameObject);
			Destroy(elementParent.Find("CheckBoxBan").gameObject);

			if (isMod)
			{
				nameText.color = new Color32(67, 231, 255, 255);
			}
			else nameText.color = new Color32(231, 68, 222, 255); // Admin
		}
		else
		{
			SwapBanButtonToOnOrOff(buttonBan, false);
			buttonBan.name = "ButtonBan " + playerIdAndName;
		}		

		Image background = elementParent.GetComponent<Image>();
		// When the passed flag is false, the background keeps its RGB and its alpha is set to 0.5.
		if(background != null && !nextElementIsDark)
		{
			Color normalColor = background.color;
			elementParent.GetComponent<Image>().color = new Color(normalColor.r, normalColor.g, normalColor.b, 0.5f);
		}
		// The row is renamed "Element;id;name". ShowPlayerInfo splits this on ';', and
		// ClearScrollList finds rows by the "Element" prefix. The template is named
		// "CloneableElement", so that prefix check leaves it alone.
		elementParent.name = elementName + ";" + playerID_And_playerName[0] + ";" + playerID_And_playerName[1];
	}

	private void ClearScrollList()
	{
		Transform scrollContent = cloneableScrollElement.transform.parent;
		int scrollListCount = scrollContent.childCount;
		// Unity destroys objects at the end of the frame, so the child count and indices stay
		// valid while this loop runs.
		for (int i = 0; i < scrollListCount; i++)
		{
			Transform childTransform = scrollContent.GetChild(i);
			if (childTransform.name.StartsWith(elementName))
			{
				GameObject.Destroy(childTransform.gameObject);
			}
		}
	}

	public void PositiveButtonClicked()
	{
		// With nothing ticked, the accept button does nothing and the popup stays open.
		if (!ShouldWeHandleButtonPress() || playersToBan.Count == 0)
			return;

		ControllerHelper.audioManager.PlayButtonClick();

		// The popup is closed before the messages are sent. This is fine because playersToBan is
		// only cleared afterwards, in ClearStaticDataAfterButtonPress.
		ClosePopup();

		for (int i = 0; i < playersToBan.Count; i++)
		{
			OutgoingMessages.BanAndKickPlayer(playersToBan[i]);
		}

		ClearStaticDataAfterButtonPress();
	}

	public void NegativeButtonClicked()
	{
		if (!ShouldWeHandleButtonPress())
			return;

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
		playersToBan.Clear();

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

	public void BanAllButtonClicked(GameObject button)
	{
		if (!ShouldWeHandleButtonPress())
			return;

		ControllerHelper.audioManager.PlayButtonClick();

		bool shouldBeAllOn = true;
		// If every non-staff player is already ticked, the click unticks all of them. Otherwise it
		// adds any missing ids and ticks all of them. Example: 3 players with 1 ticked gives 3
		// ticked, and a second click gives 0.
		if (playersInTheWorldIdName.Count == playersToBan.Count)
		{
			// already all on, turn off all
		}
		else
		{
			shouldBeAllOn = false;
			for(int i = 0; i < playersInTheWorldIdName.Count; i++)
			{
				if(!playersToBan.Contains(playersInTheWorldIdName[i].playerId))
				{
					playersToBan.Add(playersInTheWorldIdName[i].playerId);
				}
			}
		}

		// shouldBeAllOn ends up true only in the "all already ticked" case, so the negated value
		// passed here is false for untick-all and true for tick-all.
		SwapBanAllButtonToOnOrOff(!shouldBeAllOn, playersInTheWorldIdName);
	}

	public void BanButtonClicked(GameObject button)
	{
		if (!ShouldWeHandleButtonPress())
			return;

		// The name is split only at the first space, so "ButtonBan " is removed and the combined
		// id and name stays whole in index 1.
		string[] buttonName_And_playerNameAndID = button.name.Split(new char[] { ' ' }, 2);
		string[] playerID_And_playerName = PlayerIdNameHelper.SplitCombined(buttonName_And_playerNameAndID[1]);

		// Clicking a row's ban toggle also selects that player and requests their info.
		ShowPlayerInfo(button.transform.parent.gameObject);

		ControllerHelper.audioManager.PlayButtonClick();

		// isOn records whether the id was in the list before the click. The id is removed if
		// present and added if not, and the checkbox is set to the new state.
		bool isOn = false;
		if (playersToBan.Contains(playerID_And_playerName[0]))
		{
			playersToBan.Remove(playerID_And_playerName[0]);
			isOn = true;
		}
		else
		{
			playersToBan.Add(playerID_And_playerName[0]);
		}

		SwapBanButtonToOnOrOff(button, !isOn);
	}

	private void SwapBanButtonToOnOrOff(GameObject button, bool isOn)
	{
		if(uiSpriteStorage != null)	// Just to remove errors
			button.transform.parent.Find("CheckBoxBan").GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(isOn);
	}

	private void SwapBanAllButtonToOnOrOff(bool isOn, List<PlayerIdName> playerIdNameList)
	{
		if (uiSpriteStorage != null)    // Just to remove errors
			checkBoxBanAll.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(isOn);

		// Sprites are updated only for players currently in playersToBan. When unticking, this has
		// to run before the list is cleared below, or no checkbox would be reset.
		for(int i = 0; i < playerIdNameList.Count; i ++)
		{
			if (playersToBan.Contains(playerIdNameList[i].playerId))
			{
				string playerIdAndName = PlayerIdNameHelper.CombineIdAndName(playerIdNameList[i].playerId, playerIdNameList[i].playerName);
				string buttonName = "ButtonBan " + playerIdAndName;
				// GameObject.Find looks up active objects by the full button name that
				// UpdateScrollElementData assigned.
				GameObject buttonBan = GameObject.Find(buttonName);
				SwapBanButtonToOnOrOff(buttonBan, isOn);
			}
		}

		if(!isOn)
			playersToBan.Clear();
	}

	/// <summary>
	/// The parameter is the row object, whose name holds "Element;id;name". Index 1 is the id and
	/// index 2 is the name.
	/// </summary>
	public void ShowPlayerInfo(GameObject playerIdAndName)
	{
		// Turn on stuff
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
		
		// The highlight is placed at the row's position and then parented to the row, so it
		// scrolls with the row.
		selectedPlayerImage.transform.position = playerIdAndName.transform.position;
		selectedPlayerImage.transform.SetParent(playerIdAndName.transform);

		bool showModExtraInfo = false;

		string[] playerID_And_playerName = playerIdAndName.name.Split(';');
		selectedPlayerName.text = TextManager.GetText(playerID_And_playerName[2]);
		PlayerData.AdminStatus newPlayerStatus = NetworkPlayers.GetNetworkPlayerData(playerID_And_playerName[1]).playerAdminStatus;
		// Because && binds tighter than ||, the "given" rows are hidden when the selected player
		// is not staff, or when the viewer is a moderator. So only an admin viewing a staff member
		// sees them.
		if (newPlayerStatus != PlayerData.AdminStatus.AdminStatus_Admin			&&
			newPlayerStatus != PlayerData.AdminStatus.AdminStatus_Moderator		||
			StaticPlayer.playerData.playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
		{
			showModExtraInfo = false;
		}
		else showModExtraInfo = true;

		for (int i = 0; i < selectedModExtraInfo.Length; i++)
		{
			selectedModExtraInfo[i].SetActive(showModExtraInfo);
		}

		if (newPlayerStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
			selectedPlayerName.color = new Color32(67, 231, 255, 255);
		else if (newPlayerStatus == PlayerData.AdminStatus.AdminStatus_Admin)
			selectedPlayerName.color = new Color32(231, 68, 222, 255);	// Admin
		else selectedPlayerName.color = new Color32(255, 255, 255, 255);

		// The callback is set before the query is sent, so the reply is routed to this menu.
		// ClosePopup clears it again.
		ControllerHelper.networkClient.playerInfoUpdate = UpdateTextsAfterServerResponse;

		OutgoingMessages.QueryPlayerInfo(playerID_And_playerName[1]);
	}

	private void UpdateTextsAfterServerResponse(List<List<string>> newValues)
	{
		// Row 0 holds the scalar fields from index 2 to index 8. Rows 1 to 4 are the received
		// bans, received warnings, given bans and given warnings, each kept as the list received.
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
		// Does nothing until a player has been selected, since the name text is a single space in
		// the reset state.
		if (!ShouldWeHandleButtonPress() || selectedPlayerName.text == " ")
			return;

		BanAndWarningInfo info = new BanAndWarningInfo(string.Empty, string.Empty, string.Empty);
		List<BanAndWarningInfo> infoList = new List<BanAndWarningInfo>();
		List<string> baseList;

		if(received)
		{
			if(banWasClicked)
			{
				baseList = new List<string>(receivedBansInfo);
			}
			else
			{
				baseList = new List<string>(receivedWarningsInfo);
			}
		}
		else
		{
			if(banWasClicked)
			{
				baseList = new List<string>(givenBansInfo);
			}
			else
			{
				baseList = new List<string>(givenWarningsInfo);
			}
		}

		// Reads the list in pairs: the odd index is the info string and the index before it is its
		// timestamp. A list with an odd length leaves its last timestamp unread, and an empty list
		// gives an empty info list.
		for (int i = 1; i < baseList.Count; i+=2)
		{
			// The info string is split into fields on '.', and each field's text is the part after
			// its first ':'. Ban entries read who gave it from field 1 and the reason from field
			// 2. Warning entries read the reason from field 0 and who gave it from field 1.
			string[] infoParts = baseList[i].Split('.');

			if(banWasClicked)
			{
				info.byWho = infoParts[1].Split(':')[1]; // text fields are separated by :
				info.reason = infoParts[2].Split(':')[1];
			}
			else
			{
				info.reason = infoParts[0].Split(':')[1]; // text fields are separated by :
				info.byWho = infoParts[1].Split(':')[1];
			}

			DateTime currentTime = DateTime.Now;
            // The timestamp is parsed as local time with invariant culture, so the difference from
            // DateTime.Now is in local time.
            DateTime banWasGivenCurrentTime = DateTime.ParseExact(baseList[i - 1], "yyyy/MM/dd-HH:mm:ss.ffffff",
							System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeLocal);
			TimeSpan timeDif = currentTime.Subtract(banWasGivenCurrentTime);

			// Only the largest non-zero unit is shown. Example: 2 hours 5 minutes gives "2 hours
			// ago", and 45 seconds gives "45 seconds ago".
			if(timeDif.Days == 0)
			{
				if(timeDif.Hours == 0)
				{
					if(timeDif.Minutes == 0)
					{
						if(timeDif.Seconds == 0)
						{
							if(timeDif.Milliseconds != 0)
							{
								info.howLongAgo = timeDif.Milliseconds.ToString() + " milliseconds ago";
							}
						}
						else
						{
							info.howLongAgo = timeDif.Seconds.ToString() + " seconds ago";
						}
					}
					else
					{
						info.howLongAgo = timeDif.Minutes.ToString() + " minutes ago";
					}
				}
				else
				{
					info.howLongAgo = timeDif.Hours.ToString() + " hours ago";
				}
			}
			else
			{
				info.howLongAgo = timeDif.Days.ToString() + " days ago";
			}

			infoList.Add(info);
		}

		// The formatted list is handed to the info menu before that menu is switched on.
		AdminToolsBanAndWarningInfoUI.SetBanAndWarnInfoUIValues(banWasClicked, infoList, received);

		ControllerHelper.audioManager.PlayButtonClick();
		ControllerHelper.rootUI.OnOrOffMenu(typeof(AdminToolsBanAndWarningInfoUI));
	}

	/// <summary>
	/// These four handlers only choose the two flags: bans or warnings, and received or given.
	/// </summary>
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

	#region TweenFunctions

	protected override System.Collections.IEnumerator DoHideAnimation(bool doInstant = false)
	{
		// Waits one frame before starting the tween.
		yield return null;

		Action<ITween<Vector3>> tweenCompleteHandler = (tween) => {
			// The completion handler gets the menu back from the tween's context, which
			// AdminToolsBanUIAnimation sets to this instance.
			AdminToolsBanPlayerFromWorldUI instance = (AdminToolsBanPlayerFromWorldUI)tween.context;
			instance.HideCompleted();
		};
		AdminToolsBanUIAnimation(hiddenScale, MenuTweenState.Hidden, doInstant, tweenCompleteHandler);
	}

	protected override System.Collections.IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;

		Action<ITween<Vector3>> tweenCompleteHandler = (tween) => {
			AdminToolsBanPlayerFromWorldUI instance = (AdminToolsBanPlayerFromWorldUI)tween.context;
			instance.ShowCompleted();
		};
		AdminToolsBanUIAnimation(visibleScale, MenuTweenState.Visible, doInstant, tweenCompleteHandler);
	}

	/// <summary>
	/// When forced is true, the scale and the final state are set at once and any running tween is
	/// stopped. Otherwise the state becomes Tweening until the completion handler sets Visible or
	/// Hidden.
	/// </summary>
	private void AdminToolsBanUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
	{
		if (forced)
		{
			tweenState = newState;

			if (itemAdminBanPlayerUITween != null)
			{
				itemAdminBanPlayerUITween.stop(true);
			}

			this.transform.localScale = newLocalScale;
		}
		else
		{
			tweenState = MenuTweenState.Tweening;
			itemAdminBanPlayerUITween = this.transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
			itemAdminBanPlayerUITween.start();
		}
	}

	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}

	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;

		// Fix to remove menu elements from clicking
		gameObject.SetActive(false);
	}

	#endregion

}
