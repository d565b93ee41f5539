/*
 * Presents a prize being claimed. The static SetPrizeItem overloads store what to show,
 * DoShowAnimation pushes it into the QuestItemUI on the prize image and grows the menu from zero
 * scale, and the claim button dismisses it. The prize data is static, so it must be set before the
 * menu is shown, and any field an overload does not write carries over from the previous call. A
 * claim click raises OnClaimButtonClick, calls the root UI with this menu's type and, for a
 * flagged tutorial claim, opens the quest NPC menu on the ongoing tutorial quest.
 */
using System;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;
public class ClaimPrizeUI:BaseMenuUI
{
    public static Action<ClaimPrizeUI> OnClaimButtonClick;
	private static string prizeBlockName = string.Empty;
	private static QuestItemUI.RewardImageType imageType = QuestItemUI.RewardImageType.GEM;
	private static QuestGivers.QuestItem.QuestItemType questItemType;
	private static PlayerData.InventoryItemType inventoryItemType;
	private static int prizeAmount = 0;
	/// <summary>
	/// A value of -1 is written by every overload except the InventoryKey one, which takes it from
	/// the caller.
	/// </summary>
	private static int fullPrizeAmount = -1;
	public Button claimButton;
	public Image prizeImage;
	private QuestItemUI questItem;
	private ITween<Vector3> claimPrizeUIAnimation;
	private Vector3 visibleScale = Vector3.one;
	private Vector3 hiddenScale = Vector3.zero;
    public static float customPrizeImageScaleFactor = 1f;
	/// <summary>
	/// Set through SetWasTutorialQuestClaim and cleared by OnClaimClick after every click.
	/// </summary>
	public static bool wasTutorialQuestClaim = false;
    public static void SetWasTutorialQuestClaim(bool value) {
		ClaimPrizeUI.wasTutorialQuestClaim = value;
	}
    private void Awake()
	{
		// The prizeImage object must carry a QuestItemUI, because every refresh and show goes
		// through questItem.
		this.claimButton.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnClaimClick));
		this.questItem = this.prizeImage.GetComponent<QuestItemUI>();
	}
    private void OnClaimClick()
	{
		ControllerHelper.audioManager.PlayButtonClick();
		if (ClaimPrizeUI.OnClaimButtonClick != null)
		{
			ClaimPrizeUI.OnClaimButtonClick(this);
		}
		ControllerHelper.rootUI.OnOrOffMenu(typeof(ClaimPrizeUI));
		// The follow-up happens only when player data exists, the claim was flagged as a tutorial
		// claim, and tutorial quests are not yet completed.
		if (StaticPlayer.playerData != null && ClaimPrizeUI.wasTutorialQuestClaim && !StaticPlayer.playerData.isTutorialQuestsCompleted)
		{
			DailyQuest onGoingTutorialQuest = StaticPlayer.playerData.GetOnGoingTutorialQuest();
			if (onGoingTutorialQuest != null)
			{
				DailyQuestNPCUI.SetTargetQuest(onGoingTutorialQuest);
				DailyQuestNPCUI.SetForceShowInfo(true);
				ControllerHelper.rootUI.OnOrOffMenu(typeof(DailyQuestNPCUI));
			}
		}
		// The flag is cleared on every path, so the next claim is not treated as a tutorial claim.
		ClaimPrizeUI.wasTutorialQuestClaim = false;
	}
    protected override void SetupMenu(int width, int height)
	{
		base.SetupMenu(width, height);
		this.visibleScale = Vector3.one * BaseMenuUI.globalScaleFactor;
		// Non-item rewards are drawn at 0.7 and items at 1. The factor changes only here, so
		// DoVisualRefresh reuses whatever the last SetupMenu chose.
		if (ClaimPrizeUI.imageType != QuestItemUI.RewardImageType.Item)
		{
			ClaimPrizeUI.customPrizeImageScaleFactor = 0.7f;
		}
		else
		{
			ClaimPrizeUI.customPrizeImageScaleFactor = 1f;
		}
		this.questItem.SetupScale(height, ClaimPrizeUI.customPrizeImageScaleFactor);
	}
    public override void DoVisualRefresh()
	{
		// This uses the current Screen.height rather than the height SetupMenu received.
		this.questItem.SetupScale(Screen.height, ClaimPrizeUI.customPrizeImageScaleFactor);
	}
    public static void SetPrizeItem(string blockName, QuestGivers.QuestItem.QuestItemType itemType, int amount = 0)
	{
		ClaimPrizeUI.imageType = QuestItemUI.RewardImageType.Item;
		ClaimPrizeUI.prizeBlockName = blockName;
		ClaimPrizeUI.questItemType = itemType;
		// The quest item type is converted to an inventory type here; fullPrizeAmount resets to
		// -1.
		ClaimPrizeUI.inventoryItemType = QuestGivers.QuestItemTypeToInventoryType(ClaimPrizeUI.questItemType);
		ClaimPrizeUI.prizeAmount = amount;
		ClaimPrizeUI.fullPrizeAmount = -1;
	}
    public static void SetPrizeItem(string blockName, PlayerData.InventoryKey ik, int amount = 0, int fullAmount = -1)
	{
		ClaimPrizeUI.imageType = QuestItemUI.RewardImageType.Item;
		ClaimPrizeUI.prizeBlockName = blockName;
		ClaimPrizeUI.inventoryItemType = ik.itemType;
		ClaimPrizeUI.prizeAmount = amount;
		ClaimPrizeUI.fullPrizeAmount = fullAmount;
	}
    /// <summary>
    /// This overload leaves prizeBlockName and inventoryItemType as the previous call set them.
    /// </summary>
    public static void SetPrizeItem(QuestItemUI.RewardImageType _imageType, int amount = 0)
	{
		ClaimPrizeUI.imageType = _imageType;
		ClaimPrizeUI.prizeAmount = amount;
		ClaimPrizeUI.fullPrizeAmount = -1;
	}
    /// <summary>
    /// Unlike the item overloads, this one keeps the image type it is given instead of forcing
    /// Item.
    /// </summary>
    public static void SetPrizeItem(QuestItemUI.RewardImageType _imageType, string itemName = "", PlayerData.InventoryItemType itemType = PlayerData.InventoryItemType.Block, int amount = 0)
	{
		ClaimPrizeUI.prizeBlockName = itemName;
		ClaimPrizeUI.imageType = _imageType;
		ClaimPrizeUI.inventoryItemType = itemType;
		ClaimPrizeUI.prizeAmount = amount;
		ClaimPrizeUI.fullPrizeAmount = -1;
	}
    protected override System.Collections.IEnumerator DoHideAnimation(bool doInstant = false)
	{
		Action<ITween<Vector3>> action = delegate(ITween<Vector3> tween)
		{
			ClaimPrizeUI claimPrizeUI = (ClaimPrizeUI)tween.context;
			claimPrizeUI.HideCompleted();
		};
		this.ClaimPrizeUIAnimation(this.hiddenScale, MenuTweenState.Hidden, false, action);
		yield break;
	}
    public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}
    public override bool IsPartOfMenuStack()
	{
		return base.IsPartOfMenuStack();
	}
    protected override System.Collections.IEnumerator DoShowAnimation(bool doInstant = false)
	{
		// Only the Item type uses the stored name, inventory type and both amounts; other types
		// show a general image with the amount.
		if (ClaimPrizeUI.imageType == QuestItemUI.RewardImageType.Item)
		{
			this.questItem.SetItem(ClaimPrizeUI.prizeBlockName, ClaimPrizeUI.inventoryItemType, ClaimPrizeUI.prizeAmount, ClaimPrizeUI.fullPrizeAmount);
		}
		else
		{
			this.questItem.SetGeneralImage(ClaimPrizeUI.imageType, ClaimPrizeUI.prizeAmount);
		}
		Action<ITween<Vector3>> action = delegate(ITween<Vector3> tween)
		{
			ClaimPrizeUI claimPrizeUI = (ClaimPrizeUI)tween.context;
			claimPrizeUI.ShowCompleted();
		};
		this.ClaimPrizeUIAnimation(this.visibleScale, MenuTweenState.Visible, false, action);
		ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.ClaimPrizeShow, 0f, -1);
		yield break;
	}
	private void ShowCompleted()
	{
		this.tweenState = MenuTweenState.Visible;
	}
	private void HideCompleted()
	{
		this.tweenState = MenuTweenState.Hidden;
	}
	/// <summary>
	/// When doInstant is set, it stops any tween with stop(true, false) and snaps to the target.
	/// Otherwise it tweens over tweenTimeForElements, and the state stays Tweening until the
	/// handler runs.
	/// </summary>
	private void ClaimPrizeUIAnimation(Vector3 scale, MenuTweenState tweenState, bool doInstant, Action<ITween<Vector3>> doAfter)
	{
		if (doInstant)
		{
			this.tweenState = tweenState;
			if (this.claimPrizeUIAnimation != null)
			{
				this.claimPrizeUIAnimation.stop(true, false);
			}
			base.transform.localScale = scale;
			return;
		}
		this.tweenState = MenuTweenState.Tweening;
		this.claimPrizeUIAnimation = base.transform.ZKlocalScaleTo(scale, tweenTimeForElements).setCompletionHandler(doAfter).setContext(this);
		if (tweenState == MenuTweenState.Visible)
		{
			// Showing always restarts from zero scale, while hiding shrinks from the current
			// scale.
			this.claimPrizeUIAnimation.setFrom(Vector3.zero);
		}
		this.claimPrizeUIAnimation.start();
	}
}
