/*
 * Shows a sliding notification for nether world events: kills, eliminations, treasure and key
 * pickups, and players finishing. A caller builds an EventInfo with one of its SetupAs methods and
 * passes it to ShowWhenPossible. If the gameplay screen is topmost and the panel is hidden, the
 * event shows at once; otherwise it is kept as the single waiting event. Show fills labels and
 * icons by event type and tweens the panel width out to maxWidth, then ShowComplete starts a
 * two-second timer that Update counts down before calling Hide. HideComplete either shows the
 * waiting event or deactivates the object, and events caused by the local player are skipped
 * unless they are key events.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Prime31.ZestKit;

public class NetherWorldNotification : GameplayUISpecialNotification {
    private const string defaultEnemyKilledText = "<#FF1111FF>Enemy Killed by:</color>";
    private const string defaultEliminatedText = "<#FF1111FF>Player eliminated:</color>";
    private const string defaultFinishedText = "<#EC4CD0FF>Player finished:</color>";
    private const string defaultTreasureText = "<#EC4CD0FF>Treasure found by:</color>";
    private const string defaultKeyText = "<#EC4CD0FF>Key found by:</color>";
    private const string defaultKeyAmountText = "<#EC4CD0FF>{0}/{1}</color>";

    /// <summary>
    /// Holds at most one pending event, and a newer call to ShowWhenPossible overwrites it.
    /// ShowComplete and an instant Hide clear it so that it is not shown twice.
    /// </summary>
    private EventInfo waitingEvent = null;

    /// <summary>
    /// Hides the reward and text containers so that each event type in Show can turn on only the
    /// parts it needs. The icon border always uses the inventory button sprite for BlockType.None.
    /// </summary>
    protected sealed override void CustomSetup() {
        rewardContainer.enabled = false;
        rewardContainer.gameObject.SetActive(false);
        textContainer.gameObject.SetActive(false);

        iconBorder.sprite = ControllerHelper.uiSpriteStorage.GetInventoryButtonSpriteBasedOnBlockUsageType(new PlayerData.InventoryKey(World.BlockType.None, PlayerData.InventoryItemType.Simple));
    }

    /// <summary>
    /// Does two jobs. While visible it counts down the display timer. While hidden it retries the
    /// waiting event every frame until the gameplay screen is the topmost menu.
    /// </summary>
    private void Update() {
        if (tweenState == MenuTweenState.Visible && timer > 0f) {
            timer -= Time.deltaTime;

            // The timer is reset to zero after hiding so that the timer > 0 check stops further
            // Hide calls on later frames.
            if (timer <= 0f) {
                Hide(false);
                timer = 0f;
            }
            // Returning here keeps the waiting-event branch from running while the panel is
            // visible.
            return;
        } else if (waitingEvent != null && tweenState == MenuTweenState.Hidden) {
            // When another menu sits on top, nothing is shown and the event stays queued for a
            // later frame.
            Type type = ControllerHelper.rootUI.GetTopMostMenuItem();
            if (type == typeof(GameplayUI)) {
                //if this is the player that did the event then don't show it
                if (waitingEvent.playerData.playerId == StaticPlayer.playerData.playerId && waitingEvent.GetEventType() != EventInfo.EventType.Key) {
                    return;
                }
                Show(waitingEvent);
            }
        }
    }

    /// <summary>
    /// Entry point for callers. An event is shown now, queued for later, or dropped, depending on
    /// the current tween state, the topmost menu and the instant flag.
    /// </summary>
    public void ShowWhenPossible(EventInfo newInfo, bool instant = false) {
        //if this is the player that did the event then don't show it
        if (newInfo.playerData.playerId == StaticPlayer.playerData.playerId && newInfo.GetEventType() != EventInfo.EventType.Key) {
            return;
        }

        //Did we already have one in the queue?
        if (tweenState != MenuTweenState.Hidden) {
            Hide(instant);
        }
            
        Type type = ControllerHelper.rootUI.GetTopMostMenuItem();
        if (type == typeof(GameplayUI) && tweenState == MenuTweenState.Hidden) {
            Show(newInfo, instant);
        } else if (!instant) {
            waitingEvent = newInfo;
        }
    }

        
    /// <summary>
    /// Returns early if the panel is already visible, the info is null or there is no local player
    /// data. It can be called while a tween is running, in which case that tween is cut off below.
    /// </summary>
    public void Show(EventInfo info, bool instant = false) {
        if (tweenState == MenuTweenState.Visible || info == null || StaticPlayer.playerData == null) {
            return;
        }

        // Any reveal or hide tween on the rect is stopped and cleared before a new one is started
        // on the same rect.
        if (revealTween != null) {
            if (revealTween.isRunning()) {
                revealTween.stop(true, false);
            }
            revealTween = null;
        }
            
        gameObject.SetActive(true);

        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.NetherWorldNotification);
            
        // The player's face animation index is saved so that the Elimination and Complete cases
        // can swap it only while the head is rendered, then put it back.
        int originalFaceAnimation = 0;
        if (info.playerData != null) {
            originalFaceAnimation = info.playerData.defaultFaceAnimationIndex;
        }

        nameLabel.text = info.playerName;
        switch (info.GetEventType()) {
            case EventInfo.EventType.Kill:
                // Events drawn with a player's face use defaultIconYOffset. The treasure and key
                // item icons sit at y 0 instead.
                icon.transform.localPosition = new Vector3(icon.transform.localPosition.x, defaultIconYOffset, 1);

                //use faceloader for icon, and nevermind face animations, kills no face animations
                if (info.playerData != null) {
                    UpdateFaceSprite(info.playerData);
                }

                topLabel.text = defaultEnemyKilledText;

                rewardContainer.gameObject.SetActive(true);
                textContainer.gameObject.SetActive(false);
                gemIcon.gameObject.SetActive(true);
                xpIcon.gameObject.SetActive(true);
                gemsLabel.gameObject.SetActive(true);
                xpLabel.gameObject.SetActive(true);
                // Kill gems use the green reward format, while the treasure case below uses the
                // plain one.
                gemsLabel.text = string.Format(defaultRewardAmountTextGreen, info.gemAmount);
                xpLabel.text = string.Format(defaultRewardAmountText, info.xpAmount);
                break;
            case EventInfo.EventType.Elimination:
                icon.transform.localPosition = new Vector3(icon.transform.localPosition.x, defaultIconYOffset, 1);
                rewardContainer.gameObject.SetActive(false);
                textContainer.gameObject.SetActive(false);

                //override icon animation and face-loader
                if (info.playerData != null) {
                    // The index is set only for the UpdateFaceSprite call and restored right
                    // after, so the shared PlayerData ends up unchanged.
                    info.playerData.defaultFaceAnimationIndex = 9;
                    UpdateFaceSprite(info.playerData);
                    info.playerData.defaultFaceAnimationIndex = originalFaceAnimation;
                }

                topLabel.text = defaultEliminatedText;
                break;
            case EventInfo.EventType.Treasure:
                icon.transform.localPosition = new Vector3(icon.transform.localPosition.x, 0, 1);

                //Setup PlayerData key
                PlayerData.InventoryKey key = new PlayerData.InventoryKey(World.BlockType.NetherTreasure, ConfigData.GetBlockTypeInventoryItemType(World.BlockType.NetherTreasure));
                // Item sprites keep their aspect ratio and are then forced to defaultIconSize.
                icon.GetComponent<Image>().preserveAspect = true;
                icon.sprite = ControllerHelper.genericStorage.GetSpriteForUI(key, BlockDirection.None);
                icon.rectTransform.sizeDelta = defaultIconSize;

                topLabel.text = defaultTreasureText;

                rewardContainer.gameObject.SetActive(true);
                textContainer.gameObject.SetActive(false);
                gemIcon.gameObject.SetActive(true);
                xpIcon.gameObject.SetActive(false);
                gemsLabel.gameObject.SetActive(true);
                xpLabel.gameObject.SetActive(false);
                gemsLabel.text = string.Format(defaultRewardAmountText, info.gemAmount);
                break;
            case EventInfo.EventType.Key:
                icon.transform.localPosition = new Vector3(icon.transform.localPosition.x, 0, 1);

                //Setup PlayerData key
                PlayerData.InventoryKey key2 = new PlayerData.InventoryKey(World.BlockType.NetherKey, ConfigData.GetBlockTypeInventoryItemType(World.BlockType.NetherKey));
                icon.GetComponent<Image>().preserveAspect = true;
                icon.sprite = ControllerHelper.genericStorage.GetSpriteForUI(key2, BlockDirection.None);
                icon.GetComponent<Image>().SetNativeSize();
                icon.rectTransform.sizeDelta = defaultIconSize;

                rewardContainer.gameObject.SetActive(false);
                textContainer.gameObject.SetActive(true);

                topLabel.text = defaultKeyText;
                // Key events reuse gemAmount as the found key number and xpAmount as the total.
                // For example, SetupAsKeyFound(2, 5) yields 2/5.
                textContainerTopLabel.text = string.Format(defaultKeyAmountText, info.gemAmount, info.xpAmount);
                break;
            case EventInfo.EventType.Complete:
                icon.transform.localPosition = new Vector3(icon.transform.localPosition.x, defaultIconYOffset, 1);
                rewardContainer.gameObject.SetActive(false);
                textContainer.gameObject.SetActive(false);

                //override icon animation and face-loader
                if (info.playerData != null) {
                    info.playerData.defaultFaceAnimationIndex = 12;
                    UpdateFaceSprite(info.playerData);
                    info.playerData.defaultFaceAnimationIndex = originalFaceAnimation;
                }

                topLabel.text = defaultFinishedText;
                break;
        }

        // An instant show skips the width tween and goes straight to the visible state.
        if (instant) {
            ShowComplete();
        } else {
            // Grows the width from its current value to maxWidth over animationDuration. The
            // tween's context is this panel, so the completion handler casts it back to call
            // ShowComplete.
            revealTween = rect.ZKsizeDeltaTo(new Vector2(maxWidth, rect.sizeDelta.y), animationDuration);
            revealTween.setContext(this).setCompletionHandler(tween => {
                NetherWorldNotification item = (NetherWorldNotification)tween.context;
                item.ShowComplete();
            }).start();

            // While Tweening, both branches of Update are skipped, and Hide still proceeds because
            // it only returns when Hidden.
            tweenState = MenuTweenState.Tweening;
        }
    }
        
    /// <summary>
    /// Closes the panel, either at once or by shrinking its width to zero over 0.15 seconds. It
    /// does nothing if the panel is already hidden.
    /// </summary>
    public sealed override void Hide(bool instant = false) {
        if (tweenState == MenuTweenState.Hidden) {
            return;
        }

        if (revealTween != null) {
            if (revealTween.isRunning()) {
                revealTween.stop(true, false);
            }
            revealTween = null;
        }

        // An instant hide clears the queued event, so HideComplete deactivates the object instead
        // of chaining into another Show.
        if (instant) {
            waitingEvent = null;
            HideComplete();
        } else {
            // The object must stay active for the shrink tween to run.
            gameObject.SetActive(true);

            revealTween = rect.ZKsizeDeltaTo(new Vector2(0f, rect.sizeDelta.y), 0.15f);
            revealTween.setContext(this).setCompletionHandler(tween => {
                NetherWorldNotification item = (NetherWorldNotification)tween.context;
                item.HideComplete();
            }).start();
            tweenState = MenuTweenState.Tweening;
        }
        
    }

    /// <summary>
    /// Snaps the width to maxWidth, which an instant show needs because no tween set it. The shown
    /// event is then cleared from the waiting slot.
    /// </summary>
    private void ShowComplete() {
        revealTween = null;
        tweenState = MenuTweenState.Visible;
        rect.sizeDelta = new Vector2(maxWidth, rect.sizeDelta.y);
        gameObject.SetActive(true);

        //Wait 2 seconds, then close
        timer = 2f;
        waitingEvent = null;
    }

    /// <summary>
    /// Snaps the width to zero and marks the panel Hidden, so a queued event can pass the
    /// visibility check in Show.
    /// </summary>
    private void HideComplete() {
        revealTween = null;
        tweenState = MenuTweenState.Hidden;
        rect.sizeDelta = new Vector2(0f, rect.sizeDelta.y);

        //This is when we might have another in the queue that should be shown
        Type type = ControllerHelper.rootUI.GetTopMostMenuItem();
        if (type == typeof(GameplayUI) && waitingEvent != null) {
            //if this is the player that did the event then don't show it
            if (waitingEvent.playerData.playerId == StaticPlayer.playerData.playerId && waitingEvent.GetEventType() != EventInfo.EventType.Key) {
                return;
            }
            // Calling Show from here chains the queued event straight into a new reveal.
            Show(waitingEvent);
        } else {
            gameObject.SetActive(false);    
        }
    }

    /// <summary>
    /// Renders the player's head into the icon image and resizes the icon to the rendered sprite's
    /// native size. It does nothing when the icon or the player data is null.
    /// </summary>
    public void UpdateFaceSprite(PlayerData pd) {
        if (icon != null && pd != null) {
            ControllerHelper.playerRenderingForHeadImage.Activate(pd, icon);
            icon.SetNativeSize();
        }
    }

    /// <summary>
    /// Describes one event. The two amount fields change meaning by type: gems and XP for a kill,
    /// treasure count in gemAmount, and key number and key total for a key.
    /// </summary>
    public class EventInfo {
        public enum EventType {
            Kill, Elimination, Treasure, Key, Complete
        }
        /// <summary>
        /// Until a SetupAs method is called, type keeps the default enum value, which is Kill.
        /// </summary>
        EventType type;
        public int gemAmount;
        public int xpAmount;
        public string playerName;
        public PlayerData playerData;

        public EventInfo(string playerName, PlayerData playerData) {
            this.playerData = playerData;
            this.playerName = playerName;
        }

        public void SetupAsKill(int gemAmount, int xpAmount) {
            type = EventType.Kill;
            this.gemAmount = gemAmount;
            this.xpAmount = xpAmount;
        }

        public void SetupAsElimination() {
            type = EventType.Elimination;
        }

        public void SetupAsTreasureFound(int treasure) {
            type = EventType.Treasure;
            this.gemAmount = treasure;
        }

        public void SetupAsKeyFound(int keyNumber, int totalKeys) {
            type = EventType.Key;
            this.gemAmount = keyNumber;
            this.xpAmount = totalKeys;
        }

        public void SetupAsPlayerComplete() {
            type = EventType.Complete;
        }

        public EventType GetEventType() {
            return type;
        }
    }
}
