/*
 * The popup of a daily bonus box in the daily bonus world: hitting a box opens it for a regular roll
 * or, from a VIP box, a VIP roll (SetDailyBonusUIValues). Its action button asks the server to roll
 * (OutgoingMessages.RequestDailyBonusRoll). The server's answer (HandleRolledBonus) names the rolled
 * slot (RolledBonus, a DailyBonusRollId) and the amount: the prize of that slot in the daily bonus
 * table (RollDailyBonus) is shown and added to the inventory (a slot with no block gives gems), the
 * next claim is at the next midnight (server time) as on the server, and the button then closes the
 * popup. A refused roll (the day's roll already taken) comes without RolledBonus and closes the popup.
 * Show and hide scale the popup with a ZestKit tween.
 */
using System.Collections;
using Kernys.Bson;
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusUI : BaseMenuUI
{
	private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
	private static Vector3 visibleScale = Vector3.one;

	private static bool isRegularRoll = true;
	private static bool isRolled = false;
	private static PlayerData.InventoryKey prize;
	private static int prizeAmount;

	private TextMeshProUGUI headerText;
	private Image prizeImage;
	private TextMeshProUGUI prizeAmountText;
	private Button actionButton;
	private TextMeshProUGUI actionButtonLabel;

	protected override void FindOwnComponents()
	{
		headerText = FindComponent<TextMeshProUGUI>("HeaderText");
		prizeImage = FindComponent<Image>("PrizeImage");
		prizeAmountText = FindComponent<TextMeshProUGUI>("PrizeAmountText");
		actionButton = FindComponent<Button>("ActionButton");
		actionButtonLabel = FindComponent<TextMeshProUGUI>("ActionButton/ActionButtonText");
	}

	public override void RegisterListeners()
	{
		actionButton.onClick.AddListener(ActionButtonClicked);
	}

	protected override void SetupMenu(int width, int height)
	{
		visibleScale = new Vector3(BaseMenuUI.globalScaleFactor, BaseMenuUI.globalScaleFactor, 1f);
	}

	public static void SetDailyBonusUIValues(bool regularRoll)
	{
		isRegularRoll = regularRoll;
		isRolled = false;
		prize = PlayerData.InventoryKey.GetNoneBlockKey();
		prizeAmount = 0;
	}

	/// <summary>
	/// The server's answer to RequestDailyBonusRoll.
	/// </summary>
	public static void HandleRolledBonus(BSONObject message)
	{
		DailyBonusUI dailyBonusUI = ControllerHelper.rootUI.GetUIElementOfType<DailyBonusUI>();
		if (!message.ContainsKey(NetStrings.RolledBonus))
		{
			if (dailyBonusUI != null)
			{
				ControllerHelper.rootUI.OnOrOffMenu(typeof(DailyBonusUI));
			}
			return;
		}
		isRolled = true;
		prize = RollDailyBonus.GetRewardInventoryKey((DailyBonusRollId)(int)message[NetStrings.RolledBonus]);
		prizeAmount = message[NetStrings.Amount];
		if (prize.blockType == World.BlockType.None)
		{
			StaticPlayer.playerData.AddGems(prizeAmount);
		}
		else
		{
			StaticPlayer.playerData.AddItemToInventory(prize, (short)prizeAmount);
		}
		if (isRegularRoll)
		{
			StaticPlayer.playerData.nextNormalDailyBonusClaimTime = JalvovikTime.Get().Date.AddDays(1);
		}
		else
		{
			StaticPlayer.playerData.nextVIPDailyBonusClaimTime = JalvovikTime.Get().Date.AddDays(1);
		}

		if (dailyBonusUI != null)
		{
			ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PrizeAcquired);
			dailyBonusUI.RefreshContents();
		}
	}

	public override void DoVisualRefresh()
	{
		transform.localScale = hiddenScale;
		RefreshContents();
	}

	private void RefreshContents()
	{
		actionButton.interactable = true;
		headerText.text = isRegularRoll ? TextManager.GetText("Daily Bonus") : TextManager.GetText("VIP Daily Bonus");
		actionButtonLabel.text = isRolled ? TextManager.GetText("Accept") : TextManager.GetText("Open");

		prizeImage.gameObject.SetActive(isRolled);
		prizeAmountText.text = isRolled && prizeAmount > 1 ? TextManager.SeparateThousandsWithSpaces(prizeAmount) : string.Empty;
		if (isRolled)
		{
			prizeImage.sprite = prize.blockType == World.BlockType.None ? ControllerHelper.uiSpriteStorage.GetAchievementSprite(UISpriteStorage.AchievementSprite.RewardIconGem) : ControllerHelper.genericStorage.GetSpriteForUI(prize);
			prizeImage.SetNativeSize();
		}
	}

	public void ActionButtonClicked()
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}
		ControllerHelper.audioManager.PlayButtonClick();

		if (isRolled)
		{
			ControllerHelper.rootUI.OnOrOffMenu(typeof(DailyBonusUI));
		}
		else
		{
			actionButton.interactable = false;
			OutgoingMessages.RequestDailyBonusRoll(isRegularRoll, false);
		}
	}

	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;
		PopupAnimation(visibleScale, MenuTweenState.Visible);
	}

	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		yield return null;
		PopupAnimation(hiddenScale, MenuTweenState.Hidden);
	}

	private void PopupAnimation(Vector3 newLocalScale, MenuTweenState newState)
	{
		tweenState = MenuTweenState.Tweening;
		transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setCompletionHandler(tween =>
		{
			tweenState = newState;
			if (newState == MenuTweenState.Hidden)
			{
				gameObject.SetActive(false);
			}
		}).start();
	}
}
