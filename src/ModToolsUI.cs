/*
 * Drives the moderator tools panel: one lock-world toggle, plus buttons that open the same kick,
 * warn, world ban, game ban, kill and summon popups that AdminToolsUI opens. The lock state lives
 * only in the toggle's label. LockWorldButtonClicked reads that label to choose between unlocking
 * and locking the world, and SetupMenu resets it to disabled. Showing and hiding are scale tweens,
 * and the object is deactivated once the hide tween completes.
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

public class ModToolsUI : BaseMenuUI
{
#region handled Variables

    private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
    private ITween<Vector3> modToolsMenuUITween;

    private UISpriteStorage uiSpriteStorage;

    private Button lockWorldButton;
    private RectTransform checkBoxLockWorld;
    private TextMeshProUGUI textLockWorld;

    private TextMeshProUGUI modNameText;

    /// <summary>
    /// Overwritten in SetupMenu with the global menu scale factor.
    /// </summary>
    Vector3 visibleScale = new Vector3(0.4f, 0.4f, 0.4f);
#endregion

#region Overwritten and Inherited Methods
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
        modNameText = FindComponent<TextMeshProUGUI>("MoreTab/ModNameText");
        uiSpriteStorage = ControllerHelper.uiSpriteStorage;

        lockWorldButton = FindComponent<Button>("MoreTab/ButtonLockWorld");
        checkBoxLockWorld = FindComponent<RectTransform>("MoreTab/CheckBoxLockWorld");
        textLockWorld = FindComponent<TextMeshProUGUI>("MoreTab/TextLockWorld");
    }

    protected override void SetupMenu(int width, int height)
    {
        visibleScale = new Vector3(globalScaleFactorForMenus, globalScaleFactorForMenus, 1.0f);

        transform.localScale = hiddenScale;

        modNameText.text = TextManager.GetText(StaticPlayer.playerName);

        // Starts the toggle at disabled; from then on the label itself holds the state.
        SwapLockWorldButtonToOnOrOff(false);
    }

#endregion

#region Button Callbacks and Results

    public override void HardwareBackButtonPressed()
    {
        // Acts only when this panel is the top-most menu, so the back key doesn't close it from
        // underneath an open popup.
        if (ControllerHelper.rootUI.GetTopMostMenuItem() != typeof(ModToolsUI))
        {
            return;
        }

        Close();
    }
    public void Close()
    {
        ControllerHelper.audioManager.PlayButtonClick();
        // Swaps back to the options menu.
        ControllerHelper.rootUI.SwapToMenu(typeof(ModToolsUI), typeof(OptionsMenuUI), false);
    }
    public void LockWorldButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();

        // Counts as on when the label equals the localized 'enabled'. For example, a label reading
        // 'disabled' sends LockWorld and redraws the toggle as enabled.
        bool enabled = false;
        if(textLockWorld.text == TextManager.GetText("enabled"))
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

        SwapLockWorldButtonToOnOrOff(!enabled);
    }
    /// <summary>
    /// The icon changes only when sprite storage was found; the label text is always set.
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

    public void KickPlayerButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        // Opens the admin kick popup, since moderators use the same popups as admins.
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
        // Waits one frame before tweening.
        yield return null;
        Action<ITween<Vector3>> animDone = (tween) =>
        {
            // You need to cast context to proper component in order to access all of it's features.
            ModToolsUI self = (ModToolsUI)tween.context;
            self.HideCompleted();
        };
        // Passes false for forced, so hiding always animates.
        ModToolsAnimationSetup(hiddenScale, MenuTweenState.Hidden, false, animDone);
    }
    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;

        // Deactivated only after the shrink tween finishes.
        gameObject.SetActive(false);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;
        Action<ITween<Vector3>> animDone = (tween) =>
        {
            // You need to cast context to proper component in order to access all of it's features.
            ModToolsUI self = (ModToolsUI)tween.context;
            self.ShowCompleted();
        };
        ModToolsAnimationSetup(visibleScale, MenuTweenState.Visible, false, animDone);
    }
    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    private void ModToolsAnimationSetup(Vector3 newLocalScale, MenuTweenState newState,
                                     bool forced, Action<ITween<Vector3>> doAfterTween)
    {
        // The forced path stops any running tween and sets the scale and state at once, without
        // the completion handler. The other path stays Tweening until the handler runs.
        if (forced)
        {
            //just set it
            tweenState = newState;
            if (modToolsMenuUITween != null)
            {
                modToolsMenuUITween.stop(true);
            }
            transform.localScale = newLocalScale;
        }
        else
        {
            //start a tween to the new location
            tweenState = MenuTweenState.Tweening;
            modToolsMenuUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements)
                .setContext(this)
                .setCompletionHandler(doAfterTween);

            modToolsMenuUITween.start();
        }
    }

#endregion
}
