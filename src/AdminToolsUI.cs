/*
 * Drives the admin tools panel: four toggles (door rights, edit world, lock world, can be
 * summoned) plus buttons that open the kick, warn, world ban, game ban, kill and summon popups.
 * Each toggle click flips a flag, sends the matching outgoing message, and redraws its icon and
 * enabled/disabled label through its Swap...ButtonToOnOrOff helper. Edit world, door rights and
 * summon read their current state from StaticPlayer.playerData, while lock world reads it back
 * from its own label text. SetupMenu resets all four toggles, and showing or hiding is a scale
 * tween that deactivates the object once hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.Networking;
using Prime31.ZestKit;
using TMPro;

public class AdminToolsUI : BaseMenuUI
{
#region handled Variables

    private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
    private ITween<Vector3> adminToolsMenuUITween;

    private UISpriteStorage uiSpriteStorage;

    private Button doorRightsButton;
    private RectTransform checkBoxDoorRights;
    private TextMeshProUGUI textDoorRights;

    private Button editWorldButton;
    private RectTransform checkBoxEditWorld;
    private TextMeshProUGUI textEditWorld;

    private Button lockWorldButton;
    private RectTransform checkBoxLockWorld;
    private TextMeshProUGUI textLockWorld;

    private Button canBeSummonedButton;
    private RectTransform checkBoxCanBeSummoned;
    private TextMeshProUGUI textCanBeSummoned;

    private TextMeshProUGUI adminNameText;

    /// <summary>
    /// Overwritten in SetupMenu with the global menu scale factor.
    /// </summary>
    Vector3 visibleScale = new Vector3(0.4f, 0.4f, 0.4f);
#endregion

#region Overwritten and Inherited Methods
    /// <summary>
    /// Only resets the scale to hidden, so the show tween grows the panel from there.
    /// </summary>
    public override void DoVisualRefresh()
    {
        transform.localScale = hiddenScale;
    }
    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    protected override void FindOwnComponents()
    {
        // Every lookup is a path under MoreTab; the toggle widgets sit inside its scroll content.
        adminNameText = FindComponent<TextMeshProUGUI>("MoreTab/AdminNameText");
        uiSpriteStorage = ControllerHelper.uiSpriteStorage;

        doorRightsButton = FindComponent<Button>("MoreTab/Viewport/Content/ButtonDoorRights");
        checkBoxDoorRights = FindComponent<RectTransform>("MoreTab/Viewport/Content/CheckBoxDoorRights");
        textDoorRights = FindComponent<TextMeshProUGUI>("MoreTab/Viewport/Content/TextDoorRights");

        editWorldButton = FindComponent<Button>("MoreTab/Viewport/Content/ButtonEditWorld");
        checkBoxEditWorld = FindComponent<RectTransform>("MoreTab/Viewport/Content/CheckBoxEditWorld");
        textEditWorld = FindComponent<TextMeshProUGUI>("MoreTab/Viewport/Content/TextEditWorld");

        lockWorldButton = FindComponent<Button>("MoreTab/Viewport/Content/ButtonLockWorld");
        checkBoxLockWorld = FindComponent<RectTransform>("MoreTab/Viewport/Content/CheckBoxLockWorld");
        textLockWorld = FindComponent<TextMeshProUGUI>("MoreTab/Viewport/Content/TextLockWorld");

        canBeSummonedButton = FindComponent<Button>("MoreTab/Viewport/Content/ButtonCanBeSummoned");
        checkBoxCanBeSummoned = FindComponent<RectTransform>("MoreTab/Viewport/Content/CheckBoxCanBeSummoned");
        textCanBeSummoned = FindComponent<TextMeshProUGUI>("MoreTab/Viewport/Content/TextCanBeSummoned");

    }

    protected override void SetupMenu(int width, int height)
    {
        visibleScale = new Vector3(globalScaleFactorForMenus, globalScaleFactorForMenus, 1.0f);

        transform.localScale = hiddenScale;

        // The player's name is passed through TextManager.GetText like the other UI text.
        adminNameText.text = TextManager.GetText(StaticPlayer.playerName);

        //set all admin specifc rights to false and all mod rights to what they are hardcoded to be
        SwapEditWorldButtonToOnOrOff(false);
        SwapLockWorldButtonToOnOrOff(false);
        // Summon starts on, matching the flag written into playerData below. The other three start
        // off, but only their labels and icons are reset here, not playerData.
        SwapCanBeSummonedButtonToOnOrOff(true);
        SwapDoorRightsButtonToOnOrOff(false);

        //just update the player data
        StaticPlayer.playerData.SetAdminWantsToToBeSummoned(true);
    }

#endregion

#region Button Callbacks and Results

    public override void HardwareBackButtonPressed()
    {
        // Acts only when this panel is the top-most menu, so the back key doesn't close it from
        // underneath an open popup.
        if (ControllerHelper.rootUI.GetTopMostMenuItem() != typeof(AdminToolsUI))
        {
            return;
        }

        Close();
    }
    public void Close()
    {
        ControllerHelper.audioManager.PlayButtonClick();
        // Replaces this panel with the options menu instead of just toggling it off.
        ControllerHelper.rootUI.SwapToMenu(typeof(AdminToolsUI), typeof(OptionsMenuUI), false);
    }
    public void LockWorldButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();

        // The current state comes from the label, not from player data: it counts as on when the
        // label equals the localized 'enabled'. For example, a label reading 'enabled' sends
        // UnlockWorld and redraws the toggle as disabled.
        bool enabled = false;
        if (textLockWorld.text == TextManager.GetText("enabled"))
        {
            enabled = true;
        }

        if (enabled)
        {
            OutgoingMessages.UnlockWorld();
        }
        else
        {
            OutgoingMessages.LockWorld();
        }

        // Redraws with the flipped state, and that label is what the next click reads.
        SwapLockWorldButtonToOnOrOff(!enabled);
    }
    /// <summary>
    /// Sets the checkbox sprite, only when sprite storage was found, and always sets the label
    /// text; the label doubles as the lock state read by LockWorldButtonClicked.
    /// </summary>
    private void SwapLockWorldButtonToOnOrOff(bool isOn)
    {
        //swap the icon to the right one
        if (uiSpriteStorage != null)
        {
            checkBoxLockWorld.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(isOn);
        }

        string text = TextManager.GetText("enabled");
        if (!isOn)
        {
            text = TextManager.GetText("disabled");
        }
        textLockWorld.text = text;
    }

    public void EditWorldButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();

        // Flips the flag in player data, sends the new value, then redraws. Player data is what
        // the next click reads.
        bool editWorld = StaticPlayer.playerData.DoesAdminWantToEditWorld();
        StaticPlayer.playerData.SetAdminWantsToEditWorld(!editWorld);

        OutgoingMessages.SetEditWorldByAdmin(!editWorld);
        SwapEditWorldButtonToOnOrOff(!editWorld);
    }
    private void SwapEditWorldButtonToOnOrOff(bool isOn)
    {
        //swap the icon to the right one
        if (uiSpriteStorage != null)
        {
            checkBoxEditWorld.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(isOn);
        }

        string text = TextManager.GetText("enabled");
        if (!isOn)
        {
            text = TextManager.GetText("disabled");
        }
        textEditWorld.text = text;
    }

    public void DoorRightsButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();

        // Same flip as edit world, plus a call asking the world controller to re-check doors
        // against the new right.
        bool edit = StaticPlayer.playerData.DoesAdminWantToGoThroughDoors();
        StaticPlayer.playerData.SetAdminWantsToGoThroughDoors(!edit);

        OutgoingMessages.SetGoThroughDoorsByAdmin(!edit);
        ControllerHelper.worldController.CheckDoorsWhenSomethingIsChanged();

        SwapDoorRightsButtonToOnOrOff(!edit);
    }
    private void SwapDoorRightsButtonToOnOrOff(bool isOn)
    {
        //swap the icon to the right one
        if (uiSpriteStorage != null)
        {
            checkBoxDoorRights.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(isOn);
        }

        string text = TextManager.GetText("enabled");
        if (!isOn)
        {
            text = TextManager.GetText("disabled");
        }
        textDoorRights.text = text;
    }

    public void CanBeSummonedButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();

        // Reads and writes the flag through playerData, which SetupMenu set to true.
        bool summon = StaticPlayer.playerData.DoesAdminWantToBeSummoned();
        StaticPlayer.playerData.SetAdminWantsToToBeSummoned(!summon);

        OutgoingMessages.SetAdminWantsToBeSummoned(!summon);
        SwapCanBeSummonedButtonToOnOrOff(!summon);
    }
    private void SwapCanBeSummonedButtonToOnOrOff(bool isOn)
    {
        //swap the icon to the right one
        if (uiSpriteStorage != null)
        {
            checkBoxCanBeSummoned.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(isOn);
        }

        string text = TextManager.GetText("enabled");
        if (!isOn)
        {
            text = TextManager.GetText("disabled");
        }
        textCanBeSummoned.text = text;
    }

    public void KickPlayerButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        // OnOrOffMenu toggles the kick popup; the five buttons below do the same for their own
        // popups.
        ControllerHelper.rootUI.OnOrOffMenu(typeof(AdminToolsKickPlayerUI));
    }
    public void WarnPlayerButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        ControllerHelper.rootUI.OnOrOffMenu(typeof(AdminToolsWarnPlayerUI));
    }

    //used for local world Ban
    public void BanPlayerFromWorldButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        ControllerHelper.rootUI.OnOrOffMenu(typeof(AdminToolsBanPlayerFromWorldUI));
    }


    //used for global Ban
    public void BanPlayerFromGameButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        ControllerHelper.rootUI.OnOrOffMenu(typeof(AdminToolsBanPlayerFromGameUI));
    }
    public void KillPlayerButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        ControllerHelper.rootUI.OnOrOffMenu(typeof(AdminToolsKillPlayerUI));
    }
    public void SummonPlayerButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        ControllerHelper.rootUI.OnOrOffMenu(typeof(AdminToolsSummonPlayerUI));
    }
#endregion

#region Tweening

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        // Waits one frame before starting the tween.
        yield return null;
        Action<ITween<Vector3>> animDone = (tween) =>
        {
            // You need to cast context to proper component in order to access all of it's features.
            AdminToolsUI self = (AdminToolsUI)tween.context;
            self.HideCompleted();
        };
        // Passes false for forced, so hiding tweens whatever doInstant is.
        AdminToolsAnimationSetup(hiddenScale, MenuTweenState.Hidden, false, animDone);
    }
    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;

        // Deactivated only once the shrink tween has completed.
        gameObject.SetActive(false);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;
        Action<ITween<Vector3>> animDone = (tween) =>
        {
            // You need to cast context to proper component in order to access all of it's features.
            AdminToolsUI self = (AdminToolsUI)tween.context;
            self.ShowCompleted();
        };
        AdminToolsAnimationSetup(visibleScale, MenuTweenState.Visible, false, animDone);
    }
    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    //used for the AdminTools
    private void AdminToolsAnimationSetup(Vector3 newLocalScale, MenuTweenState newState,
                                     bool forced, Action<ITween<Vector3>> doAfterTween)
    {
        // Shared by show and hide. When forced, it stops any running tween and sets the scale and
        // state at once, without calling doAfterTween. Otherwise the state stays Tweening until
        // the completion handler sets the final one.
        if (forced)
        {
            //just set it
            tweenState = newState;
            if (adminToolsMenuUITween != null)
            {
                adminToolsMenuUITween.stop(true);
            }
            transform.localScale = newLocalScale;
        }
        else
        {
            //start a tween to the new location
            tweenState = MenuTweenState.Tweening;
            adminToolsMenuUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements)
                .setContext(this)
                .setCompletionHandler(doAfterTween);

            adminToolsMenuUITween.start();
        }
    }
#endregion
}
