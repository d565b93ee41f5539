/*
 * Edits the open state of a battle barrier world item. A static setter stores the item, its map
 * point and its block type, and DoVisualRefresh copies the item's open flag into a local toggle.
 * The toggle button flips only that local copy while updating the toggle sprite and info text.
 * Accept closes the menu, checks the player's right to modify the item, writes the choice and
 * sends a world item update. Cancel, back and the per-frame check in Update close the menu without
 * writing anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BasicTypes;
using UnityEngine;
using Prime31.ZestKit;
using UnityEngine.UI;
using TMPro;

public class ItemBattleBarrierUI : BaseMenuUI
{
    private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
    private static Vector3 visibleScale = Vector3.one;

    private Button battleBarrierOpenStateButton;
    private TextMeshProUGUI topicText;
    private TextMeshProUGUI bodyText;
    private TextMeshProUGUI isLockedText;
    private TextMeshProUGUI positiveText;
    private TextMeshProUGUI negativeText;

    //primarily for sending to the server
    private static IBattleBarrier currentBattleBarrierData = null;
    /// <summary>
    /// This default is used until SetItemBattleBarrierUIValues receives a non-null barrier; it is
    /// never reset on close, so the header keeps the last barrier's type.
    /// </summary>
    private static World.BlockType thisMenuBlockType = World.BlockType.BattleBarrierBasic;
    private static Vector2i currentMapPoint;

    // TweenList
    private ITween<Vector3> itemBattleBarrierUITween;

    //to get and establish the isOpen toggle
    private bool isOpenToggleState;

    //hold the base scaleFactor...
    private float basicScaleFactor;

    /// <summary>
    /// Checked every frame while active, so the menu closes on its own once the check for this map
    /// point returns true.
    /// </summary>
    void Update()
    {
        if (ShouldCloseMenuByPlayerValues(currentMapPoint))
        {
            CloseByNegative();
        }
    }

    protected override void FindOwnComponents()
    {
        battleBarrierOpenStateButton = FindComponent<Button>("OpenToggleButton");
        topicText = FindComponent<TextMeshProUGUI>("HeaderText");
        bodyText = FindComponent<TextMeshProUGUI>("BodyText");
        isLockedText = FindComponent<TextMeshProUGUI>("OpenText");
        positiveText = FindComponent<TextMeshProUGUI>("PositiveText");
        negativeText = FindComponent<TextMeshProUGUI>("NegativeText");
    }

    /// <summary>
    /// The Accept and Cancel labels are set once here rather than on each refresh.
    /// </summary>
    protected override void SetupMenu(int width, int height)
    {
        basicScaleFactor = BaseMenuUI.globalScaleFactor;
        visibleScale = new Vector3(basicScaleFactor, basicScaleFactor, 1f);

        positiveText.text = TextManager.GetText("Accept");
        negativeText.text = TextManager.GetText("Cancel");
    }

    /// <summary>
    /// Starts at the hidden scale so the show tween grows from it; when no barrier is stored, the
    /// toggle keeps whatever state it had before.
    /// </summary>
    public override void DoVisualRefresh()
    {
        transform.localScale = hiddenScale;

        topicText.text = TextManager.GetBlockTypeName(thisMenuBlockType);
        bodyText.text = TextManager.GetBlockTypeName(thisMenuBlockType) + " state is:";

        if (currentBattleBarrierData != null)
        {
            isOpenToggleState = currentBattleBarrierData.GetIsOpen();
            ChangeToggleState();
        }
    }

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        yield return null;

        Action<ITween<Vector3>> hidden = (ITween<Vector3> tween) =>
        {
            ItemBattleBarrierUI thisMenu = (ItemBattleBarrierUI)tween.context;
            thisMenu.HideCompleted();
        };
        ItemBattleBarrierUIAnimation(hiddenScale, MenuTweenState.Hidden, false, hidden);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;

        Action<ITween<Vector3>> shown = (ITween<Vector3> tween) =>
        {
            ItemBattleBarrierUI thisMenu = (ItemBattleBarrierUI)tween.context;
            thisMenu.ShowCompleted();
        };
        // Only the show animation honours doInstant; hiding always tweens.
        ItemBattleBarrierUIAnimation(visibleScale, MenuTweenState.Visible, doInstant, shown);
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    /// <summary>
    /// The forced path sets the final state and scale at once and stops any earlier tween, so no
    /// completion handler runs; otherwise the state stays Tweening until the handler sets it.
    /// </summary>
    private void ItemBattleBarrierUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
    {
        if (forced)
        {
            tweenState = newState;

            if (itemBattleBarrierUITween != null)
            {
                itemBattleBarrierUITween.stop(true, false);
            }

            transform.localScale = newLocalScale;
        }
        else
        {
            tweenState = MenuTweenState.Tweening;
            itemBattleBarrierUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
            itemBattleBarrierUITween.start();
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

    /// <summary>
    /// A null wib leaves the data null and the block type unchanged; a non-null item that does not
    /// implement IBattleBarrier makes the cast throw InvalidCastException.
    /// </summary>
    public static void SetItemBattleBarrierUIValues(WorldItemBase wib, Vector2i mapPoint, System.Action doAfterPositive)
    {
        currentBattleBarrierData = (IBattleBarrier)wib;
        currentMapPoint = mapPoint;

        if (currentBattleBarrierData != null)
        {
            thisMenuBlockType = wib.blockType;
        }
    }

    private void ClosePopup()
    {
        ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemBattleBarrierUI));
    }

    private void ModifyInfoText(bool isOpen)
    {
        //only modify infoTextValues
        bool isBattleOn = ControllerHelper.worldController.world.IsBattleOn(currentMapPoint);

        // Shows "Open during Battle" when the chosen state matches whether a battle is on at the
        // point, meaning open with a battle on or closed with none; open with no battle gives
        // "Closed during Battle".
        if ((isOpen && isBattleOn) || !isOpen && !isBattleOn)
        {
            isLockedText.text = TextManager.GetText("Open during Battle");
        }
        else
        {
            isLockedText.text = TextManager.GetText("Closed during Battle");
        }
    }

    //used to change the toggles visuals and info text 
    private void ChangeToggleState()
    {
        ModifyInfoText(isOpenToggleState);
        SetOpenToggleToState(isOpenToggleState);
    }

    private void SetOpenToggleToState(bool onState)
    {
        battleBarrierOpenStateButton.GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetToggleIcon(onState);
    }

    public void PositiveButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();
        // The menu closes before the rights check, so a refused change still closes the dialog
        // with nothing sent.
        ClosePopup();

        if (!(ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyItemData(currentMapPoint, StaticPlayer.playerData)))
        {
            ClearStaticDataAfterButtonPress();
            return;
        }

        if (currentBattleBarrierData != null)
        {
            currentBattleBarrierData.SetIsOpen(isOpenToggleState);
       
            // The animation flag is set to the inverse of the open choice only around the send
            // call and then restored, so the local item keeps its earlier flag.
            var tempAnimVal = ((WorldItemBase)currentBattleBarrierData).isAnimationOn;
            //to prevent animations of wrong states, to prevent crash bug on server and clients since server world keeps animation state..
            if (isOpenToggleState)
            {
                ((WorldItemBase)currentBattleBarrierData).isAnimationOn = false;
            }
            else
            {
                ((WorldItemBase)currentBattleBarrierData).isAnimationOn = true;
            }

            OutgoingMessages.SendWorldItemUpdateMessage(currentMapPoint, (WorldItemBase)currentBattleBarrierData, PlayerTool.WrenchTool);
            ((WorldItemBase)currentBattleBarrierData).isAnimationOn = tempAnimVal;

            ClearStaticDataAfterButtonPress();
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

    /// <summary>
    /// Only the item reference is cleared; the map point and block type keep their last values.
    /// </summary>
    private void ClearStaticDataAfterButtonPress()
    {
        currentBattleBarrierData = null;
    }

    public void ToggleButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();
        // Flips only the local copy; the item itself changes only on Accept.
        isOpenToggleState = !isOpenToggleState;
        ChangeToggleState();
    }

    public override void HardwareBackButtonPressed()
    {
        NegativeButtonClicked();
    }
}
