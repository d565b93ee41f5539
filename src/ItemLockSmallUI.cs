/*
 * Runs a popup for editing a small lock placed in the world: open or closed, whether empty area is
 * ignored, and access to the rights editor. Callers set the block type, map point and lock object
 * through SetItemLockSmallUIValues before the menu opens. DoVisualRefresh fills the localized
 * texts and copies the lock's flags into the toggle fields. The toggle buttons change only those
 * fields and their labels. Accept writes them back when the local player owns the lock, updates
 * the sprite animation and lock area, and sends a world item update. Update closes the popup every
 * frame that ShouldCloseMenuByPlayerValues holds for the lock's map point.
 */
using BasicTypes;
using Prime31.ZestKit;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemLockSmallUI : BaseMenuUI
{
    #region Private Properties

    /// <summary>
    /// Localized templates filled in SetupMenu. header and rights contain a {0} placeholder that
    /// string.Format fills.
    /// </summary>
    private static string header = string.Empty;
    private static string rightsHeader = string.Empty;
    private static string rights = string.Empty;
    private static string editRights = string.Empty;
    private static string open = string.Empty;
    private static string closed = string.Empty;
    private static string ignoreEmpty = string.Empty;
    private static string doNotIgnoreEmpty = string.Empty;
    private static string positive = string.Empty;
    private static string negative = string.Empty;

    private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
    private static Vector3 visibleScale = Vector3.one;

    /// <summary>
    /// Static selection data set by SetItemLockSmallUIValues and read by the refresh and the button
    /// handlers.
    /// </summary>
    private static World.BlockType currentBlockType;
    private static Vector2i currentMapPoint;
    
    private static ILockSmall currentLockData = null;

    private Button positiveButton;
    private Button negativeButton;
    private Button openToggleButton;
    private Button ignoreEmptyToggleButton;
    private TextMeshProUGUI headerText;
    private TextMeshProUGUI rightsHeaderText;
    private TextMeshProUGUI rightsText;
    private TextMeshProUGUI editRightsText;
    private TextMeshProUGUI openText;
    private TextMeshProUGUI ignoreEmptyText;
    private TextMeshProUGUI positiveText;
    private TextMeshProUGUI negativeText;
    private bool openToggleState;
    private bool ignoreEmptyToggleState;
    /// <summary>
    /// A snapshot of the ignore-empty flag taken at refresh. Accept rebuilds the lock area only
    /// when the chosen value differs from it.
    /// </summary>
    private bool originalIgnoreEmptyToggleState;

    private ITween<Vector3> itemLockSmallUITween;

    private float basicScaleFactor;

    #endregion

    private void Update()
    {
        // Checked every frame while the popup is active; when it holds, the popup closes as if
        // cancelled.
        if (ShouldCloseMenuByPlayerValues(ItemLockSmallUI.currentMapPoint))
        {
            CloseByNegative();
        }
    }

    protected override void FindOwnComponents()
    {
        positiveButton = FindComponent<Button>("PositiveButtonX");
        negativeButton = FindComponent<Button>("NegativeButtonX");
        headerText = FindComponent<TextMeshProUGUI>("HeaderText");
        rightsHeaderText = FindComponent<TextMeshProUGUI>("RightsHeaderText");
        rightsText = FindComponent<TextMeshProUGUI>("RightsText");
        editRightsText = FindComponent<TextMeshProUGUI>("EditRightsText");
        openText = FindComponent<TextMeshProUGUI>("OpenText");
        ignoreEmptyText = FindComponent<TextMeshProUGUI>("IgnoreEmptyText");
        positiveText = FindComponent<TextMeshProUGUI>("PositiveText");
        negativeText = FindComponent<TextMeshProUGUI>("NegativeText");
        openToggleButton = FindComponent<Button>("OpenToggleButton");
        ignoreEmptyToggleButton = FindComponent<Button>("IgnoreEmptyToggleButton");
    }

    protected override void SetupMenu(int width, int height)
    {
        basicScaleFactor = globalScaleFactor;
        visibleScale = new Vector3(basicScaleFactor, basicScaleFactor, 1f);

        header = TextManager.GetText("Edit {0}");
        rightsHeader = TextManager.GetText("Rights to this Lock:");
        rights = TextManager.GetText("You and {0} other players.");
        editRights = TextManager.GetText("Edit Rights");
        open = TextManager.GetText("Open, anyone can build");
        closed = TextManager.GetText("Closed, only you can build");
        ignoreEmpty = TextManager.GetText("Ignore empty area");
        doNotIgnoreEmpty = TextManager.GetText("Do not ignore empty area");
        positive = TextManager.GetText("Accept");
        negative = TextManager.GetText("Cancel");
    }

    public override void DoVisualRefresh()
    {
        transform.localScale = ItemLockSmallUI.hiddenScale;

        // With the template "Edit {0}", this gives "Edit " followed by the block's localized name.
        headerText.text = string.Format(ItemLockSmallUI.header, TextManager.GetBlockTypeName(ItemLockSmallUI.currentBlockType));

        // With no lock data, rightsText keeps whatever text it had before.
        if (currentLockData != null)
        {
            // The number of players with access fills {0}, giving "You and 3 other players." for a
            // count of 3.
            rightsText.text = string.Format(ItemLockSmallUI.rights, currentLockData.GetPlayersWhoHaveAccessToLock().Count);
        }

        rightsHeaderText.text = ItemLockSmallUI.rightsHeader;
        editRightsText.text = ItemLockSmallUI.editRights;
        positiveText.text = ItemLockSmallUI.positive;
        negativeText.text = ItemLockSmallUI.negative;

        if (currentLockData != null)
        {
            if (currentLockData.GetIsOpen())
            {
                openText.text = ItemLockSmallUI.open;
            }
            else
            {
                openText.text = ItemLockSmallUI.closed;
            }

            // The toggle fields start from the lock's current flags, and both are false when there
            // is no lock.
            openToggleState = currentLockData.GetIsOpen();

            if (currentLockData.GetIgnoreEmptyArea())
            {
                ignoreEmptyText.text = ItemLockSmallUI.ignoreEmpty;
            }
            else
            {
                ignoreEmptyText.text = ItemLockSmallUI.doNotIgnoreEmpty;
            }

            ignoreEmptyToggleState = currentLockData.GetIgnoreEmptyArea();
        }
        else
        {
            openToggleState = false;
            ignoreEmptyToggleState = false;
        }

        // Taken after the branch so the snapshot matches the value the toggle starts with.
        originalIgnoreEmptyToggleState = ignoreEmptyToggleState;

        SetOpenToggleToState(openToggleState);
        SetIgnoreEmptyToggleToState(ignoreEmptyToggleState);
    }

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        yield return null;

        Action<ITween<Vector3>> doAfterTween = (tween) =>
        {
            ItemLockSmallUI instanceContext = (ItemLockSmallUI)tween.context;
            instanceContext.HideCompleted();
            return;
        };

        ItemLockSmallUIAnimation(hiddenScale, MenuTweenState.Hidden, false, doAfterTween);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;

        Action<ITween<Vector3>> doAfterTween = (tween) =>
        {
            ItemLockSmallUI instanceContext = (ItemLockSmallUI)tween.context;
            instanceContext.ShowCompleted();
            return;
        };

        // Unlike hiding, showing passes doInstant as forced. An instant show jumps to the visible
        // scale and sets Visible directly, without the completion handler.
        ItemLockSmallUIAnimation(visibleScale, MenuTweenState.Visible, doInstant, doAfterTween);
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    /// <summary>
    /// When forced, the state is set at once, any running tween is stopped and the scale jumps.
    /// Otherwise the state stays Tweening until the handler runs.
    /// </summary>
    private void ItemLockSmallUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
    {
        if (forced)
        {
            tweenState = newState;

            if (itemLockSmallUITween != null)
                itemLockSmallUITween.stop(true);

            transform.localScale = newLocalScale;
        }
        else
        {
            tweenState = MenuTweenState.Tweening;

            itemLockSmallUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
            itemLockSmallUITween.start();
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
    /// The cast requires wib to implement ILockSmall or to be null. With null, currentBlockType
    /// keeps its previous value and currentLockData becomes null.
    /// </summary>
    public static void SetItemLockSmallUIValues(WorldItemBase wib, Vector2i mapPoint)
    {
        if (wib != null)
        {
            currentBlockType = wib.blockType;
        }

        currentMapPoint = mapPoint;
        currentLockData = (ILockSmall)wib;
    }

    private void ClosePopup()
    {
        ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemLockSmallUI));
    }

    /// <summary>
    /// The toggle sprite changes only when the UI sprite storage exists; otherwise just the state
    /// and label change.
    /// </summary>
    private void SetOpenToggleToState(bool onState)
    {
        if (ControllerHelper.uiSpriteStorage != null)
        {
            openToggleButton.GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetToggleIcon(onState);
        }
    }

    private void SetIgnoreEmptyToggleToState(bool onState)
    {
        if (ControllerHelper.uiSpriteStorage != null)
        {
            ignoreEmptyToggleButton.GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetToggleIcon(onState);
        }
    }

    private void UpdateMenuStateAfterLockRightsChange()
    {
        // Runs as the callback handed to LockRightsUI, refreshing the player count after rights
        // are edited there.
        rightsText.text = String.Format(ItemLockSmallUI.rights, currentLockData.GetPlayersWhoHaveAccessToLock().Count);
    }

    private bool ShouldPreventAdmin()
    {
        // Blocks an admin who does not own the lock. A non-admin always passes this check, and
        // ownership is checked again in Accept.
        if (StaticPlayer.playerData.IsPlayerCurrentlyAdmin() && !currentLockData.GetPlayerWhoOwnsLockId().Equals(StaticPlayer.playerData.playerId))
        {
            return true;
        }

        return false;
    }

    public void PositiveButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

        if (ShouldPreventAdmin())
        {
            // A blocked admin gets a NoRights notification and the popup stays open.
            ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.NoRights, transform);
            return;
        }

        // The popup closes before the changes are applied. The static fields stay valid until they
        // are cleared at the end.
        ClosePopup();

        // Changes are written only for the lock's owner. For anyone else the update message below
        // is still sent, with the lock unchanged.
        if (currentLockData != null && StaticPlayer.playerData.playerId.Equals(currentLockData.GetPlayerWhoOwnsLockId()))
        {
            currentLockData.SetIsOpen(openToggleState);

            // An open lock turns off its sprite animation and alternate sprite, and a closed lock
            // turns both on.
            if (currentLockData.GetIsOpen())
            {
                ControllerHelper.worldController.DeactivateSpriteAnimation(currentMapPoint);
                ((WorldItemBase)currentLockData).useAnotherSprite = false;
            }
            else
            {
                ControllerHelper.worldController.ActivateSpriteAnimation(currentMapPoint);
                ((WorldItemBase)currentLockData).useAnotherSprite = true;
            }

            currentLockData.SetIgnoreEmptyArea(ignoreEmptyToggleState);
            // Rebuilds the lock area only when the flag changed from the snapshot. It deactivates
            // the old area, releases the old points, computes new points using the new flag, then
            // activates the area again.
            if (originalIgnoreEmptyToggleState != currentLockData.GetIgnoreEmptyArea())
            {
                ControllerHelper.worldController.DeactivateLockEffectiveArea(ItemLockSmallUI.currentBlockType, ItemLockSmallUI.currentMapPoint);
                currentLockData.ReleaseLockMapPoints();
                currentLockData.SetLockMapPoints(ControllerHelper.worldController.world.GetNewLockMapPoints(ItemLockSmallUI.currentBlockType, ItemLockSmallUI.currentMapPoint,
                    currentLockData.GetIgnoreEmptyArea()));
                ControllerHelper.worldController.ActivateLockEffectiveArea(ItemLockSmallUI.currentMapPoint);
            }
        }

        // Sent whether or not the owner check passed.
        OutgoingMessages.SendWorldItemUpdateMessage(ItemLockSmallUI.currentMapPoint, (WorldItemBase)currentLockData, PlayerTool.WrenchTool);

        // Cleared last because every step above reads these static fields.
        ClearStaticDataAfterButtonPress();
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
        // Resets the block type to LockSmall and drops the lock reference. currentMapPoint keeps
        // its value.
        ItemLockSmallUI.currentBlockType = World.BlockType.LockSmall;
        currentLockData = null;
    }

    public void EditRightsButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();
        // Opens the rights editor on top of this popup without closing it. The callback refreshes
        // this popup's rights count afterwards.
        LockRightsUI.SetLockRightsUIValues(currentLockData, ItemLockSmallUI.currentBlockType, ItemLockSmallUI.currentMapPoint, () =>
        {
            UpdateMenuStateAfterLockRightsChange();
        }, this);
        System.Type itemType = typeof(LockRightsUI);
        ControllerHelper.rootUI.OnOrOffMenu(itemType);
    }

    public void OpenToggleButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

        if (ShouldPreventAdmin())
        {
            ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.NoRights, transform);
            return;
        }

        // Only the local field and label change; the lock itself is updated on Accept.
        openToggleState = !openToggleState;

        SetOpenToggleToState(openToggleState);

        if (openToggleState)
        {
            openText.text = ItemLockSmallUI.open;
        }
        else
        {
            openText.text = ItemLockSmallUI.closed;
        }
    }

    public void IgnoreEmptyToggleButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

        if (ShouldPreventAdmin())
        {
            ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.NoRights, transform);
            return;
        }

        ignoreEmptyToggleState = !ignoreEmptyToggleState;

        SetIgnoreEmptyToggleToState(ignoreEmptyToggleState);

        if (ignoreEmptyToggleState)
        {
            ignoreEmptyText.text = ItemLockSmallUI.ignoreEmpty;
        }
        else
        {
            ignoreEmptyText.text = ItemLockSmallUI.doNotIgnoreEmpty;
        }
    }

    public override void HardwareBackButtonPressed()
    {
        // A back press acts only when this popup is the topmost menu, so it does nothing while the
        // rights editor is open above it.
        if (ControllerHelper.rootUI.GetTopMostMenuItem() != typeof(ItemLockSmallUI))
        {
            return;
        }
        NegativeButtonClicked();
    }
}
