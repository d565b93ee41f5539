/*
 * Shows a banner for a battle kill or death: the other player's head with a dazed face, a kill or
 * death heading, and on a kill the gem and XP reward. The banner opens by tweening its width from
 * zero to maxWidth and closes after a two-second timer counted down in Update. While a menu other
 * than GameplayUI is on top, one pending kill is kept in waitingKill and shown once gameplay is on
 * top again, either from Update or when a hide finishes. Most of the fields used here come from
 * GameplayUISpecialNotification.
 */
using Prime31.ZestKit;
using System;
using UnityEngine;
using UnityEngine.UI;

public class BattleKillNotification : GameplayUISpecialNotification
{
    /// <summary>
    /// At most one pending kill; a newer one replaces an older one.
    /// </summary>
    private KillInfo waitingKill = null;

    private const string defaultMyKillText = "<#00DB1FFF>You Killed:</color>";
    private const string defaultmyDeathText = "<#FF1111FF>Killed by:</color>";

    protected sealed override void CustomSetup()
    {
        rewardContainer.gameObject.SetActive(true);
        textContainer.gameObject.SetActive(false);
    }
    void Update()
    {
        if (tweenState == MenuTweenState.Visible)
        {
            if (timer > 0)
            {
                timer -= Time.deltaTime;
                if (timer <= 0)
                {
                    Hide();
                    timer = 0;
                }
            }
        }
        else
        {
            if (waitingKill != null)
            {
                Type tmt = ControllerHelper.rootUI.GetTopMostMenuItem();
                if (tmt == typeof(GameplayUI) && tweenState == MenuTweenState.Hidden)
                {
                    Show(waitingKill);
                }
            }
        }
    }

    public void ShowWhenPossible(KillInfo newInfo, bool instant = false)
    {
        // An instant hide sets Hidden at once, so the new kill can show right away; an animated
        // hide leaves the state Tweening, so the kill waits and HideComplete shows it when the
        // shrink ends.
        if (tweenState != MenuTweenState.Hidden)
        {
            Hide(instant);
        }
        Type tmt = ControllerHelper.rootUI.GetTopMostMenuItem();
        if (tmt == typeof(GameplayUI) && tweenState == MenuTweenState.Hidden)
        {
            Show(newInfo, instant);
        }
        else
        {
            // In instant mode a kill that cannot be shown now is dropped, not queued.
            if (!instant)
                waitingKill = newInfo;
        }
    }

    public void Show(KillInfo info, bool instant = false)
    {
        if (tweenState == MenuTweenState.Visible || info == null || StaticPlayer.playerData == null)
        {
            return;
        }

        if (revealTween != null)
        {
            if (revealTween.isRunning())
            {
                revealTween.stop(true, false);
            }
            revealTween = null;
        }

        gameObject.SetActive(true);
        // A null otherPlayerData stands for the local player, so the local player's data is used
        // for the head image.
        bool IsOtherReallyMe = info.otherPlayerData == null;

        // The face index is saved and set to Dazed only for the head render, then restored, so the
        // change does not last past this call.
        int previousDefaultFace = IsOtherReallyMe ? StaticPlayer.playerData.defaultFaceAnimationIndex : info.otherPlayerData.defaultFaceAnimationIndex;
        if (info.myKill)
        {
            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.BattleKill);

            info.otherPlayerData.defaultFaceAnimationIndex = (int)PlayerRenderingForHeadImage.eFaceSheetIndex.Dazed;
            if (info.gemAmount > 0 || info.xpAmount > 0)
            {
                rewardContainer.gameObject.SetActive(true);
                // Both amounts use the base class's format string.
                gemsLabel.text = string.Format(defaultRewardAmountText, info.gemAmount);
                xpLabel.text = string.Format(defaultRewardAmountText, info.xpAmount);
            }
            else
            {
                rewardContainer.gameObject.SetActive(false);
            }
            iconBorder.sprite = ControllerHelper.uiSpriteStorage.GetInventoryButtonSpriteBasedOnBlockUsageType(new PlayerData.InventoryKey(World.BlockType.None, PlayerData.InventoryItemType.Helmet));
            topLabel.text = defaultMyKillText;
        }
        else
        {
            rewardContainer.gameObject.SetActive(false);
            iconBorder.sprite = ControllerHelper.uiSpriteStorage.GetInventoryButtonSpriteBasedOnBlockUsageType(new PlayerData.InventoryKey(World.BlockType.None, PlayerData.InventoryItemType.Sword));
            topLabel.text = defaultmyDeathText;
        }
        nameLabel.text = info.otherPlayer;
        if (!IsOtherReallyMe)
        {
            UpdateFaceSprite(info.otherPlayerData);
            info.otherPlayerData.defaultFaceAnimationIndex = previousDefaultFace;
        }
        else
        {
            StaticPlayer.playerData.defaultFaceAnimationIndex = (int)PlayerRenderingForHeadImage.eFaceSheetIndex.Dazed;
            UpdateFaceSprite(StaticPlayer.playerData);
            StaticPlayer.playerData.defaultFaceAnimationIndex = previousDefaultFace;
        }

        if (instant)
        {
            ShowComplete();
            return;
        }

        revealTween = rect.ZKsizeDeltaTo(new Vector2(maxWidth, rect.sizeDelta.y), animationDuration);

        revealTween.setContext(this).setCompletionHandler(delegate (ITween<Vector2> tween)
        {
            ((BattleKillNotification)tween.context).ShowComplete();
        }).start();

        tweenState = MenuTweenState.Tweening;
    }

    public sealed override void Hide(bool instant = false)
    {
        if (tweenState == MenuTweenState.Hidden) return;

        if (revealTween != null)
        {
            if (revealTween.isRunning())
            {
                revealTween.stop(true, false);
            }
            revealTween = null;
        }

        if (instant)
        {
            // An instant hide also drops any pending kill, so HideComplete deactivates the banner.
            waitingKill = null;
            HideComplete();
            return;
        }

        gameObject.SetActive(true);

        revealTween = rect.ZKsizeDeltaTo(new Vector2(0, rect.sizeDelta.y), 0.15f);

        revealTween.setContext(this).setCompletionHandler(delegate (ITween<Vector2> tween)
        {
            ((BattleKillNotification)tween.context).HideComplete();
        }).start();

        tweenState = MenuTweenState.Tweening;
    }

    private void ShowComplete()
    {
        revealTween = null;
        tweenState = MenuTweenState.Visible;
        rect.sizeDelta = new Vector2(maxWidth, rect.sizeDelta.y);
        gameObject.SetActive(true);
        // Starts the two-second countdown that Update uses to hide the banner.
        timer = 2f;
        waitingKill = null;
    }

    private void HideComplete()
    {
        revealTween = null;
        tweenState = MenuTweenState.Hidden;
        rect.sizeDelta = new Vector2(0, rect.sizeDelta.y);
        Type tmt = ControllerHelper.rootUI.GetTopMostMenuItem();
        // If a kill arrived during the hide, it shows straight away instead of the banner being
        // deactivated.
        if (tmt == typeof(GameplayUI) && waitingKill != null)
        {
            Show(waitingKill);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    public void UpdateFaceSprite(PlayerData pd)
    {
        if (icon != null && pd != null)
        {
            ControllerHelper.playerRenderingForHeadImage.Activate(pd, icon);
            icon.SetNativeSize();
        }
    }

    /// <summary>
    /// Data for one notification: myKill is true when the local player made the kill, and a null
    /// otherPlayerData means the other side is the local player.
    /// </summary>
    public class KillInfo
    {
        public int gemAmount = 0;
        public int xpAmount = 0;
        public bool myKill;
        public string otherPlayer;
        public PlayerData otherPlayerData;

        public KillInfo(bool myKill, string otherPlayer, PlayerData otherPlayerData, int gemAmount = 0, int xpAmount = 0)
        {
            this.gemAmount = gemAmount;
            this.xpAmount = xpAmount;
            this.myKill = myKill;
            this.otherPlayer = otherPlayer;
            this.otherPlayerData = otherPlayerData;
        }
    }
}
