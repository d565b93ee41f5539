/*
 * Shows a popup that lists the other players in the world, lets an admin or moderator tick some or
 * all of them, and sends a summon to the local player's position for each ticked id when the
 * accept button is pressed. PopulateScrollList clones a template row per player and encodes the id
 * and name into each row's name, so the click handlers recover them by splitting names. Clicking a
 * row's summon button also shows its player in the MoreTab, registers
 * UpdateTextsAfterServerResponse on the network client and queries the server. The ban and warning
 * lists that come back are then turned into entries for AdminToolsBanAndWarningInfoUI. Ticked ids
 * and fetched lists live in static fields that the accept and back paths clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AdminToolsSummonPlayerUI : BaseMenuUI
{
	/// <summary>
	/// Ids of the ticked players. It is static, so its contents outlive a single popup;
	/// ClearStaticDataAfterButtonPress and turning "summon all" off empty it.
	/// </summary>
	private static List<string> playersToSummon = new List<string>();
	/// <summary>
	/// Filled by UpdateTextsAfterServerResponse; BanOrWarningButtonsClicked reads these as pairs, a
	/// timestamp followed by its details string.
	/// </summary>
	private static List<string> receivedBansInfo = new List<string>();
	private static List<string> receivedWarningsInfo = new List<string>();
	private static List<string> givenBansInfo = new List<string>();
	private static List<string> givenWarningsInfo = new List<string>();

	private Button positiveSummonButton;
	private Button negativeBackButton;
	private Button summonAllButton;
	private RectTransform checkBoxBGSummonAll;
	private RectTransform checkBoxSummonAll;
	private TextMeshProUGUI textSummonAll;

	private RectTransform popupBG;
	private RectTransform bodyBG;
	private RectTransform scrollView;
	private TextMeshProUGUI topicText;
	private TextMeshProUGUI positiveSummonText;
	private TextMeshProUGUI negativeSummonText;

	private GameObject cloneableScrollElement;
	private UISpriteStorage uiSpriteStorage;

	private static int screenWidth = 0;
	private static int screenHeight = 0;
	private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
	private Vector3 visibleScale = Vector3.one;

	/// <summary>
	/// Kept so the instant path in AdminToolsSummonUIAnimation can stop a running tween before it
	/// sets the scale directly.
	/// </summary>
	private ITween<Vector3> itemAdminSummonPlayerUITween = null;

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
	/// The given-bans and given-warnings labels and buttons; ShowPlayerInfo toggles all eight
	/// together.
	/// </summary>
	private GameObject[] selectedModExtraInfo = new GameObject[8];

	/// <summary>
	/// Sorted by name and stripped of admins by PopulateScrollList, so it holds exactly the players
	/// that "summon all" may tick.
	/// </summary>
	private static List<PlayerIdName> playersInTheWorldIdName ;
	private GameObject moreTab;
	private GameObject selectPlayerToSeeInfoText;
	private GameObject selectedPlayerImage;

	protected override void SetupMenu(int width, int height)
	{
		screenWidth = width;
		screenHeight = height;

		visibleScale = new Vector3(BaseMenuUI.globalScaleFactorForMenus, BaseMenuUI.globalScaleFactorForMenus, 1);
		topicText.text = TextManager.GetText("Summon player");

		// The menu starts hidden; DoShowAnimation scales it up to visibleScale.
		transform.localScale = hiddenScale;

		moreTab.SetActive(false);
		selectedPlayerImage.SetActive(false);
		// Mods can't see extra info, only admin can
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

		// Rows are rebuilt on every refresh; ClosePopup removes the previous set through
		// ClearScrollList.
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
		// The single space is the "nothing selected" marker that BanOrWarningButtonsClicked checks
		// before opening any info list.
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
		ControllerHelper.rootUI.OnOrOffMenu(this.GetType());
		// ShowPlayerInfo parents the selection image to a row, so it is moved back out first;
		// otherwise ClearScrollList would destroy it along with that row.
		selectedPlayerImage.transform.SetParent(moreTab.transform.parent);
		ClearScrollList();

		// Unregisters the callback so a server reply that arrives after closing no longer writes
		// into this menu's texts.
		ControllerHelper.networkClient.playerInfoUpdate = null;
		checkBoxSummonAll.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(false);
	}

	protected override void FindOwnComponents()
	{
		positiveSummonButton = FindComponent<Button>("AcceptSummonButton");
		negativeBackButton = FindComponent<Button>("BackButton");
		
		summonAllButton = FindComponent<Button>("ButtonSummonAll");
		checkBoxBGSummonAll = FindComponent<RectTransform>("CheckBoxBGSummonAll");
		checkBoxSummonAll = FindComponent<RectTransform>("CheckBoxSummonAll");
		textSummonAll = FindComponent<TextMeshProUGUI>("TextSummonAll");
		
		topicText = FindComponent<TextMeshProUGUI>("HeaderText");
		positiveSummonText = FindComponent<TextMeshProUGUI>("AcceptSummonButtonText");
		negativeSummonText = FindComponent<TextMeshProUGUI>("BackButtonText");

		// The template row; its name does not start with elementName, so ClearScrollList leaves it
		// in place while removing the clones.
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

		checkBoxSummonAll.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(false);
	}

	private void PopulateScrollList()
	{
		// The template is active while cloning so each copy starts active, and it is deactivated
		// again at the end so it never shows as a row.
		cloneableScrollElement.SetActive(true);
		Transform content = cloneableScrollElement.transform.parent;
		// The list comes from NetworkPlayers and only covers the other players, so the local
		// player never gets a row.
		playersInTheWorldIdName = NetworkPlayers.GetPlayerIdAndNameOfOtherPlayers();

		//They are sorted by name to match the PlayerTab scroll names
		playersInTheWorldIdName.Sort((PlayerIdName x, PlayerIdName y) =>
		{
			return x.playerName.CompareTo(y.playerName);
		});

		//True means next element is dark, the first element always have to be dark
		bool nextElementIsDark = true;
		bool nextIsAdmin = false;
		bool nextIsMod = false;
		
		for (int j = 0; j < playersInTheWorldIdName.Count; ++j)
		{
			string playerIdAndName = PlayerIdNameHelper.CombineIdAndName(playersInTheWorldIdName[j].playerId, playersInTheWorldIdName[j].playerName);
			
			GameObject elementGameObject = GameObject.Instantiate(cloneableScrollElement);
			elementGameObject.transform.SetParent(content);
			elementGameObject.transform.localScale = cloneableScrollElement.transform.localScale;

			PlayerData.AdminStatus playerAdminStatus = NetworkPlayers.GetNetworkPlayerData(playersInTheWorldIdName[j].playerId).playerAdminStatus;
			// Admins still get a row, but they are removed from the list and j is stepped back so
			// the next player, now at index j, is not skipped. The summon-all logic then never
			// counts them. Moderators stay in the list and remain summonable.
			if (playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Admin || playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
			{
				if(playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
				{
					nextIsMod = true;
				}
				else
				{
					nextIsAdmin = true;
					playersInTheWorldIdName.Remove(playersInTheWorldIdName[j]);
					j--;
				}
			}

			UpdateScrollElementData(elementGameObject.transform, playerIdAndName, nextIsAdmin, nextElementIsDark, nextIsMod);
			
			// Shading alternates over every row created, admin rows included, so the stripes stay
			// regular even after admins are removed.
			nextElementIsDark = !nextElementIsDark;
			nextIsAdmin = false;
			nextIsMod = false;
		}

		cloneableScrollElement.SetActive(false);
	}

	/// <summary>
	/// Builds one cloned row. For admins the summon button, label and checkboxes are destroyed;
	/// other rows start unticked. The row and its button are renamed to carry the id and name. For
	/// example, the row becomes "Element;&lt;id&gt;;&lt;name&gt;" and the button "ButtonSummon "
	/// plus the combined string. These names are later split on ';' in ShowPlayerInfo and on ' ' in
	/// SummonButtonClicked.
	/// </summary>
	private void UpdateScrollElementData(Transform elementParent, string playerIdAndName, bool isAdmin, bool nextElementIsDark, bool isMod)
	{
		GameObject button = elementParent.Find("ButtonSummon").gameObject;
		
		string[] split = PlayerIdNameHelper.SplitCombined(playerIdAndName);
		
		TextMeshProUGUI playerName = elementParent.Find("Name").GetComponent<TextMeshProUGUI>();

		playerName.text = split[1];

		if (isAdmin)
		{
			Destroy(button);
			Destroy(elementParent.Find("TextSummon").gameObject);
			Destroy(elementParent.Find("CheckBoxBGSummon").gameObject);
			Destroy(elementParent.Find("CheckBoxSummon").gameObject);
		}
		else
		{
			SwapSummonButtonToOnOrOff(button, false);
			button.name = "ButtonSummon " + playerIdAndName;
		}

		if (isMod)
		{
			playerName.color = new Color32(0x43,0xE7,0xFF,0xFF);
		}
		else if(isAdmin)
		{
			playerName.color = new Color32(0xE7,0x44,0xDE,0xFF);
		}
		
		Image elementImage = elementParent.GetComponent<Image>();
		// Light rows are the template color at half alpha; dark rows keep the template's full
		// opacity.
		if (elementImage != null && !nextElementIsDark)
		{
			Color c = elementImage.color;
			elementParent.GetComponent<Image>().color = new Color(c.r,c.g,c.b,0.5f);
		}
		// The elementName prefix is what ClearScrollList matches, and the ';' fields are what
		// ShowPlayerInfo reads back as indices 1 and 2.
		elementParent.name = elementName + ";" + split[0] + ";" + split[1];
	}

	private void ClearScrollList()
	{
		Transform content = cloneableScrollElement.transform.parent;
		
		// Unity's Destroy is deferred to the end of the frame, so the child count and indices stay
		// stable while this loop runs.
		int childCount = content.childCount;
		for (int j = 0; j < childCount; ++j)
		{
			Transform child = content.GetChild(j);
			if (child.name.StartsWith(elementName))
			{
				Destroy(child.gameObject);
			}
		}
	}

	public void PositiveButtonClicked()
	{
		// With no one ticked the press is ignored and the popup stays open.
		if (!ShouldWeHandleButtonPress() || playersToSummon.Count == 0)
			return;
		ControllerHelper.audioManager.PlayButtonClick();
		ClosePopup();

		for (int j = 0; j < playersToSummon.Count; ++j)
		{
			// Each ticked id is summoned to the local player's current x and y; the list is read
			// here before ClearStaticDataAfterButtonPress empties it.
			OutgoingMessages.SummonPlayerToLocation(playersToSummon[j], ControllerHelper.worldController.player.transform.position.x, ControllerHelper.worldController.player.transform.position.y);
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
	
	/// <summary>
	/// Resets the shared selection state and returns the info pane to its "select a player" prompt,
	/// so the next opening starts empty.
	/// </summary>
	private void ClearStaticDataAfterButtonPress()
	{
		playersToSummon.Clear();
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

	/// <summary>
	/// Works as a toggle. If every listed player is already ticked (the counts are equal), all are
	/// unticked and the list is cleared. Otherwise each missing id is added and all rows are
	/// ticked. For example, with 3 listed and 1 ticked, the 2 missing ids are added and the
	/// checkbox turns on; a second click with 3 of 3 turns everything off.
	/// </summary>
	public void SummonAllButtonClicked(GameObject button)
	{
		if (!ShouldWeHandleButtonPress())
			return;

		ControllerHelper.audioManager.PlayButtonClick();	
		bool isOn = true;

		if (playersInTheWorldIdName.Count == playersToSummon.Count)
		{
		}
		else
		{
			isOn = false;
			for (int i = 0; i < playersInTheWorldIdName.Count; i++)
			{
				if (!playersToSummon.Contains(playersInTheWorldIdName[i].playerId))
					playersToSummon.Add(playersInTheWorldIdName[i].playerId);
			}
		}

		// isOn here means "was already all on", so its negation is the new checkbox state.
		SwapSummonAllButtonToOnOrOff(!isOn, playersInTheWorldIdName);
	}

	public void SummonButtonClicked(GameObject button)
	{
		if (!ShouldWeHandleButtonPress())
			return;
		
		// The text after the first space is the combined id and name written by
		// UpdateScrollElementData; SplitCombined's first part is the id.
		string[] split = button.name.Split(' ');
		string[] name = PlayerIdNameHelper.SplitCombined(split[1]);

		// Each click, ticking or unticking, also selects the row and requests that player's
		// details.
		ShowPlayerInfo(button.transform.parent.gameObject);

		ControllerHelper.audioManager.PlayButtonClick();
		bool isOn = false;
		
		// If the id is present it is removed and the box turns off; otherwise it is added and the
		// box turns on.
		if (playersToSummon.Contains(name[0]))
		{
			playersToSummon.Remove(name[0]);
			isOn = true;
		}
		else
		{
			playersToSummon.Add(name[0]);
		}

		SwapSummonButtonToOnOrOff(button, !isOn);
	}

	private void SwapSummonButtonToOnOrOff(GameObject button, bool isOn)
	{
		if (uiSpriteStorage != null)
		{
			button.transform.parent.Find("CheckBoxSummon").GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(isOn);
		}
	}

	private void SwapSummonAllButtonToOnOrOff(bool isOn, List<PlayerIdName> playerIdNameList)
	{
		if (uiSpriteStorage != null)
		{
			checkBoxSummonAll.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(isOn);
		}

		// Only rows whose ids are in playersToSummon are updated. Each button is found by its
		// global name, so this relies on the "ButtonSummon " name set when the row was built.
		for (int i = 0; i < playerIdNameList.Count; i++)
		{
			if (playersToSummon.Contains(playerIdNameList[i].playerId))
			{
				string button = PlayerIdNameHelper.CombineIdAndName(playerIdNameList[i].playerId, playerIdNameList[i].playerName);
				string playerName = "ButtonSummon " + button;
				GameObject element = GameObject.Find(playerName);
				SwapSummonButtonToOnOrOff(element, isOn);
			}
		}

		// Turning off clears the ids after the icons are reset, because the loop above needs them
		// to find which rows to change.
		if (!isOn)
		{
			playersToSummon.Clear();
		}
	}

	/// <summary>
	/// Takes the row GameObject, not a string; its name carries "Element;id;name", from which index
	/// 1 is the id and index 2 is the display name.
	/// </summary>
	public void ShowPlayerInfo(GameObject playerIdAndName)
	{
		if (!moreTab.activeSelf)
			moreTab.SetActive(true);
		if (selectPlayerToSeeInfoText.activeSelf)
			selectPlayerToSeeInfoText.SetActive(false);
		if (!selectedPlayerImage.activeSelf)
			selectedPlayerImage.SetActive(true);
		selectedPlayerImage.transform.position = playerIdAndName.transform.position;
		// The selection highlight is moved onto the row and parented to it, so it stays on that
		// row when the list scrolls.
		selectedPlayerImage.transform.SetParent(playerIdAndName.transform);

		string[] playerIdAndNameSplit = playerIdAndName.name.Split(';');
		selectedPlayerName.text = TextManager.GetText(playerIdAndNameSplit[2]);

		bool admin = false;
		PlayerData.AdminStatus playerStatus = NetworkPlayers.GetNetworkPlayerData(playerIdAndNameSplit[1]).playerAdminStatus;
		// Because && binds tighter than ||, the given-bans and given-warnings widgets are shown
		// only when the selected player is an admin or moderator and the viewer is not a
		// moderator.
		if (playerStatus != PlayerData.AdminStatus.AdminStatus_Admin &&
			playerStatus != PlayerData.AdminStatus.AdminStatus_Moderator ||
			StaticPlayer.playerData.playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
		{
			admin = false;
		}
		else
		{
			admin = true;
		}

		for (int i = 0; i < selectedModExtraInfo.Length; i++)
		{
			selectedModExtraInfo[i].SetActive(admin);
		}

		if (playerStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
		{
			selectedPlayerName.color = new Color32(0x43,0xE7,0xFF,0xFF);
		}
		else if (playerStatus == PlayerData.AdminStatus.AdminStatus_Admin)
		{
			selectedPlayerName.color = new Color32(0xE7,0x44,0xDE,0xFF);
		}
		else
		{
			selectedPlayerName.color = new Color32(0xFF,0xFF,0xFF,0xFF);
		}

		// The callback is registered before the query is sent, so the reply is routed to this
		// menu; ClosePopup unregisters it.
		ControllerHelper.networkClient.playerInfoUpdate = UpdateTextsAfterServerResponse;

		OutgoingMessages.QueryPlayerInfo(playerIdAndNameSplit[1]);
	}

	/// <summary>
	/// Row 0 holds the scalar stats at indices 2 to 8. Rows 1 to 4 are the received bans, received
	/// warnings, given bans and given warnings lists, stored as references that replace the static
	/// lists.
	/// </summary>
	private void UpdateTextsAfterServerResponse(List<List<string>> newValues)
	{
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

	/// <summary>
	/// Builds display entries from one of the four stored lists. Each pair of items is a timestamp
	/// and a details string split on '.' then ':'. For bans, the segments are something, byWho,
	/// reason; for warnings, reason, byWho. The resulting entries are passed to
	/// AdminToolsBanAndWarningInfoUI, and that menu is opened.
	/// </summary>
	private void BanOrWarningButtonsClicked(bool banWasClicked, bool received)
	{
		if (!ShouldWeHandleButtonPress() || selectedPlayerName.text == " ")
			return;

		BanAndWarningInfo banWarnInfo = new BanAndWarningInfo(string.Empty, string.Empty, string.Empty);

		List<BanAndWarningInfo> banInfoList = new List<BanAndWarningInfo>();

		//This way it doesn't interfer with the original
		List<string> receivedList;
		//banWasClicked true if the opened info should be a ban, false means its a warning
		if (received)
		{
			if (banWasClicked)
			{
				receivedList = new List<string>(receivedBansInfo);
			}
			else
			{
				receivedList = new List<string>(receivedWarningsInfo);
			}
		}
		else
		{
			if (banWasClicked)
			{
				receivedList = new List<string>(givenBansInfo);
			}
			else
			{
				receivedList = new List<string>(givenWarningsInfo);
			}
		}

		// Starts at 1 and steps by 2, so i is always a details item and i-1 its timestamp; a
		// trailing unpaired timestamp is ignored.
		for (int i = 1; i < receivedList.Count; i+=2)
		{
			string[] split = new string[2];
			split = receivedList[i].Split('.');
			if (banWasClicked)
			{
				banWarnInfo.byWho = split[1].Split(':')[1];
				banWarnInfo.reason = split[2].Split(':')[1];
			}
			else
			{
				banWarnInfo.reason = split[0].Split(':')[1];
				banWarnInfo.byWho = split[1].Split(':')[1];
			}
			
			
			DateTime currentDateTime = DateTime.Now;
			// With AssumeUniversal and no AdjustToUniversal, ParseExact returns local time, which
			// matches DateTime.Now in the subtraction below.
			DateTime oldDate = DateTime.ParseExact(receivedList[i-1],"yyyy/MM/dd-HH:mm:ss.ffffff", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
			
			TimeSpan ts = currentDateTime.Subtract(oldDate);
			// Reports only the largest non-zero unit. For example, 1 day 5 hours gives "1 days
			// ago", and 0 days 2 hours 40 minutes gives "2 hours ago". A span that is zero down to
			// the millisecond leaves howLongAgo as it was.
			if (ts.Days == 0)
			{
				if (ts.Hours == 0)
				{
					if (ts.Minutes == 0)
					{
						if (ts.Seconds == 0)
						{
							if(ts.Milliseconds != 0)
							{
								banWarnInfo.howLongAgo = ts.Milliseconds.ToString() + " milliseconds ago";
							}
						}
						else
						{
							banWarnInfo.howLongAgo = ts.Seconds.ToString() + " seconds ago";
						}
					}
					else
					{
						banWarnInfo.howLongAgo = ts.Minutes.ToString() + " minutes ago";
					}
				}
				else
				{
					banWarnInfo.howLongAgo = ts.Hours.ToString() + " hours ago";
				}
			}
			else
			{
				
				banWarnInfo.howLongAgo = ts.Days.ToString() + " days ago";
			}
			
			banInfoList.Add(banWarnInfo);
		}

		AdminToolsBanAndWarningInfoUI.SetBanAndWarnInfoUIValues(banWasClicked, banInfoList, received);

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

	#region Menu visuals
	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		yield return null;
		// The completion handler casts the tween's context back to this menu, which
		// setContext(this) in AdminToolsSummonUIAnimation provides.
		AdminToolsSummonUIAnimation(hiddenScale, MenuTweenState.Hidden, doInstant, (tween) => ((AdminToolsSummonPlayerUI)tween.context).HideCompleted());
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		// Waits one frame before tweening, matching the hide path.
		yield return null;
		AdminToolsSummonUIAnimation(visibleScale, MenuTweenState.Visible, doInstant, (tween) => ((AdminToolsSummonPlayerUI)tween.context).ShowCompleted());
	}

	/// <summary>
	/// With forced set, any running tween is stopped and the scale and state are set at once;
	/// doAfterTween is not invoked on this path. Otherwise the state is Tweening until the
	/// completion handler runs ShowCompleted or HideCompleted.
	/// </summary>
	private void AdminToolsSummonUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
	{
		if (forced)
		{
			tweenState = newState;
			if (itemAdminSummonPlayerUITween != null)
			{
				itemAdminSummonPlayerUITween.stop(true);
			}
			transform.localScale = newLocalScale;
		}
		else
		{
			tweenState = MenuTweenState.Tweening;
			itemAdminSummonPlayerUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(
				delegate(ITween<Vector3> tween)
				{
					doAfterTween(tween);
				});
			itemAdminSummonPlayerUITween.start();
		}
	}

	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}

	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		// The menu object is deactivated only once the hide tween finishes, so it stays visible
		// while it shrinks.
		gameObject.SetActive(false);
	}
	#endregion
	#region Helpers and support
	/// <summary>
	/// Shared prefix for row names, written by UpdateScrollElementData and matched by
	/// ClearScrollList.
	/// </summary>
	private static readonly string elementName = "Element";
	#endregion
}
