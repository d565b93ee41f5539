/*
 * Shows an info popup for an altar block that is closed by its button or the back button.
 * SetItemDemonAltarUIValues stores a block type in a static field, and DoVisualRefresh uses that
 * type's name for the header and body. Show and hide go through ItemDemonAltarUIAnimation. It
 * either snaps to the target scale or tweens to it, and the tween's completion handler sets the
 * final state and, when hiding, deactivates the object.
 */
using UnityEngine;
using Prime31.ZestKit;
using TMPro;

public class ItemDemonAltarUI : BaseMenuUI {
	readonly static Vector3 hiddenScale = globalHiddenScaleVector3;
	static Vector3 visibleScale = Vector3.one;

	/// <summary>
	/// Defaults to DemonAltar and keeps the last value set across openings, since it is static.
	/// </summary>
	static World.BlockType thisMenuBlockType = World.BlockType.DemonAltar;

	TextMeshProUGUI topicText;
	TextMeshProUGUI bodyText;
	TextMeshProUGUI closeText;

	ITween<Vector3> itemDemonAltarUITween;
	float basicScaleFactor;
	
	
	protected override void FindOwnComponents () {
		topicText = FindComponent<TextMeshProUGUI> ("HeaderText");
		bodyText = FindComponent<TextMeshProUGUI> ("BodyText");
		closeText = FindComponent<TextMeshProUGUI> ("CloseText");
		
	}
	
	protected override void SetupMenu (int width, int height) {
		
		// The global scale factor is read once per setup and reused for both x and y of
		// visibleScale.
		basicScaleFactor = BaseMenuUI.globalScaleFactor;

		visibleScale = new Vector3(basicScaleFactor, basicScaleFactor, 1);

		// The close label is set once during setup rather than on every refresh.
		closeText.text = TextManager.GetText("Close");
		
	}
	
	public override void DoVisualRefresh() {

		// Start at hidden scale so a tweened show grows from it.
		transform.localScale = hiddenScale;

		topicText.text = TextManager.GetBlockTypeName(ItemDemonAltarUI.thisMenuBlockType);

		bodyText.text = "Mystical " + TextManager.GetBlockTypeName(ItemDemonAltarUI.thisMenuBlockType) + ". One day it will do something...";
		
	}
	

	protected override System.Collections.IEnumerator DoHideAnimation(bool doInstant = false) {
		yield return null;
		
		ItemDemonAltarUIAnimation(hiddenScale, MenuTweenState.Hidden, false, tween => 
		{
			var that = ((ItemDemonAltarUI)tween.context);
			that.HideCompleted();
		});
		
	}
	
	protected override System.Collections.IEnumerator DoShowAnimation(bool doInstant = false) {
		yield return null;
		
		// doInstant is passed as forced, so an instant show snaps to visibleScale and sets Visible
		// directly without calling ShowCompleted.
		ItemDemonAltarUIAnimation(visibleScale, MenuTweenState.Visible, doInstant, tween => 
		{
			var that = ((ItemDemonAltarUI)tween.context);
			that.ShowCompleted();
		});
		
	}

	public override bool DoesMenuNeedBlackVeil () { return true; }

	void ItemDemonAltarUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, System.Action<ITween<Vector3>> doAfterTween) {
		if (forced) {
			tweenState = newState;
			
			// The previous tween is stopped whenever one exists, whether or not it is still
			// running.
			if (itemDemonAltarUITween != null) {
				itemDemonAltarUITween.stop (true, false);
			}
			
			transform.localScale = newLocalScale;
		} else {
			tweenState = MenuTweenState.Tweening;
			
			itemDemonAltarUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements)
				.setContext(this)
				.setCompletionHandler(doAfterTween);
			
			itemDemonAltarUITween.start ();
		}
	}
	
	void HideCompleted() {
		tweenState = MenuTweenState.Hidden;
		// Deactivation waits for the hide tween to complete so the shrink stays visible.
		gameObject.SetActive(false);
	}
	
	void ShowCompleted() {
		tweenState = MenuTweenState.Visible;
	}
	
	public static void SetItemDemonAltarUIValues (World.BlockType blockType) {
		ItemDemonAltarUI.thisMenuBlockType = blockType;
	}
	
	void ClosePopup() {
		ControllerHelper.rootUI.OnOrOffMenu (typeof (ItemDemonAltarUI));
	}
	
	
	public void CloseButtonClicked(){
		if (!ShouldWeHandleButtonPress()) {
			return;
		}
		
		ControllerHelper.audioManager.PlayButtonClick ();

		CloseByClose();
		

	}

	/// <summary>
	/// The popup is closed first, then the static data clearing step runs.
	/// </summary>
	void CloseByClose(){
		ClosePopup();
		ClearStaticDataAfterButtonPress();
	}

	void ClearStaticDataAfterButtonPress(){
	}

	public override void HardwareBackButtonPressed() {CloseButtonClicked();}
	
}
