/*
 * Shows a popup with the world's allowed death count and lets the player change it through the
 * slider menu. SetDeathCounterValues stores a map point and a count in static fields, and
 * DoVisualRefresh reads the count when it fills the labels. Show and hide tween the scale between
 * hiddenScale and the visibleScale computed in SetupMenu. A completion handler sets the final
 * tween state, and hiding also deactivates the object. AdjustButtonClicked passes SetNewDeathValue
 * to SliderUI as its callback. That callback writes the new value to the world, updates the label
 * and sends an update message with the stored map point.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;
using BasicTypes;
using TMPro;

public class ItemDeathCounterUI : BaseMenuUI {
	readonly static Vector3 hiddenScale = globalHiddenScaleVector3;
	/// <summary>
	/// Static, so SetupMenu's rewrite with the global scale factor on x and y (z stays 1) is shared
	/// by every instance.
	/// </summary>
	static Vector3 visibleScale = Vector3.one;
	
	TextMeshProUGUI headerLabel;
	TextMeshProUGUI bodyLabel;

	Text deathAmountLabel;

	ITween<Vector3> scaleUITween;

	/// <summary>
	/// Static so a caller can set them without an instance; mapPoint is only forwarded to the
	/// outgoing update message.
	/// </summary>
	static Vector2i mapPoint;
	static int deathValue;
	
	protected override void FindOwnComponents () {
		headerLabel = BaseMenuUI.FindComponent<TextMeshProUGUI> (transform, "HeaderText");
		bodyLabel = BaseMenuUI.FindComponent<TextMeshProUGUI> (transform, "BodyText");

		deathAmountLabel = BaseMenuUI.FindComponent<Text> (this.transform, "DeathAmountLabel");
	}
	
	protected override void SetupMenu (int width, int height) {
		float globalScale = BaseMenuUI.globalScaleFactor;
		visibleScale = new Vector3(globalScale, globalScale, 1);
	}
	
	public override void DoVisualRefresh() {
		gameObject.SetActive(true);
		// Start at hidden scale so the show tween grows the popup from it.
		transform.localScale = hiddenScale;

		headerLabel.text = TextManager.GetText("Death Counter Settings");

		bodyLabel.text = "Deaths allowed before respawning to Start:";

		// Shows whatever SetDeathCounterValues last stored, so those values must be set before a
		// refresh.
		deathAmountLabel.text = deathValue.ToString ();
	}

	public override bool DoesMenuNeedBlackVeil () { return true; }

	protected override System.Collections.IEnumerator DoHideAnimation(bool doInstant = false) {
		// Waits one frame before starting the tween.
		yield return null;
		DefaultUIAnimation(hiddenScale, MenuTweenState.Hidden, false, tween => 
		{
			// The handler gets the instance back from the tween context set in DefaultUIAnimation
			// instead of capturing it.
			var that = ((ItemDeathCounterUI)tween.context);
			that.HideCompleted();
		});
	}

	protected override System.Collections.IEnumerator DoShowAnimation(bool doInstant = false) {
		yield return null;
		DefaultUIAnimation(visibleScale, MenuTweenState.Visible, false, tween => 
		{
			var that = ((ItemDeathCounterUI)tween.context);
			that.ShowCompleted();
		});
		
	}

	/// <summary>
	/// When forced, the final state and scale are applied at once and any running tween is stopped.
	/// Otherwise the state is Tweening until the completion handler sets it. Both callers here pass
	/// false.
	/// </summary>
	void DefaultUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, System.Action<Prime31.ZestKit.ITween<Vector3>> doAfterTween) {
		if (forced) {
			tweenState = newState;
			
			if (scaleUITween != null && scaleUITween.isRunning ())
				scaleUITween.stop (true, true);
			
			transform.localScale = newLocalScale;
		} else {
			tweenState = MenuTweenState.Tweening;
			
			scaleUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements)
				.setContext(this)
				.setCompletionHandler(doAfterTween);
			scaleUITween.start ();
		}
	}

	void HideCompleted() {
		tweenState = MenuTweenState.Hidden;
		// Deactivation waits for the shrink tween to finish so the animation stays visible.
		gameObject.SetActive(false);
	}

	void ShowCompleted() {
		tweenState = MenuTweenState.Visible;
	}

	public static void SetDeathCounterValues(Vector2i mapPoint, int deathValue){
		ItemDeathCounterUI.mapPoint = mapPoint;
		ItemDeathCounterUI.deathValue = deathValue;
	}

	void ClosePopup() {
		ControllerHelper.rootUI.OnOrOffMenu (GetType ());
	}

	/// <summary>
	/// The back button acts exactly like the positive button, including its guard and click sound.
	/// </summary>
	public override void HardwareBackButtonPressed() {PositiveButtonClicked();}
	
	public void PositiveButtonClicked() {

		if (!ShouldWeHandleButtonPress()) {
			return;
		}

		ControllerHelper.audioManager.PlayButtonClick ();
		
		ClosePopup ();
	}

	public void AdjustButtonClicked() {
		ControllerHelper.audioManager.PlayButtonClick ();

		// The slider is limited to the configured min and max death counts and starts at the
		// current deathValue, with all three cast to short. SetNewDeathValue receives the chosen
		// value.
		SliderUI.SetSliderForCustom(
				PlayerData.InventoryKey.GetNoneBlockKey()
				,(short)ConfigData.playerMinDeathCount
				,(short)ConfigData.playerMaxDeathCount
				,World.BlockType.None
				,TextManager.GetText("DEATH COUNT")
				,TextManager.GetText("This is the amount of Deaths allowed in this World before a player is respawned to the World Entrance portal.")
				,string.Empty
				,string.Empty
				,SetNewDeathValue
				,null
				,false
				,typeof(ItemDeathCounterUI)
				,(short)deathValue
                ,0
                ,SliderUI.SliderNumberFormatting.Standard
			);
		
		ControllerHelper.rootUI.SwapToMenu (typeof (ItemDeathCounterUI), typeof (SliderUI), false);

	}

	public void SetNewDeathValue(PlayerData.InventoryKey ik, short value){
		deathValue = value;
		// The world is updated first, then the label, then the message carrying the static
		// mapPoint.
		ControllerHelper.worldController.world.SetPlayerMaxDeathsCount (value);
		bodyLabel.text = "Deaths Allowed: " + deathValue.ToString ();
    	OutgoingMessages.SendUpdateDeathCounterMessage(ItemDeathCounterUI.mapPoint, deathValue);
	}
		
	/// <summary>
	/// For example, if the counter is active and the max is 3, this returns the looked-up "Max
	/// Death Count:\n" text followed by 3; otherwise it returns an empty string.
	/// </summary>
	public static string GetDeathCountStringForSign(){
		if (ControllerHelper.worldController.world.IsDeathCounterActive ()) {
			int maxCount = ControllerHelper.worldController.world.GetPlayerMaxDeathsCount ();
			return TextManager.GetText ("Max Death Count:\n") + maxCount;
		} 
		return string.Empty;
	}

}
