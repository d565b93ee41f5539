using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;
using TMPro;

public class ReportPopupUI : BaseMenuUI
{
	#region Globals

	private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
	//these two static values are the same for every report popup window, so just set them once on startup, then always use
	//the local copies to keep things fast
	private static Vector3 visibleScale = Vector3.one;
	private static float scaleFactor = 1f;


	private ITween<Vector3> reportPopupUITween;
	private bool muteState = true;
	private static int blackVeilLayer = 0;

	/// <summary>
	/// This is to store information that the report window needs to display and send to the server when processing a report
	/// </summary>
	public struct ReportInfo
	{
		// Who is being reported
		public string playerID;
		// Who is being reported
		public string playerName;
		// Why this user is being reported
		public string reason;
		// Can be either the error message or the chat message
		public string message;
		// This is specific to chat reports and lets the server operators understand which chat window the report request originated 
		public string worldOrGlobal;
		// This determines whether the message box is populated with a Shout/World/Local chat message or left blank
		public bool fromChat;
		/// <summary>
		/// Clears the report info struct back to the default values. Struct values are strings and booleans, so they get set to empty/false basically
		/// </summary>
		public void Clear()
		{
			playerID = playerName = reason = message = worldOrGlobal = string.Empty;
			fromChat = false;
		}
	}
	/// <summary>
	/// Info relative to current report. It should be cleared once the report window has been closed.
	/// </summary>
	private static ReportInfo info;

	#endregion

	#region Components 
	private readonly string messageHeaderTextBase = TextManager.GetText("Write down the reason for your report:");
	private readonly string messageHeaderTextChat = TextManager.GetText("Reported Message:");
	private TextMeshProUGUI messageHeader;
	private TMP_InputField additionalInfoField;
	private Text reportedPlayerLabel;
	private TextMeshProUGUI reasonRequestText;
	private TextMeshProUGUI muteButtonText;
	private Image muteButtonImage;
	private Button confirmButton;

	#endregion

	#region Setup/FindOwnComponents
	protected override void FindOwnComponents()
	{
		additionalInfoField = this.FindComponent<TMP_InputField>("ReportInnerBG/MessageBG");
		reportedPlayerLabel = this.FindComponent<Text>("ReportInnerBG/PlayerBG/PlayerBGInner/ReportedPlayerLabel");
		messageHeader = this.FindComponent<TextMeshProUGUI>("ReportInnerBG/ReportMessageHeader");
		reasonRequestText = this.FindComponent<TextMeshProUGUI>("ReportInnerBG/ReasonRequestedText");

		muteButtonText = this.FindComponent<TextMeshProUGUI>("ReportInnerBG/TextMute");
		muteButtonImage = this.FindComponent<Image>("ReportInnerBG/CheckBoxMute");

		confirmButton = this.FindComponent<Button>("ReportReportButton");

	}
	protected override void SetupMenu(int width, int height)
	{
		scaleFactor = globalScaleFactor;
		visibleScale = new Vector3(scaleFactor, scaleFactor, 1f);
		transform.localScale = hiddenScale;
	}
	

	public override void DoVisualRefresh()
	{
		reportedPlayerLabel.text = info.playerName;

		if (info.fromChat)
		{
			// Report from Chat, so just mute by default, and don't even show that option
			muteState = true;
			additionalInfoField.enabled = false;
			additionalInfoField.textComponent.color = reportedPlayerLabel.color;
			
			// Add the reported message to the expandable message box
			additionalInfoField.text = info.message;


			ToggleMuteButton(true);
			reasonRequestText.gameObject.SetActive(false);
			SetMuteButtonGraphicAndText();
			

		}
		else
		{
			// Report from profile page, so display extra stuff that deals with blocking a player's world chat/chat messages/whisper
			muteState = false;
			additionalInfoField.textComponent.color = Color.black;
			additionalInfoField.enabled = true;
			additionalInfoField.text = string.Empty;
			ToggleMuteButton(false);
			
			ToggleConfirmButton(false);
			reasonRequestText.gameObject.SetActive(true);
		}


	}
	#endregion
	#region Button Clicks


	#region Animations

	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		yield return null;

		System.Action<ITween<Vector3>> example1 = delegate (ITween<Vector3> tween)
		{
			ReportPopupUI rpp = (ReportPopupUI)tween.context;
			rpp.HideCompleted();
		};

		ReportPopupUIAnimation(hiddenScale, MenuTweenState.Hidden, doInstant, example1);
		if (doInstant)
		{
			HideCompleted();
		}
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;

		System.Action<ITween<Vector3>> example1 = delegate (ITween<Vector3> tween)
		{
			ReportPopupUI rpp = (ReportPopupUI)tween.context;
			rpp.ShowCompleted();
		};

		ReportPopupUIAnimation(visibleScale, MenuTweenState.Visible, doInstant, example1);
	}

	private void ReportPopupUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, System.Action<ITween<Vector3>> doAfterTween)
	{
		if (forced)
		{
			tweenState = newState;
			if (reportPopupUITween != null)
			{
				reportPopupUITween.stop(true);
			}
			transform.localScale = newLocalScale;
		}
		else
		{
			tweenState = MenuTweenState.Tweening;
			reportPopupUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
			reportPopupUITween.start();
		}
	}

	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		gameObject.SetActive(false);
	}

	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}


	#endregion

	public override int GetBlackVeilLayer()
	{
		return blackVeilLayer;
	}

	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}

	/// <summary>
	/// Gets set before showing the report window, has all the values that get sent to the server when processing a report
	/// </summary>
	/// <param name="info">Info of the reported player and the report</param>
	/// <param name="blackVeilLayer">Layer of the black veil behind the window</param>
	public static void SetReportedPlayerInfo(ReportInfo info, int blackVeilLayer = 0)
	{
		ReportPopupUI.info = info;
		ReportPopupUI.blackVeilLayer = blackVeilLayer;
	}

	private void SanitizeMessage()
	{
		info.message = info.message.Replace(";", string.Empty).Replace("~", string.Empty);
	}

	/// <summary>
	/// Sets information in the report struct back to default values
	/// </summary>
	private void ClearReportInfo()
	{
		info.Clear();
	}

	/// <summary>
	/// When not editing the additional request info, then both the field is left blank and the request reason is showing
	/// </summary>
	public void OnMessageEdited()
	{
		if (additionalInfoField.text.Equals(string.Empty))
		{
			reasonRequestText.gameObject.SetActive(true);
			ToggleConfirmButton(false);
		}
		else
		{
			reasonRequestText.gameObject.SetActive(false);
			ToggleConfirmButton(true);
			info.message = additionalInfoField.text;
		}


	}

	/// <summary>
	/// Enables the confirm button no matter what is being reported if additional infomation has at least 1 character in it.
	/// </summary>
	/// <param name="on">Whether or not to set the button to interactible</param>
	private void ToggleConfirmButton(bool on)
	{
		confirmButton.enabled = on;
		confirmButton.image.sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(on ? UISpriteStorage.ButtonSprites.YELLOW : UISpriteStorage.ButtonSprites.GREY);


	}

	/// <summary>
	/// Disables the mute toggle button 
	/// </summary>
	/// <param name="on">Whether or not to display the mutes check box/bg</param>
	private void ToggleMuteButton(bool on)
	{
		muteButtonImage.gameObject.SetActive(on);
		muteButtonText.gameObject.SetActive(on);
		this.FindComponent<Image>("ReportInnerBG/CheckBoxBGMute").gameObject.SetActive(on);
		this.FindComponent<Image>("ReportInnerBG/ButtonMute").gameObject.SetActive(on);
	}

	private void SetMuteButtonGraphicAndText()
	{
		muteButtonText.text = muteState ? TextManager.GetText("Mute Player's Messages") : TextManager.GetText("Don't Mute Player's Messages");
		muteButtonImage.sprite = ControllerHelper.uiSpriteStorage.GetToggleIcon(muteState);
	}
	private void ReportAction()
	{
		SanitizeMessage();
		ChatUI.ReportAndMutePlayer(info.playerID, info.playerName, muteState);
		ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupUI));
		
		OutgoingMessages.ChatReport(StaticPlayer.playerData.playerId, info.playerID, info.fromChat ? info.message : string.Empty, info.worldOrGlobal, info.reason, info.fromChat ? TextManager.GetText("Chat report") : info.message);
		ClearReportInfo();
	}

	public void MuteButtonClicked()
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}
		muteState = !muteState;
		SetMuteButtonGraphicAndText();
	}

	public void ReportCancelClicked()
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}
		ControllerHelper.rootUI.OnOrOffMenu(typeof(ReportPopupUI));
		ClearReportInfo();
	}

	public void ReportReportClicked()
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}
		PopupUI.SetPopupValue(PopupMode.YESNO, 
						TextManager.GetText("Report Confirmation"), 
						TextManager.GetText("Are you sure you want to report another player?\n\n" +
						"<size=26>We want to create a safe playing environment for everyone, so we take reports very seriously. False reports can get your own account banned."),
						TextManager.GetText("Report"),
						TextManager.GetText("Cancel"),
						new PopupEvent(ReportAction),
						new PopupEvent(() => { ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupUI)); }),
						blackVeilLayer
						);
		ControllerHelper.rootUI.SwapToMenu(typeof(ReportPopupUI), typeof(PopupUI), true);
	}

	public override void HardwareBackButtonPressed()
	{
		ReportCancelClicked();
	}
	#endregion
}
