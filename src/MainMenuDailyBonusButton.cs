/*
 * Shows the main-menu daily bonus button as either claimable or waiting, by comparing the player's
 * stored claim times with JalvovikTime.Get(). The check runs in OnEnable, so the state and the
 * countdown text are set once each time the button is enabled. VIP players get the active look if
 * either their normal or their VIP claim time has passed; other players only check the normal
 * time. After each sprite swap, the icon is resized to the new sprite's native size.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MainMenuDailyBonusButton : MonoBehaviour {

    public Sprite disabledIcon;
    public Sprite disabledBG;
    public Sprite activeIcon;
    public Sprite activeBG;

    public GameObject glow;
    public TextMeshProUGUI timerText;
    public Image iconImage;
    public Image bgImage;

    /// <summary>
    /// With no playerData loaded, neither branch runs and the button keeps whatever sprites and
    /// timer it last had.
    /// </summary>
    private void OnEnable() {
        DateTime now = JalvovikTime.Get();
        if (StaticPlayer.playerData != null && StaticPlayer.playerData.IsPlayerCurrentlyVIP()) {
            if (now.Ticks >= StaticPlayer.playerData.nextNormalDailyBonusClaimTime.Ticks ||
                now.Ticks >= StaticPlayer.playerData.nextVIPDailyBonusClaimTime.Ticks) {
                SetActive();
            } else {
                SetInvactive();
            }
        } else if (StaticPlayer.playerData != null) {
            if (now.Ticks >= StaticPlayer.playerData.nextNormalDailyBonusClaimTime.Ticks) {
                SetActive();
            } else {
                SetInvactive();
            }
        }
    }

    private void SetActive() {
        iconImage.sprite = activeIcon;
        bgImage.sprite = activeBG;
        glow.SetActive(true);
        timerText.gameObject.SetActive(false);
        iconImage.SetNativeSize();
    }

    private void SetInvactive() {
        iconImage.sprite = disabledIcon;
        bgImage.sprite = disabledBG;
        glow.SetActive(false);
        // Counts down to whichever claim comes first: for a VIP player with the normal claim due
        // in 5h and the VIP claim due in 2h, the timer shows 2h.
        DateTime nextClaimTime = StaticPlayer.playerData.nextNormalDailyBonusClaimTime;
        if (StaticPlayer.playerData.IsPlayerCurrentlyVIP() &&
            StaticPlayer.playerData.nextVIPDailyBonusClaimTime.Ticks < nextClaimTime.Ticks) {
            nextClaimTime = StaticPlayer.playerData.nextVIPDailyBonusClaimTime;
        }
        TimeSpan timeLeft = nextClaimTime - JalvovikTime.Get();
        timerText.gameObject.SetActive(true);
        timerText.text = Functions.GetStringFromTimeSpan(timeLeft, 2);
        iconImage.SetNativeSize();
    }
}
