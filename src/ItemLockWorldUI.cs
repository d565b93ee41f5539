/*
 * Shows a settings popup for a world lock at a map point. A static setter stores the lock data and
 * point before the menu opens. DoVisualRefresh copies the lock's open and hitting flags into local
 * toggle states, and the toggle buttons flip only those local states and their labels. Accept
 * writes the toggles back to the lock, switches its sprite animation and sends a world item
 * update, but only for the lock's owner. Both closing paths clear the static lock reference, and
 * admins who do not own the lock are refused with a notification before any change.
 */
using System;
using System.Collections;
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemLockWorldUI : BaseMenuUI
{
	/// <summary>
	/// Runs each frame while the menu object is active, so the popup closes and drops its static
	/// lock reference as soon as the base check on the stored map point says so.
	/// </summary>
	private void Update()
	{
		if (base.ShouldCloseMenuByPlayerValues(ItemLockWorldUI.currentMapPoint))
		{
			this.CloseByNegative();
		}
	}

	/// <summary>
	/// Caches child components by name; DoVisualRefresh and the toggle handlers use these
	/// references directly without null checks.
	/// </summary>
	protected override void FindOwnComponents()
	{
		this.openToggleButton = base.FindComponent<Button>("OpenToggleButton");
		this.punchingAllowedToggleButton = base.FindComponent<Button>("PunchingToggleButton");
		this.headerText = base.FindComponent<TextMeshProUGUI>("HeaderText");
		this.rightsHeaderText = base.FindComponent<TextMeshProUGUI>("RightsHeaderText");
		this.rightsText = base.FindComponent<TextMeshProUGUI>("RightsText");
		this.editRightsText = base.FindComponent<TextMeshProUGUI>("EditRightsText");
		this.openText = base.FindComponent<TextMeshProUGUI>("OpenText");
		this.punchingAllowedText = base.FindComponent<TextMeshProUGUI>("PunchingText");
		this.positiveText = base.FindComponent<TextMeshProUGUI>("PositiveText");
		this.negativeText = base.FindComponent<TextMeshProUGUI>("NegativeText");
	}

	/// <summary>
	/// The localised strings go into static fields, so every instance shares them; DoVisualRefresh
	/// and the toggle handlers read them later.
	/// </summary>
	protected override void SetupMenu(int width, int height)
	{
		this.basicScaleFactor = BaseMenuUI.globalScaleFactor;
		// The show animation tweens the root toward this scale, so a visible menu ends at the
		// global menu scale.
		ItemLockWorldUI.visibleScale = new Vector3(this.basicScaleFactor, this.basicScaleFactor, 1f);
		// The {0} placeholder is filled with the lock block's name in DoVisualRefresh.
		ItemLockWorldUI.header = TextManager.GetText("{0} Settings");
		ItemLockWorldUI.rightsHeader = TextManager.GetText("Rights to this Lock:");
		// The {0} placeholder receives the count from GetPlayersWhoHaveAccessToLock, so a list of
		// 3 players reads "You and 3 other players.".
		ItemLockWorldUI.rights = TextManager.GetText("You and {0} other players.");
		ItemLockWorldUI.editRights = TextManager.GetText("Edit Rights");
		ItemLockWorldUI.takeWorldKey = TextManager.GetText("Take World Key for trading:");
		ItemLockWorldUI.open = TextManager.GetText("Open, anyone can build");
		ItemLockWorldUI.closed = TextManager.GetText("Closed, only you can build");
		ItemLockWorldUI.punchingAllowedTextValue = TextManager.GetText("Hitting Allowed");
		ItemLockWorldUI.punchingNotAllowedTextValue = TextManager.GetText("Hitting Not Allowed");
		ItemLockWorldUI.positive = TextManager.GetText("Accept");
		ItemLockWorldUI.negative = TextManager.GetText("Cancel");
	}

	public override void DoVisualRefresh()
	{
		// Starting from the hidden scale lets DoShowAnimation grow the menu from it rather than
		// from the last visible size.
		base.transform.localScale = ItemLockWorldUI.hiddenScale;
		this.headerText.text = string.Format(ItemLockWorldUI.header, TextManager.GetBlockTypeName(World.BlockType.LockWorld));
		this.rightsHeaderText.text = ItemLockWorldUI.rightsHeader;
		if (ItemLockWorldUI.currentLockWorldData != null)
		{
			this.rightsText.text = string.Format(ItemLockWorldUI.rights, ItemLockWorldUI.currentLockWorldData.GetPlayersWhoHaveAccessToLock().Count);
		}
		this.positiveText.text = ItemLockWorldUI.positive;
		this.negativeText.text = ItemLockWorldUI.negative;
		if (ItemLockWorldUI.currentLockWorldData != null)
		{
			if (ItemLockWorldUI.currentLockWorldData.GetIsOpen())
			{
				this.openText.text = ItemLockWorldUI.open;
			}
			else
			{
				this.openText.text = ItemLockWorldUI.closed;
			}
			// From here on the local toggle state, not the lock, drives the toggle icon and what
			// Accept writes; toggles changed but never accepted are discarded on the next refresh.
			this.openToggleState = ItemLockWorldUI.currentLockWorldData.GetIsOpen();
		}
		else
		{
			// With no lock data both toggles show the off icon.
			this.openToggleState = false;
		}
		this.SetOpenToggleToState(this.openToggleState);
		if (ItemLockWorldUI.currentLockWorldData != null)
		{
			if (ItemLockWorldUI.currentLockWorldData.GetIsPunchingAllowed())
			{
				this.punchingAllowedText.text = ItemLockWorldUI.punchingAllowedTextValue;
			}
			else
			{
				this.punchingAllowedText.text = ItemLockWorldUI.punchingNotAllowedTextValue;
			}
			this.punchingAllowedToggleState = ItemLockWorldUI.currentLockWorldData.GetIsPunchingAllowed();
		}
		else
		{
			this.punchingAllowedToggleState = false;
		}
		this.SetPunchingAllowedToggleToState(this.punchingAllowedToggleState);
	}

	/// <summary>
	/// Waits one frame, then always tweens down; doInstant is not passed on, and the completion
	/// handler deactivates the game object.
	/// </summary>
	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		yield return null;
		// The tween's context is this menu because ItemLockWorldUIAnimation sets it, so the cast
		// back recovers the instance.
		Action<ITween<Vector3>> doAfterHideTween = delegate(ITween<Vector3> tween)
		{
			((ItemLockWorldUI)tween.context).HideCompleted();
		};
		this.ItemLockWorldUIAnimation(ItemLockWorldUI.hiddenScale, MenuTweenState.Hidden, false, doAfterHideTween);
		yield break;
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;
		Action<ITween<Vector3>> doAfterShowTween = delegate(ITween<Vector3> tween)
		{
			((ItemLockWorldUI)tween.context).ShowCompleted();
		};
		this.ItemLockWorldUIAnimation(ItemLockWorldUI.visibleScale, MenuTweenState.Visible, doInstant, doAfterShowTween);
		yield break;
	}

	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}

	/// <summary>
	/// The forced path sets the final state and scale at once and stops any running tween; the
	/// animated path leaves the state at Tweening until the completion handler sets Hidden or
	/// Visible, so newState matters only when forced.
	/// </summary>
	private void ItemLockWorldUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
	{
		if (forced)
		{
			this.tweenState = newState;
			if (this.itemLockWorldUITween != null)
			{
				this.itemLockWorldUITween.stop(true);
			}
			base.transform.localScale = newLocalScale;
			return;
		}
		this.tweenState = MenuTweenState.Tweening;
		this.itemLockWorldUITween = base.transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
		this.itemLockWorldUITween.start();
	}

	/// <summary>
	/// Deactivating the object also stops Update from running until the menu is shown again.
	/// </summary>
	private void HideCompleted()
	{
		this.tweenState = MenuTweenState.Hidden;
		base.gameObject.SetActive(false);
	}

	private void ShowCompleted()
	{
		this.tweenState = MenuTweenState.Visible;
	}

	/// <summary>
	/// Must run before the menu opens, because DoVisualRefresh and every button read these statics;
	/// the cast throws InvalidCastException if the item does not implement ILockWorld.
	/// </summary>
	public static void SetItemLockWorldUIValues(WorldItemBase wib, BasicTypes.Vector2i mapPoint)
	{
		ItemLockWorldUI.currentMapPoint = mapPoint;
		ItemLockWorldUI.currentLockWorldData = (ILockWorld)wib;
	}

	private void ClosePopup()
	{
		ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemLockWorldUI));
	}

	/// <summary>
	/// When no sprite storage exists the icon keeps its previous sprite while the local state still
	/// changes.
	/// </summary>
	private void SetOpenToggleToState(bool onState)
	{
		if (ControllerHelper.uiSpriteStorage != null)
		{
			this.openToggleButton.GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetToggleIcon(onState);
		}
	}

	private void SetPunchingAllowedToggleToState(bool onState)
	{
		if (ControllerHelper.uiSpriteStorage != null)
		{
			this.punchingAllowedToggleButton.GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetToggleIcon(onState);
		}
	}

	/// <summary>
	/// Passed to LockRightsUI as a callback, so only the player count text refreshes after rights
	/// are edited there.
	/// </summary>
	private void UpdateMenuStateAfterLockRightsChange()
	{
		this.rightsText.text = string.Format(ItemLockWorldUI.rights, ItemLockWorldUI.currentLockWorldData.GetPlayersWhoHaveAccessToLock().Count);
	}

	/// <summary>
	/// True only for an admin who is not the owner; a non-admin non-owner passes this check, but
	/// Accept's ownership test still keeps them from changing anything.
	/// </summary>
	private bool ShouldPreventAdmin()
	{
		return StaticPlayer.playerData.IsPlayerCurrentlyAdmin() && !ItemLockWorldUI.currentLockWorldData.GetPlayerWhoOwnsLockId().Equals(StaticPlayer.playerData.playerId);
	}

	/// <summary>
	/// ClosePopup runs before the lock is updated, yet the static data is read afterwards, so
	/// clearing it must stay the last step.
	/// </summary>
	public void PositiveButtonClicked()
	{
		if (!base.ShouldWeHandleButtonPress())
		{
			return;
		}
		ControllerHelper.audioManager.PlayButtonClick();
		if (this.ShouldPreventAdmin())
		{
			ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.NoRights, base.transform);
			return;
		}
		this.ClosePopup();
		// A non-owner's Accept just closes the popup and clears the static data.
		if (ItemLockWorldUI.currentLockWorldData != null && ItemLockWorldUI.currentLockWorldData.GetPlayerWhoOwnsLockId() == StaticPlayer.playerData.playerId)
		{
			ItemLockWorldUI.currentLockWorldData.SetIsOpen(this.openToggleState);
			// A closed lock starts the sprite animation at its point and uses the alternate
			// sprite; an open lock stops both.
			if (ItemLockWorldUI.currentLockWorldData.GetIsOpen())
			{
				ControllerHelper.worldController.DeactivateSpriteAnimation(ItemLockWorldUI.currentMapPoint);
				((WorldItemBase)ItemLockWorldUI.currentLockWorldData).useAnotherSprite = false;
			}
			else
			{
				ControllerHelper.worldController.ActivateSpriteAnimation(ItemLockWorldUI.currentMapPoint);
				((WorldItemBase)ItemLockWorldUI.currentLockWorldData).useAnotherSprite = true;
			}
			ItemLockWorldUI.currentLockWorldData.SetIsPunchingAllowed(this.punchingAllowedToggleState);
			// Sent after both flags are set, so the update message carries the open and hitting
			// values together.
			OutgoingMessages.SendWorldItemUpdateMessage(ItemLockWorldUI.currentMapPoint, (WorldItemBase)ItemLockWorldUI.currentLockWorldData, PlayerTool.WrenchTool);
		}
		this.ClearStaticDataAfterButtonPress();
	}

	public void NegativeButtonClicked()
	{
		if (!base.ShouldWeHandleButtonPress())
		{
			return;
		}
		ControllerHelper.audioManager.PlayButtonClick();
		this.CloseByNegative();
	}

	/// <summary>
	/// Shared by Cancel, the back button, Update and the trade start; toggle changes live only in
	/// local fields, so closing here discards them.
	/// </summary>
	private void CloseByNegative()
	{
		this.ClosePopup();
		this.ClearStaticDataAfterButtonPress();
	}

	private void ClearStaticDataAfterButtonPress()
	{
		ItemLockWorldUI.currentLockWorldData = null;
	}

	/// <summary>
	/// Unlike the other actions there is no admin check here; the callback lets LockRightsUI
	/// refresh the rights count in this menu.
	/// </summary>
	public void EditRightsButtonClicked()
	{
		if (!base.ShouldWeHandleButtonPress())
		{
			return;
		}
		ControllerHelper.audioManager.PlayButtonClick();
		LockRightsUI.SetLockRightsUIValues(ItemLockWorldUI.currentLockWorldData, ItemLockWorldUI.currentMapPoint, delegate
		{
			this.UpdateMenuStateAfterLockRightsChange();
		}, this);
		Type menuObjectType = typeof(LockRightsUI);
		ControllerHelper.rootUI.OnOrOffMenu(menuObjectType);
	}

	public void BanKickVisitorsButtonClicked()
	{
		if (!base.ShouldWeHandleButtonPress())
		{
			return;
		}
		ControllerHelper.audioManager.PlayButtonClick();
		if (this.ShouldPreventAdmin())
		{
			ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.NoRights, base.transform);
			return;
		}
		LockBanKickUI.SetBanKickUIValues(ItemLockWorldUI.currentLockWorldData, ItemLockWorldUI.currentMapPoint, this);
		Type menuObjectType = typeof(LockBanKickUI);
		ControllerHelper.rootUI.OnOrOffMenu(menuObjectType);
	}

	/// <summary>
	/// Three gates run in order: the admin check, the player's experience level against the
	/// configured limit, and whether the world holds small locks, which shows an explanatory popup
	/// instead of trading.
	/// </summary>
	public void TakeWorldKeyButtonClicked()
	{
		if (!base.ShouldWeHandleButtonPress())
		{
			return;
		}
		ControllerHelper.audioManager.PlayButtonClick();
		if (this.ShouldPreventAdmin())
		{
			ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.NoRights, base.transform);
			return;
		}
		if (StaticPlayer.playerData.GetPlayerExperienceLevel() < ConfigData.worldLockTradeExperienceLevelLimit)
		{
			ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.WorldLockTradeYourExperienceLevelTooLow, base.transform);
			return;
		}
		if (ControllerHelper.worldController.world.DoesWorldHaveSmallLocks())
		{
			PopupUI.SetPopupValue(PopupMode.JustAction, TextManager.GetText("Trade Unavailable"), TextManager.GetText("World Key cannot be traded when the world has other locks."), TextManager.GetText("Close"), "Cancel", null, null, 1);
			ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupUI));
			return;
		}
		// The player-selection menu later calls StartWorldKeyTradeWith with the chosen player's
		// id.
		SelectPlayerFromWorldUI.SetSelectPlayerFromWorldForLockTradeUIValues(new Action<string>(this.StartWorldKeyTradeWith), ItemLockWorldUI.currentMapPoint, this);
		Type menuObjectType = typeof(SelectPlayerFromWorldUI);
		ControllerHelper.rootUI.OnOrOffMenu(menuObjectType);
	}

	/// <summary>
	/// Requests the trade with the chosen player and closes this popup, which also clears the
	/// static lock.
	/// </summary>
	private void StartWorldKeyTradeWith(string tradeTargetId)
	{
		TradeUIUtility.RequestTrade(tradeTargetId, true);
		this.CloseByNegative();
	}

	/// <summary>
	/// Flips only the local state and label; nothing reaches the lock until Accept.
	/// </summary>
	public void OpenToggleButtonClicked()
	{
		if (!base.ShouldWeHandleButtonPress())
		{
			return;
		}
		ControllerHelper.audioManager.PlayButtonClick();
		if (this.ShouldPreventAdmin())
		{
			ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.NoRights, base.transform);
			return;
		}
		this.openToggleState = !this.openToggleState;
		this.SetOpenToggleToState(this.openToggleState);
		if (this.openToggleState)
		{
			this.openText.text = ItemLockWorldUI.open;
			return;
		}
		this.openText.text = ItemLockWorldUI.closed;
	}

	public void PunchingButtonClicked()
	{
		if (!base.ShouldWeHandleButtonPress())
		{
			return;
		}
		ControllerHelper.audioManager.PlayButtonClick();
		if (this.ShouldPreventAdmin())
		{
			ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.NoRights, base.transform);
			return;
		}
		this.punchingAllowedToggleState = !this.punchingAllowedToggleState;
		this.SetPunchingAllowedToggleToState(this.punchingAllowedToggleState);
		if (this.punchingAllowedToggleState)
		{
			this.punchingAllowedText.text = ItemLockWorldUI.punchingAllowedTextValue;
			return;
		}
		this.punchingAllowedText.text = ItemLockWorldUI.punchingNotAllowedTextValue;
	}

	/// <summary>
	/// Acts only when this menu is on top, so a back press while the rights, ban/kick or
	/// player-selection menu is showing is left to that menu.
	/// </summary>
	public override void HardwareBackButtonPressed()
	{
		if (ControllerHelper.rootUI.GetTopMostMenuItem() != typeof(ItemLockWorldUI))
		{
			return;
		}
		this.NegativeButtonClicked();
	}

	private Button openToggleButton;

	private Button punchingAllowedToggleButton;

	private TextMeshProUGUI headerText;

	private TextMeshProUGUI rightsHeaderText;

	private TextMeshProUGUI rightsText;

	private TextMeshProUGUI editRightsText;

	private TextMeshProUGUI openText;

	private TextMeshProUGUI punchingAllowedText;

	private TextMeshProUGUI positiveText;

	private TextMeshProUGUI negativeText;

	private static string header = string.Empty;

	private static string rightsHeader = string.Empty;

	private static string rights = string.Empty;

	private static string editRights = string.Empty;

	private static string takeWorldKey = string.Empty;

	private static string open = string.Empty;

	private static string closed = string.Empty;

	private static string punchingAllowedTextValue = string.Empty;

	private static string punchingNotAllowedTextValue = string.Empty;

	private static string positive = string.Empty;

	private static string negative = string.Empty;

	private bool collectState = true;

	private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;

	private static Vector3 visibleScale = Vector3.one;

	/// <summary>
	/// Pending open value written to the lock on Accept; reset from the lock on each refresh.
	/// </summary>
	private bool openToggleState;

	/// <summary>
	/// Starts true, but DoVisualRefresh overwrites it before it is shown.
	/// </summary>
	private bool punchingAllowedToggleState = true;

	private bool pvpState;

	/// <summary>
	/// Static, so all instances share it; set by SetItemLockWorldUIValues and set to null whenever
	/// the popup closes through Accept or CloseByNegative.
	/// </summary>
	private static ILockWorld currentLockWorldData = null;

	/// <summary>
	/// Kept so the forced animation path can stop a tween that is still running.
	/// </summary>
	private ITween<Vector3> itemLockWorldUITween;

	private float basicScaleFactor;

	/// <summary>
	/// Not cleared on close; Update and the sprite animation calls keep using the last value.
	/// </summary>
	private static BasicTypes.Vector2i currentMapPoint;
}
