/*
 * Edits whether a door is locked. SetItemDoorUIValues stores the door, its map point and a
 * callback in static fields. DoVisualRefresh copies the door's lock state into a local toggle;
 * ToggleButtonClicked flips that toggle, and the label and toggle icon follow it. Accept writes
 * the toggle to the door, runs the callback and sends a world item update. Cancel, the hardware
 * back button and the per-frame check in Update close the menu and drop the stored door. Show and
 * hide tween the menu's scale between a hidden and a visible value.
 */
using BasicTypes;
using Prime31.ZestKit;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemDoorUI : BaseMenuUI
{
    private Button positiveButton;

    private Button negativeButton;

    private Button doorLockStateButton;

    private TextMeshProUGUI topicText;

    private TextMeshProUGUI isLockedText;

    private TextMeshProUGUI positiveText;

    private TextMeshProUGUI negativeText;

    /// <summary>
    /// Written by SetupMenu from the size it is passed.
    /// </summary>
    private static int screenWidth = 0;

    private static int screenHeight = 0;

    private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;

    private static Vector3 visibleScale = Vector3.one;

    /// <summary>
    /// Any door implementing IDoor; PositiveButtonClicked also casts it to WorldItemBase.
    /// </summary>
    private static IDoor currentDoorData = null;

    private ITween<Vector3> itemDoorUITween;

    /// <summary>
    /// Pending lock state edited by the toggle; it is written to the door only on accept.
    /// </summary>
    private bool isLockedToggleState;

    private static Action positiveAction = null;

    /// <summary>
    /// ClearStaticDataAfterButtonPress does not reset this, so Update keeps checking the last
    /// door's point.
    /// </summary>
    private static Vector2i currentMapPoint;

    private float basicScaleFactor;

    /// <summary>
    /// Closes the menu as a cancel when ShouldCloseMenuByPlayerValues reports true for the stored
    /// point.
    /// </summary>
    private void Update()
    {
        if (ShouldCloseMenuByPlayerValues(currentMapPoint))
        {
            CloseByNegative();
        }
    }

    protected override void FindOwnComponents()
    {
        this.positiveButton = base.FindComponent<Button>("PositiveButton");
        this.negativeButton = base.FindComponent<Button>("NegativeButton");
        this.doorLockStateButton = base.FindComponent<Button>("OpenToggleButton");
        this.topicText = base.FindComponent<TextMeshProUGUI>("HeaderText");
        this.isLockedText = base.FindComponent<TextMeshProUGUI>("OpenText");
        this.positiveText = base.FindComponent<TextMeshProUGUI>("PositiveText");
        this.negativeText = base.FindComponent<TextMeshProUGUI>("NegativeText");
    }

    protected override void SetupMenu(int width, int height)
    {
        ItemDoorUI.screenWidth = width;
        ItemDoorUI.screenHeight = height;
        this.basicScaleFactor = BaseMenuUI.globalScaleFactor;
        // Target of the show tween; the hidden scale is fixed.
        ItemDoorUI.visibleScale = new Vector3(this.basicScaleFactor, this.basicScaleFactor, 1f);
        this.topicText.text = TextManager.GetText("Door Settings");
        this.positiveText.text = TextManager.GetText("Accept");
        this.negativeText.text = TextManager.GetText("Cancel");
    }

    public override void DoVisualRefresh()
    {
        // The menu starts hidden so the show tween grows from there. With no door set, the toggle
        // keeps its previous state and visuals.
        base.transform.localScale = ItemDoorUI.hiddenScale;
        if (ItemDoorUI.currentDoorData != null)
        {
            this.isLockedToggleState = ItemDoorUI.currentDoorData.GetIsLocked();
            this.ChangeToggleState();
        }
    }

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        yield return null;
        Action<ITween<Vector3>> hideCompletedAction = delegate (ITween<Vector3> tween)
        {
            ItemDoorUI itemDoorUI = (ItemDoorUI)tween.context;
            itemDoorUI.HideCompleted();
        };
        this.ItemDoorUIAnimation(ItemDoorUI.hiddenScale, MenuTweenState.Hidden, false, hideCompletedAction);
        yield break;
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;
        Action<ITween<Vector3>> showCompletedAction = delegate (ITween<Vector3> tween)
        {
            ItemDoorUI itemDoorUI = (ItemDoorUI)tween.context;
            itemDoorUI.ShowCompleted();
        };
        this.ItemDoorUIAnimation(ItemDoorUI.visibleScale, MenuTweenState.Visible, doInstant, showCompletedAction);
        yield break;
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    /// <summary>
    /// When forced, any stored tween is stopped and the state and scale are set at once. Otherwise
    /// the state stays Tweening until the completion handler runs.
    /// </summary>
    private void ItemDoorUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
    {
        if (forced)
        {
            this.tweenState = newState;
            if (this.itemDoorUITween != null)
            {
                this.itemDoorUITween.stop(true);
            }
            base.transform.localScale = newLocalScale;
            return;
        }
        this.tweenState = MenuTweenState.Tweening;
        this.itemDoorUITween = base.transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
        this.itemDoorUITween.start();
    }

    private void HideCompleted()
    {
        this.tweenState = MenuTweenState.Hidden;
        // Deactivating the object also stops Update's close check while the menu is hidden.
        base.gameObject.SetActive(false);
    }

    private void ShowCompleted()
    {
        this.tweenState = MenuTweenState.Visible;
    }

    /// <summary>
    /// Must be called before opening. wib must implement IDoor and derive from WorldItemBase for
    /// the casts here and in PositiveButtonClicked.
    /// </summary>
    public static void SetItemDoorUIValues(WorldItemBase wib, Vector2i mapPoint, Action doAfterPositive)
    {
        ItemDoorUI.currentDoorData = (IDoor)wib;
        ItemDoorUI.positiveAction = doAfterPositive;
        ItemDoorUI.currentMapPoint = mapPoint;
    }

    private void ClosePopup()
    {
        ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemDoorUI));
    }

    private void ModifyInfoText(bool isLocked)
    {
        if (isLocked)
        {
            this.isLockedText.text = TextManager.GetText("Only you can use this door");
            return;
        }
        this.isLockedText.text = TextManager.GetText("Anyone can use this door");
    }

    private void ChangeToggleState()
    {
        this.ModifyInfoText(this.isLockedToggleState);
        this.SetOpenToggleToState(this.isLockedToggleState);
    }

    private void SetOpenToggleToState(bool onState)
    {
        // The icon is requested with the inverse of the lock state.
        this.doorLockStateButton.GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetToggleIcon(!onState);
    }

    public void PositiveButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        // The menu closes before rights are checked, so a denied change still closes it without
        // saving.
        ClosePopup();
        if (!ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyItemData(ItemDoorUI.currentMapPoint, StaticPlayer.playerData))
        {
            this.ClearStaticDataAfterButtonPress();
            return;
        }
        if (ItemDoorUI.currentDoorData != null)
        {
            ItemDoorUI.currentDoorData.SetIsLocked(this.isLockedToggleState);
            ItemDoorUI.positiveAction();
            WorldItemBase doorItem = (WorldItemBase)ItemDoorUI.currentDoorData;
            // The door's animation flag is set only for the outgoing message: true for sci-fi
            // doors and false otherwise. It is restored after sending, so the local item keeps its
            // own value.
            bool isAnimationOn = doorItem.isAnimationOn;
            if (ConfigData.IsScifiDoor(doorItem.blockType))
            {
                doorItem.isAnimationOn = true;
            }
            else
            {
                doorItem.isAnimationOn = false;
            }
            OutgoingMessages.SendWorldItemUpdateMessage(ItemDoorUI.currentMapPoint, doorItem, PlayerTool.WrenchTool);
            doorItem.isAnimationOn = isAnimationOn;
            this.ClearStaticDataAfterButtonPress();
        }
    }

    public void NegativeButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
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
        ItemDoorUI.currentDoorData = null;
        ItemDoorUI.positiveAction = null;
    }

    public void ToggleButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        // Only the pending state changes here; the door itself is untouched until accept.
        this.isLockedToggleState = !this.isLockedToggleState;
        this.ChangeToggleState();
    }

    /// <summary>
    /// The back button acts like Cancel, including the press check.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        NegativeButtonClicked();
    }
}
