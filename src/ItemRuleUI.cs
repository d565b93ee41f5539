/*
 * Shows a popup for a rule world item where the player toggles whether double jump, glide and jet
 * pack are allowed, then sends the edited item to the server. A caller first stores the item and
 * its map point through the static SetItemRuleUIValues. DoVisualRefresh then copies the item's
 * three flags into instance toggle fields and redraws their labels and icons. Toggle buttons flip
 * only those fields; the item is written only on Accept, and only when the player has the right to
 * modify data at that map point. Update closes the menu by the Cancel path when
 * ShouldCloseMenuByPlayerValues reports so for the stored point.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System;
using Kernys.Bson;
using Prime31.ZestKit;

public class ItemRuleUI : BaseMenuUI
{
	//State Buttons & Texts
	private Button isDoubleJumpAllowedStateButton;
	private Button isParachuteAllowedStateButton;
	private Button isRocketAllowedStateButton;
	private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
	/// <summary>
	/// Not readonly because SetupMenu replaces it with the global scale factor, and being static
	/// that value is shared by every instance.
	/// </summary>
	private static Vector3 visibleScale = Vector3.one;
	private float basicScaleFactor;

	//Texts
	private TextMeshProUGUI isDoubleJumpAllowedText;
	private TextMeshProUGUI isParachuteAllowedText;
	private TextMeshProUGUI isRocketAllowedText;
	private TextMeshProUGUI topicText;
	private TextMeshProUGUI bodyText;
	private TextMeshProUGUI positiveText;
	private TextMeshProUGUI negativeText;

	//Temporary Toggle States
	private bool isDoubleJumpAllowedToggleState;
	private bool isParachuteAllowedToggleState;
	private bool isRocketAllowedToggleState;
	/// <summary>
	/// Static, so the point set by SetItemRuleUIValues is read later by Update, the rights check
	/// and the outgoing update message.
	/// </summary>
	private static BasicTypes.Vector2i currentMapPoint;
	/// <summary>
	/// Starts as RuleBot and is replaced only when non-null rule data is stored, so a null item
	/// keeps the previous block type for the header.
	/// </summary>
	private static World.BlockType thisMenuBlockType = World.BlockType.RuleBot;

	private static IRule currentRuleData = null; 
	private ITween<Vector3> itemRuleUITween;

	//base comp funcs
	private void Update()
	{
		// Checked every frame while active; closing this way also clears the rule data so no edit
		// is sent.
		if(ShouldCloseMenuByPlayerValues(currentMapPoint))
		{
			CloseByNegative();
		}
	}

	protected override void FindOwnComponents()
	{
		isDoubleJumpAllowedStateButton = this.FindComponent<Button>("DoubleJumpToggleButton");
		isParachuteAllowedStateButton = this.FindComponent<Button>("ParachuteToggleButton");
		isRocketAllowedStateButton = this.FindComponent<Button>("RocketToggleButton");

		isDoubleJumpAllowedText = this.FindComponent<TextMeshProUGUI>("DoubleJumpText");
		isParachuteAllowedText = this.FindComponent<TextMeshProUGUI>("ParachuteText");
		isRocketAllowedText = this.FindComponent<TextMeshProUGUI>("RocketText");

		topicText = this.FindComponent<TextMeshProUGUI>("HeaderText");
		bodyText = this.FindComponent<TextMeshProUGUI>("BodyText");

		positiveText = this.FindComponent<TextMeshProUGUI>("PositiveText");
		negativeText = this.FindComponent<TextMeshProUGUI>("NegativeText");
	}

	protected override void SetupMenu(int width, int height)
	{
		//event handling is done through prefab
		//Now, set up our sizings
		basicScaleFactor = globalScaleFactor;
		visibleScale = new Vector3(basicScaleFactor, basicScaleFactor, 1f);

		positiveText.text = TextManager.GetText("Accept");
		negativeText.text = TextManager.GetText("Cancel");
	}

	public override void DoVisualRefresh()
	{
		// Snapped to the hidden scale so the show animation always grows from it.
		transform.localScale = hiddenScale;

		topicText.text = TextManager.GetBlockTypeName(thisMenuBlockType);
		bodyText.text = TextManager.GetBlockTypeName(thisMenuBlockType) + " rules are:";


		// With no rule data the toggles, labels and icons keep whatever state they last had.
		if (currentRuleData != null)
		{
			isDoubleJumpAllowedToggleState = currentRuleData.GetIsDoubleJumpAllowed();
			ChangeIsDoubleJumpAllowedToggleState();

			isParachuteAllowedToggleState = currentRuleData.GetIsParachuteAllowed();
			ChangeIsParachuteAllowedToggleState();

			isRocketAllowedToggleState = currentRuleData.GetIsRocketAllowed();
			ChangeIsRocketAllowedToggleState();
		}
	}

	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		// Waits one frame before starting the tween.
		yield return null;

		// The handler recovers the menu from the tween context, which ItemRuleUIAnimation sets to
		// this instance.
		Action<ITween<Vector3>> hiddenAfter = (tween) => {
			ItemRuleUI me = (ItemRuleUI)tween.context;
			me.HideCompleted();
		};

		// Hiding always animates; doInstant is not passed on.
		ItemRuleUIAnimation(hiddenScale, MenuTweenState.Hidden, false, hiddenAfter);
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;

		Action<ITween<Vector3>> visibleAfter = (tween) => {
			ItemRuleUI me = (ItemRuleUI)tween.context;
			me.ShowCompleted();
		};

		ItemRuleUIAnimation(visibleScale, MenuTweenState.Visible, doInstant, visibleAfter);
	}

	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}
	

	private void ItemRuleUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
	{
		// The forced path snaps the scale and sets the final state itself; doAfterTween is not
		// called here.
		if(forced)
		{
			tweenState = newState;
			if(itemRuleUITween != null)
				itemRuleUITween.stop(true, false);
			this.transform.localScale = newLocalScale;
		}
		else
		{
			// Stays Tweening until the completion handler sets Hidden or Visible.
			this.tweenState = MenuTweenState.Tweening;

			itemRuleUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
			itemRuleUITween.start();
		}
	}

	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		// Deactivating the object also stops Update from running while the menu is hidden.
		this.gameObject.SetActive(false);
	}

	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}

	/*
	**********************************
	STATICS
	**********************************
	*/
	public static void SetItemRuleUIValues(BasicTypes.Vector2i mapPoint, WorldItemBase wib)
	{
		// A null wib casts to null, which leaves thisMenuBlockType unchanged below.
		currentRuleData = (IRule)wib;
		currentMapPoint = mapPoint;

		if (currentRuleData != null)
			thisMenuBlockType = wib.blockType;
	}

	/*
	***********************************
	LOGIC
	***********************************
	*/

	private void ClosePopup()
	{
		ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemRuleUI));
	}

	private void ChangeIsDoubleJumpAllowedToggleState()
	{
		if (isDoubleJumpAllowedToggleState)
			isDoubleJumpAllowedText.text = TextManager.GetText("Double Jump Allowed");
		else
			isDoubleJumpAllowedText.text = TextManager.GetText("Double Jump Forbidden");
		isDoubleJumpAllowedStateButton.GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetToggleIcon(isDoubleJumpAllowedToggleState);
	}

	private void ChangeIsParachuteAllowedToggleState()
	{
		if (isParachuteAllowedToggleState)
			isParachuteAllowedText.text = TextManager.GetText("Glide Allowed");
		else
			isParachuteAllowedText.text = TextManager.GetText("Glide Forbidden");
		isParachuteAllowedStateButton.GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetToggleIcon(isParachuteAllowedToggleState);
	}

	private void ChangeIsRocketAllowedToggleState()
	{
		if (isRocketAllowedToggleState)
			isRocketAllowedText.text = TextManager.GetText("Jet Pack Allowed");
		else
			isRocketAllowedText.text = TextManager.GetText("Jet Pack Forbidden");
		isRocketAllowedStateButton.GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetToggleIcon(isRocketAllowedToggleState);
	}

	public void PositiveButtonClicked()
	{
		if (!ShouldWeHandleButtonPress())
			return;

		ControllerHelper.audioManager.PlayButtonClick();
		// The popup closes before the rights check, so it closes whether or not the edit is
		// applied.
		ClosePopup();


		// Without the right to modify, the pending toggles are dropped and nothing is sent.
		if (!ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyItemData(currentMapPoint, StaticPlayer.playerData))
		{
			ClearStaticDataAfterButtonPress();
			return;
		}


		if (currentRuleData != null)
		{
			// The local item is changed first, then the whole item is sent with the wrench tool as
			// the update.
			currentRuleData.SetIsDoubleJumpAllowed(isDoubleJumpAllowedToggleState);
			currentRuleData.SetIsParachuteAllowed(isParachuteAllowedToggleState);
			currentRuleData.SetIsRocketAllowed(isRocketAllowedToggleState);

			OutgoingMessages.SendWorldItemUpdateMessage(currentMapPoint, (WorldItemBase)currentRuleData, PlayerTool.WrenchTool);

			ClearStaticDataAfterButtonPress();
		}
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
		currentRuleData = null;
	}

	public void IsDoubleJumpAllowedToggleButtonClicked()
	{
		if (!ShouldWeHandleButtonPress())
			return;

		ControllerHelper.audioManager.PlayButtonClick();

		// Only the pending field flips; the rule item changes only when Accept applies it.
		isDoubleJumpAllowedToggleState = !isDoubleJumpAllowedToggleState;

		ChangeIsDoubleJumpAllowedToggleState();
	}

	public void IsParachuteAllowedToggleButtonClicked()
	{
		if (!ShouldWeHandleButtonPress())
			return;

		ControllerHelper.audioManager.PlayButtonClick();

		isParachuteAllowedToggleState = !isParachuteAllowedToggleState;

		ChangeIsParachuteAllowedToggleState();
	}

	public void IsRocketAllowedToggleButtonClicked()
	{
		if (!ShouldWeHandleButtonPress())
			return;

		ControllerHelper.audioManager.PlayButtonClick();

		isRocketAllowedToggleState = !isRocketAllowedToggleState;

		ChangeIsRocketAllowedToggleState();
	}

	public override void HardwareBackButtonPressed()
	{
		// The back button behaves exactly like Cancel, including the button-press guard.
		NegativeButtonClicked();
	}
}
