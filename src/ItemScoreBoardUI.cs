/*
 * Shows a scoreboard popup offering to reset either race times or battle scores for one map point.
 * A caller sets the board type and map point through the static SetScoreBoardValues before
 * opening; DoVisualRefresh picks header and body text from the type. The reset button opens a
 * PopupUI confirmation whose confirm handler sends the matching reset message and then closes this
 * menu. The positive button and the back button only close it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System;
using Prime31.ZestKit;

public class ItemScoreBoardUI : BaseMenuUI {
	private TextMeshProUGUI headerLabel;
	private TextMeshProUGUI bodyLabel;

	private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
	private static Vector3 visibleScale = Vector3.one;
	
	private static BasicTypes.Vector2i mapPoint;

	/// <summary>
	/// None is the cleared state that ClosePopup restores; it shows Error text and makes the reset
	/// button just close.
	/// </summary>
	public enum ScoreBoardType : int {
		None,
		RaceScore,
		BattleScore,
	}
	private static ScoreBoardType type;

	private ITween<Vector3> scaleUITween;
	
	protected override void FindOwnComponents() {
		headerLabel = FindComponent<TextMeshProUGUI>(transform, "HeaderText");
		bodyLabel = FindComponent<TextMeshProUGUI>(transform, "BodyLabel");
	}
	
	protected override void SetupMenu(int width, int height) {
		float basicScaleFactor = globalScaleFactor;
		visibleScale = new Vector3(basicScaleFactor, basicScaleFactor, 1f);
	}
	
	public override void DoVisualRefresh() {
		// The object is activated here because HideCompleted deactivates it, and the scale is
		// reset so the show tween grows from hidden.
		this.gameObject.SetActive(true);
		this.transform.localScale = hiddenScale;

		if(type == ScoreBoardType.RaceScore) {
			headerLabel.text = TextManager.GetText("Scoreboard Reset");
			bodyLabel.text = TextManager.GetText("It is recommended to reset the Score Board after changing the world in any way:");
		}
		else if(type == ScoreBoardType.BattleScore) {
			headerLabel.text = TextManager.GetText("Battle Results Reset");
			bodyLabel.text = TextManager.GetText("Press to Clear all Battle Scores from this world:");
		}
		else {
			headerLabel.text = "Error";
			bodyLabel.text = "Error";
		}
	}
	
	public override bool DoesMenuNeedBlackVeil() {
		return true;
	}

	protected override IEnumerator DoHideAnimation(bool doInstant = false) {
		yield return null;

		Action<ITween<Vector3>> hiddenAfter = (tween) => {
			ItemScoreBoardUI me = (ItemScoreBoardUI)tween.context;
			me.HideCompleted();
		};
		
		DefaultUIAnimation(hiddenScale, MenuTweenState.Hidden, false, hiddenAfter);
	}
	
	protected override IEnumerator DoShowAnimation(bool doInstant = false) {
		yield return null;

		Action<ITween<Vector3>> visibleAfter = (tween) => {
			ItemScoreBoardUI me = (ItemScoreBoardUI)tween.context;
			me.ShowCompleted();
		};

		// Showing always animates; doInstant is not passed on.
		DefaultUIAnimation(visibleScale, MenuTweenState.Visible, false, visibleAfter);
	}
	
	private void DefaultUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween) {
		if(forced) {
			tweenState = newState;
			if(scaleUITween != null && scaleUITween.isRunning()) 
				scaleUITween.stop(true, true);
			this.transform.localScale = newLocalScale;
		} else {
			this.tweenState = MenuTweenState.Tweening;
			scaleUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
			scaleUITween.start();
		}
	}
	
	private void HideCompleted() {
		tweenState = MenuTweenState.Hidden;
		// Deactivated only after the hide tween finishes, so the shrink stays visible.
		this.gameObject.SetActive(false);
	}
	
	private void ShowCompleted() {
		tweenState = MenuTweenState.Visible;
	}
	
	public static void SetScoreBoardValues(ScoreBoardType type, BasicTypes.Vector2i mapPoint) {
		ItemScoreBoardUI.type = type;
		ItemScoreBoardUI.mapPoint = mapPoint;
	}
	
	//=============================
	// Button Handling
	//=============================

	private void ConfirmScoreReset() {
		// Runs from the confirmation popup, so the reset message goes out only after the player
		// confirms.
		OutgoingMessages.SendWorldResetScoresMessage(mapPoint);
		ClosePopup();
	}

	private void ConfirmBattleScoreReset() {
		OutgoingMessages.SendWorldResetBattleScoresMessage(mapPoint);
		ClosePopup();
	}

	private void ClosePopup() {
		// Clearing the type means a later open without a fresh SetScoreBoardValues shows the Error
		// text.
		type = ScoreBoardType.None;
		ControllerHelper.rootUI.OnOrOffMenu(this.GetType());
	}

	public override void HardwareBackButtonPressed() {
		// Back closes without resetting anything, the same as the positive button.
		PositiveButtonPressed();
	}

	public void PositiveButtonPressed() {
		if(!ShouldWeHandleButtonPress())
			return; 
		
		ControllerHelper.audioManager.PlayButtonClick();
		ClosePopup();
	}

	public void ResetButtonPressed()  {
		if(!ShouldWeHandleButtonPress())
			return; 
		
		ControllerHelper.audioManager.PlayButtonClick();

		if(type == ScoreBoardType.RaceScore) {
			// The confirm handler is bound per type, so race and battle resets send different
			// messages for the same stored map point.
			PopupUI.SetPopupValue(PopupMode.OkAndCancelAndClose, TextManager.GetText("Confirm Reset"), TextManager.GetText("Are you absolutely sure you want to reset Times for this world?"),
				TextManager.GetText("Reset"), TextManager.GetText("Cancel"), new PopupEvent(ConfirmScoreReset));
			ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupUI));
		}
		else if(type == ScoreBoardType.BattleScore) {			
			PopupUI.SetPopupValue(PopupMode.OkAndCancelAndClose, TextManager.GetText("Confirm Reset"), TextManager.GetText("Are you absolutely sure you want to reset the Battle Results for this world?"),
				TextManager.GetText("Reset"), TextManager.GetText("Cancel"), new PopupEvent(ConfirmBattleScoreReset));
			ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupUI));
		}
		else {
			ClosePopup();
		}
	}
}
