/*
 * Shows a popup that lets the player preview songs and then set the world's music at one map
 * point. A caller first passes the header text, starting song index and map point through the
 * static SetItemMusicUIValues, and the instance reads these static fields when refreshed and when
 * buttons are pressed. The next and previous buttons play the neighbouring song at once and keep
 * its index in musicIndex, so what is heard is only a preview. Accept sends that index to other
 * players and stores it in the world when the player has rights. Cancel, the back button or the
 * base-class close check restore the world's song if the preview differs.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Prime31.ZestKit;
using System.Collections;


public class ItemMusicUI : BaseMenuUI
{
	#region Variables
	// UI References
	Button positiveButton = null;
	Button negativeButton = null;
	Button nextSongButton = null;
	Button previousSongButton = null;
	TextMeshProUGUI topicText = null;
	TextMeshProUGUI bodyText = null;
	TextMeshProUGUI positiveText = null;
	TextMeshProUGUI negativeText = null;
	TextMeshProUGUI songText = null;
	// Static info that it won't be changed in UI
	static string topic = string.Empty;
	static string body = string.Empty;
	static string positive = string.Empty;
	static string negative = string.Empty;
	// Cached variables
	static BasicTypes.Vector2i currentMapPoint = new BasicTypes.Vector2i();
	static int screenWidth = 0;
	static int screenHeight = 0;
	static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
	static Vector3 visibleScale = Vector3.one;
	/// <summary>
	/// Index of the song being previewed; it becomes the world's music only on accept.
	/// </summary>
	static int musicIndex = 0;
	float basicScaleFactor = 0f;
	// Animations
	ITween<Vector3> itemMusicUITween;
	#endregion Variables


	#region Updates
	void Update()
	{
		// Closing through the cancel path here means a preview started by the song buttons is
		// undone when the menu closes on its own.
		if(ShouldCloseMenuByPlayerValues(currentMapPoint))
		{
			CloseByNegative();
		}
	}
	#endregion Updates


	#region Menu
	protected override void FindOwnComponents()
	{
		positiveButton = this.FindComponent<Button>("PositiveButtonX");
		negativeButton = this.FindComponent<Button>("NegativeButtonX");
		topicText = this.FindComponent<TextMeshProUGUI>("HeaderText");
		bodyText = this.FindComponent<TextMeshProUGUI>("BodyText");
		positiveText = this.FindComponent<TextMeshProUGUI>("PositiveText");
		negativeText = this.FindComponent<TextMeshProUGUI>("NegativeText");
		songText = this.FindComponent<TextMeshProUGUI>("SongText");
	}
	
	
	
	protected override void SetupMenu(int width, int height)
	{
		screenWidth = width;
		screenHeight = height;
		
		basicScaleFactor = globalScaleFactor;
		visibleScale = new Vector3(basicScaleFactor, basicScaleFactor, 1f);

		body = TextManager.GetText("Now Playing:");
		positive = TextManager.GetText("Accept");
		negative = TextManager.GetText("Cancel");
	}



	public override void DoVisualRefresh()
	{
		// Starts from the hidden scale so the show tween grows the popup from there.
		base.transform.localScale = hiddenScale;
		topicText.text = topic;
		bodyText.text = body;
		positiveText.text = positive;
		negativeText.text = negative;
		if(ControllerHelper.audioManager != null)
		{
			// The label starts from the world's saved song, not from musicIndex.
			UpdateCurrentSongName(ControllerHelper.audioManager.GetMusicName((ControllerHelper.worldController.world.musicIndex)));
		}
	}



	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		yield return null;
		ItemMusicUIAnimation(
			hiddenScale,
			MenuTweenState.Hidden,
			false,
			delegate (ITween<Vector3> tween)
			{
				ItemMusicUI uiElement = (ItemMusicUI)(tween.context);
				uiElement.HideCompleted();
			}
		);
	}



	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;
		ItemMusicUIAnimation(
			visibleScale,
			MenuTweenState.Visible,
			doInstant,
			delegate (ITween<Vector3> tween)
			{
				ItemMusicUI uiElement = (ItemMusicUI)(tween.context);
				uiElement.ShowCompleted();
			}
		);
	}



	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}



	/// <summary>
	/// When forced, the state and scale jump straight to the target, any running tween is stopped
	/// and doAfterTween is not called. Otherwise the state stays Tweening until the completion
	/// handler sets the final state, getting this instance back through the context set here.
	/// </summary>
	void ItemMusicUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, System.Action<ITween<Vector3>> doAfterTween)
	{
		if(forced == true)
		{
			tweenState = newState;
			if(this.itemMusicUITween != null)
			{
				this.itemMusicUITween.stop(true);
			}
			this.transform.localScale = newLocalScale;
		}
		else
		{
			tweenState = MenuTweenState.Tweening;
			this.itemMusicUITween = this.transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
			this.itemMusicUITween.start();
		}
	}



	void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		this.gameObject.SetActive(false);
	}



	void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}
	#endregion Menu


	#region Public functions
	public static void SetItemMusicUIValues(string topic, int oldMusicIndex, BasicTypes.Vector2i mapPoint)
	{
		ItemMusicUI.topic = topic;
		// An index whose real index from ConfigData is 0 is stored as 0, so the preview starts
		// from index 0 in that case.
		if(ConfigData.GetMusicRealIndex(oldMusicIndex) == 0)
		{
			oldMusicIndex = 0;
		}
		musicIndex = oldMusicIndex;
		currentMapPoint = mapPoint;
	}
	#endregion Public functions


	#region Button events
	void ClosePopup()
	{
		ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemMusicUI));
	}



	void UpdateCurrentSongName(string newSongNameToShow)
	{
		songText.text = newSongNameToShow;
	}



	public void PositiveButtonClicked()
	{
		if(!ShouldWeHandleButtonPress())
		{ return; }
		ControllerHelper.audioManager.PlayButtonClick();

		ClosePopup();

		if(ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyItemData(currentMapPoint, StaticPlayer.playerData) == true)
		{
			OutgoingMessages.SendChangeWorldMusicMessage(currentMapPoint, musicIndex, PlayerTool.WrenchTool);
			// The local world value is updated along with the message, so a later CloseByNegative
			// compares against the new song.
			ControllerHelper.worldController.world.musicIndex = musicIndex;
		}
		ClearStaticDataAfterButtonPress();
		return;
	}



	public void NegativeButtonClicked()
	{
		if(!ShouldWeHandleButtonPress())
		{ return; }
		ControllerHelper.audioManager.PlayButtonClick();
	
		CloseByNegative();
	}



	public override void HardwareBackButtonPressed()
	{
		NegativeButtonClicked();
	}



	void CloseByNegative()
	{
		// When the preview differs from the world's song, the world's song is played again; when
		// they match, nothing restarts.
		if(musicIndex != ControllerHelper.worldController.world.musicIndex)
		{
			ControllerHelper.audioManager.PlayMusic((ControllerHelper.worldController.world.musicIndex));
		}
		ClosePopup();
		ClearStaticDataAfterButtonPress();
	}



	void ClearStaticDataAfterButtonPress()
	{
		// no static data to clear yet
	}



	public void NextSongButtonClicked()
	{
		if(!ShouldWeHandleButtonPress())
		{ return; }
		ControllerHelper.audioManager.PlayButtonClick();
		// PlayNextMusic starts the next song and returns its index, which then drives the label
		// and what accept would save.
		musicIndex = ControllerHelper.audioManager.PlayNextMusic(musicIndex);
		UpdateCurrentSongName(ControllerHelper.audioManager.GetMusicName(musicIndex));
	}



	public void PreviousSongButtonClicked()
	{
		if(!ShouldWeHandleButtonPress())
		{ return; }
		ControllerHelper.audioManager.PlayButtonClick();
		musicIndex = ControllerHelper.audioManager.PlayPreviousMusic(musicIndex);
		UpdateCurrentSongName(ControllerHelper.audioManager.GetMusicName(musicIndex));
	}
	#endregion Button events
}
