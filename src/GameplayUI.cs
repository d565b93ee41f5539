/*
 * Builds and drives the in-game HUD: the left and right button rows, the movement and action
 * controls, the chat and inventory drawers and the full-inventory veil. SetupMenu looks the
 * elements up and scales them, restores the drawers' saved positions, and applies the control
 * layout and the tutorial state. RemoveListeners saves those positions again and drops the
 * listeners that RegisterListeners added. Between the two, other code fades, enables and moves the
 * controls through the public methods, using three tween parties that each own one HUD region. It
 * also routes button presses to menus and the world controller, and tracks the world random events
 * the server reports.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;
using System;

public class GameplayUI : BaseMenuUI {

    ///////////////////////////
    // UI elements
    ///////////////////////////

    // BGWidth = 800 px

    public Image freeGemsAdImage;

    /// <summary>
    /// The two drawer controllers, looked up in FindOwnComponents; SetupMenu and RemoveListeners
    /// hand drawer setup and position saving to them.
    /// </summary>
    private InventoryControl inventoryControl;
    private ChatControl chatControl;

    // Left buttons
    private TMPro.TextMeshProUGUI gemAmountText;

    // 85px x 26px ---- texts should not be shown for release, they're temporary helpers
    private Button settingsButton;
    private Image settingsIcon;
    private AchievementUnlockedNotification achievementNotification;
    private Image achievementNotificationIcon;
    // 85px x 26px ---- texts should not be shown for release, they're temporary helpers
    private Button playerListsButton;
    private Image playerListsIcon;
    private Image friendsNotification;
    // 85px x 26px ---- texts should not be shown for release, they're temporary helpers
    private Button shopAndGemsButton;


    // Right buttons
    private Button chatButton;
    private Image chatIcon;
    private Button expressionsButton;
    private Image expressionsIcon;
    private Button zoomButton;

    // Buttons at the bottom
    private GameObject moveAndActionButtonsParent;
    private Image leftMoveButton;
    private Image leftMoveIcon;
    private Image rightMoveButton;
    private Image rightMoveIcon;
    private Image jumpButton;
    private Image jumpIcon;
    private Image actionButton;
    private Image actionIcon;

    // Drawer buttons
    private Button drawChatButton;
    private Image drawChatArrow;
    private Button drawInventoryButton;
    private Image drawInventoryArrowBoth;
    private Image drawInventoryArrowOne;

    /// <summary>
    /// Looked up lazily by GetChannelSettingsGroup rather than in FindOwnComponents.
    /// </summary>
    private RectTransform channelSettingsGroup;

    // The world random events running now (answer of QueryAllActiveWorldRandomEvents)
    private WorldRandomEventType[] activeWorldRandomEvents = new WorldRandomEventType[0];

    /// <summary>
    /// Client data of the world random event of this world (set when the event's data arrives); ShowResultsUI reads the player's results from it.
    /// </summary>
    public WorldRandomEventClientCustomData worldRandomEventClientCustomData;

    // Client data of the world's challenge round (the nether world's counters), set when the round's data arrives.
    public WorldClientSpecialData worldClientSpecialData;

    /// <summary>
    /// Seconds ShowResultsUI waits before opening the challenge results menu.
    /// </summary>
    private const float showResultsUIDelay = 1f;

    // Veil
    private Image fullInventoryVeil;
    /// <summary>
    /// The veil's authored alpha, read once in SetupMenu; SetFullInventoryAlpha scales its 0..1
    /// input by this value, so the veil never goes darker than designed.
    /// </summary>
    private float fullInventoryMaxAlpha;

    ///////////////////////////
    // Tweens
    ///////////////////////////

    private TweenParty lowerTopHudButtonsTweens = new TweenParty(alphaTweenDuration);
    /// <summary>
    /// Each party owns the alpha tweens of one HUD region, so a new fade in one region stops only
    /// that region's earlier fade.
    /// </summary>
    private TweenParty upperTopHudButtonsTweens = new TweenParty(alphaTweenDuration);
    private TweenParty actionButtonsTweens = new TweenParty(alphaTweenDuration);

    ///////////////////////////
    // Constants
    ///////////////////////////

    // Size increase for buttons is provided but not used

    private const float magicControlButtonScaleFactor = 1.28f;

    private const float alphaTweenDuration = 0.25f;

    /// <summary>
    /// Authored x positions of the jump and action buttons, captured in SetupControlButtons before
    /// any swap; UpdateControlButtonLayout moves the two buttons between these two fixed x values.
    /// </summary>
    private float leftControlLocalX;
    private float rightControlLocalX;

    ////////////////////////
    /// Menu
    /////////////////////////

    void Start()
    {
        // The free-gems ad badge is shown only once the ad cooldown has run out.
        if (CanWatchAnAd())
        {
            freeGemsAdImage.gameObject.SetActive(true);
        }
        else
        {
            freeGemsAdImage.gameObject.SetActive(false);
        }

        // Publishes this component through the static helper so other code can reach the HUD.
        ControllerHelper.gameplayUI = GetComponent<GameplayUI>();
    }

    public bool CanWatchAnAd()
    {
        // Rebuilds the last ad watch time from its stored ticks and adds the cooldown; ads are
        // allowed once that moment is in the past. For a 4 hour cooldown after a watch at 10:00,
        // the method is false at 13:59 and true at 14:01.
        DateTime lastShopAdWatchTime = new DateTime(StaticPlayer.playerData.lastShopAdWatchTime.Ticks);
        lastShopAdWatchTime = lastShopAdWatchTime.AddHours(ConfigData.shopAdWatchCooldownInHours);
        return lastShopAdWatchTime < JalvovikTime.Get();
    }

    void Update()
    {

    }

    protected override void FindOwnComponents()
    {
        // Every element is looked up by a fixed hierarchy path, so renaming or moving an object in
        // the prefab needs the same change here; the other methods use these fields without null
        // checks, except ShowAchievementsNotificationIcon.
        inventoryControl = FindComponent<InventoryControl>("-- Inventory Drawer --/InventoryDrawer");
        chatControl = FindComponent<ChatControl>("-- Chat Drawer --/ChatDrawer");

        settingsButton = FindComponent<Button>("-- Left Buttons --/SettingsButtonContainer/SettingsButtonX");
        settingsIcon = FindComponent<Image>("-- Left Buttons --/SettingsButtonContainer/SettingsButtonX/Icon");
        achievementNotification = FindComponent<AchievementUnlockedNotification>("-- Left Buttons --/SettingsButtonContainer/AchievementUnlockedNotification");
        achievementNotificationIcon = FindComponent<Image>("-- Left Buttons --/SettingsButtonContainer/SettingsButtonX/Notification");
        playerListsButton = FindComponent<Button>("-- Left Buttons --/PlayerListsButtonX");
        playerListsIcon = FindComponent<Image>("-- Left Buttons --/PlayerListsButtonX/Icon");
        friendsNotification = FindComponent<Image>("-- Left Buttons --/PlayerListsButtonX/Notification");
        shopAndGemsButton = FindComponent<Button>("-- Left Buttons --/ShopAndGemsButtonX");
        gemAmountText = FindComponent<TMPro.TextMeshProUGUI>("-- Left Buttons --/GemsAmount");


        chatButton = FindComponent<Button>("-- Right Buttons --/ChatButtonX");
        chatIcon = FindComponent<Image>("-- Right Buttons --/ChatButtonX/Icon");
        expressionsButton = FindComponent<Button>("-- Right Buttons --/ExpressionsButtonX");
        expressionsIcon = FindComponent<Image>("-- Right Buttons --/ExpressionsButtonX/Icon");
        zoomButton = FindComponent<Button>("-- Right Buttons --/ZoomButtonX");

        moveAndActionButtonsParent = FindGameObject("MoveAndActionButtonsParent");
        leftMoveButton = FindComponent<Image>("MoveAndActionButtonsParent/-- Movement Buttons --/LeftMoveButtonX");
        leftMoveIcon = FindComponent<Image>("MoveAndActionButtonsParent/-- Movement Buttons --/LeftMoveButtonX/Icon");
        rightMoveButton = FindComponent<Image>("MoveAndActionButtonsParent/-- Movement Buttons --/RightMoveButtonX");
        rightMoveIcon = FindComponent<Image>("MoveAndActionButtonsParent/-- Movement Buttons --/RightMoveButtonX/Icon");
        jumpButton = FindComponent<Image>("MoveAndActionButtonsParent/-- Action Buttons --/JumpButtonX");
        jumpIcon = FindComponent<Image>("MoveAndActionButtonsParent/-- Action Buttons --/JumpButtonX/Icon");
        actionButton = FindComponent<Image>("MoveAndActionButtonsParent/-- Action Buttons --/ActionButtonX");
        actionIcon = FindComponent<Image>("MoveAndActionButtonsParent/-- Action Buttons --/ActionButtonX/Icon");

        drawChatButton = FindComponent<Button>(
            "-- Chat Drawer --/" +
            "ChatDrawer/" +
            "InputAnimationMask/" +
            "TalkBGX/" +
            "ExpressionsAnimationMask/" +
            "ExpressionsBGX/" +
            "UIDrawerButtonX");
        drawChatArrow = FindComponent<Image>(
            "-- Chat Drawer --/" +
            "ChatDrawer/" +
            "InputAnimationMask/" +
            "TalkBGX/" +
            "ExpressionsAnimationMask/" +
            "ExpressionsBGX/" +
            "UIDrawerButtonX/" +
            "ArrowOne");


        drawInventoryButton = FindComponent<Button>("-- Inventory Drawer --/InventoryDrawer/UIDrawerButtonX");
        drawInventoryArrowOne = FindComponent<Image>("-- Inventory Drawer --/InventoryDrawer/UIDrawerButtonX/ArrowOne");
        drawInventoryArrowBoth = FindComponent<Image>("-- Inventory Drawer --/InventoryDrawer/UIDrawerButtonX/ArrowBoth");

        fullInventoryVeil = FindComponent<Image>("FullInventoryVeil");
    }

    private void ScaleUIParents()
    {
        // Scales the drawer and button-row parents by the base class's global factor, and the
        // movement and action groups by the separate button factor.
        RectTransform inventoryDrawer = FindComponent<RectTransform>("-- Inventory Drawer --");
        RectTransform chatDrawer = FindComponent<RectTransform>("-- Chat Drawer --");
        RectTransform rightButtonsParent = FindComponent<RectTransform>("-- Right Buttons --");
        RectTransform leftButtonsParent = FindComponent<RectTransform>("-- Left Buttons --");

        RectTransform movementButtons = FindComponent<RectTransform>("MoveAndActionButtonsParent/-- Movement Buttons --");
        RectTransform actionButtons = FindComponent<RectTransform>("MoveAndActionButtonsParent/-- Action Buttons --");

        RectTransform chatBackgroundScrollRect = FindComponent<RectTransform>("-- Chat Drawer --/ChatBackgroundContainerX/ChatBGX/ViewportX");
        RectTransform inventoryBackgroundScrollRect = FindComponent<RectTransform>("-- Inventory Drawer --/InventoryDrawer/FullInventory");

        RectTransform canvasRectTransform = GetComponent<RectTransform>();

        // Zero offsets make the canvas rect match its anchors exactly, dropping any margins
        // authored in the prefab.
        canvasRectTransform.offsetMax = canvasRectTransform.offsetMin = Vector2.zero;


        leftButtonsParent.localScale = inventoryDrawer.localScale = chatDrawer.localScale = rightButtonsParent.localScale = new Vector2(globalScaleFactor, globalScaleFactor);

        // These scroll areas sit inside the scaled drawers, so dividing their scale by the same
        // factor cancels it. A child at scale 1 under a factor of 1.5 becomes 1/1.5 ≈ 0.667, which
        // gives a net scale of 1.
        inventoryBackgroundScrollRect.localScale /= globalScaleFactor;
        chatBackgroundScrollRect.localScale /= globalScaleFactor;
        
        movementButtons.localScale = Vector2.one * globalScaleFactorForButtons;
        actionButtons.localScale = Vector2.one * globalScaleFactorForButtons;
    }

    public override void RegisterListeners()
    {
        // Keeps the gem counter in step with player data; RemoveListeners removes this same
        // handler.
        StaticPlayer.playerData.AddListenerForGemAmountChanged(UpdateGemAmount);

        if (ControllerHelper.networkClient != null)
        {
            // The handler is assigned before the query is sent, so the answer finds it in place;
            // plain assignment replaces any handler set before.
            ControllerHelper.networkClient.actionGotActiveWorldRandomEvents = SetActiveWorldRandomEvents;
            OutgoingMessages.QueryAllActiveWorldRandomEvents();
        }
    }

    public override void RemoveListeners()
    {
        // Hides the achievement notification before the screen goes away.
        achievementNotification.Hide(true);

        // Saved positions are restored by MoveToSavedPosition in the next SetupMenu.
        inventoryControl.SavePosition();
        chatControl.SavePosition();
        StaticPlayer.playerData.RemoveListenerFromGemAmountChanged(UpdateGemAmount);
        FloatingUIElementUtility.ClearZoomLevelChangedEvents();

        // Delegate equality matches on the same target and method, so the slot is cleared only
        // while it still holds this instance's handler; a handler installed by some other object
        // is left alone.
        if (ControllerHelper.networkClient != null && ControllerHelper.networkClient.actionGotActiveWorldRandomEvents == new Action<WorldRandomEventType[]>(SetActiveWorldRandomEvents))
        {
            ControllerHelper.networkClient.actionGotActiveWorldRandomEvents = null;
        }

        if (InstructionEventListener.GetInstance() != null) {
            InstructionEventListener.ExitedWorld();
        }
    }

    protected override void SetupMenu(int width, int height)
    {
        // Parents are scaled before UIDrawer.SetupDrawers runs with the screen size.
        ScaleUIParents();
        UIDrawer.SetupDrawers(width, height, this);

        chatControl.SetupMenu();
        inventoryControl.SetupMenu();

        // Each drawer is set up before it is moved to its saved position.
        inventoryControl.MoveToSavedPosition();
        chatControl.MoveToSavedPosition();

        // Fills the gem counter once, since the listener only fires on later changes.
        UpdateGemAmount(StaticPlayer.playerData.GetGemAmount());

        // The authored alpha must be read before any SetFullInventoryAlpha call changes the veil's
        // color.
        fullInventoryMaxAlpha = fullInventoryVeil.color.a;
        // The veil is two pixels larger than the screen in each dimension; a 1920x1080 screen
        // gives 1922x1082.
        fullInventoryVeil.rectTransform.sizeDelta = new Vector2(width + 2, height + 2);
        SetFullInventoryAlpha(0);


        FriendsUI.ShowNotificationIcon(false);

        SetupControlButtons();

        // Until the tutorial is completed, and only while the network client is active and
        // enabled, a new helper object animates the jump and action buttons, and most of the other
        // HUD is hidden.
        if (StaticPlayer.playerData.GetTutorialState() != PlayerData.TutorialState.TutorialCompleted && ControllerHelper.networkClient.isActiveAndEnabled)
        {
            TutorialHelperAnimationsLogic animations = new GameObject().AddComponent<TutorialHelperAnimationsLogic>();
            animations.name = "TutorialHelperAnimations";
            animations.SetJumpButton(jumpButton);
            animations.SetActionButton(actionButton);

            HideButtonsForTutorial();
        }

        // The settings button shows the achievement badge while some achievement reward is still
        // unclaimed.
        if (!StaticPlayer.playerData.achievementState.HasClaimedAllRewards())
        {
            AchievementsUI.MarkAchievementsUnclaimed();
            ShowAchievementsNotificationIcon(true);
        }

        achievementNotification.Setup();
    }

    public override void SetPlayerMenuStatusIcon(bool iconOn)
    {
        // The gameplay screen passes false to the base whatever iconOn is, so its status icon is
        // always off.
        base.SetPlayerMenuStatusIcon(false);
    }

    private void HideButtonsForTutorial()
    {
        // Only deactivates objects; this class does not reactivate them, and the movement, jump
        // and action controls stay visible.
        gemAmountText.gameObject.SetActive(false);
        settingsButton.gameObject.SetActive(false);
        playerListsButton.gameObject.SetActive(false);
        shopAndGemsButton.gameObject.SetActive(false);
        freeGemsAdImage.gameObject.SetActive(false);

        chatButton.gameObject.SetActive(false);
        expressionsButton.gameObject.SetActive(false);
        zoomButton.gameObject.SetActive(false);

        drawChatButton.gameObject.SetActive(false);
        drawInventoryButton.gameObject.SetActive(false);

        fullInventoryVeil.gameObject.SetActive(false);
    }

    public void ForceUpdateGemAmount()
    {
        UpdateGemAmount(StaticPlayer.playerData.GetGemAmount());
    }

    private void UpdateGemAmount(int amount)
    {
        // Shows the plain integer, with no grouping or abbreviation.
        gemAmountText.text = amount.ToString();
    }

    private void ShowNotificationIconFor(Button button)
    {
        ModifyNotificationIconFor(button, true);
    }

    private void HideNotificationIconFor(Button button)
    {
        ModifyNotificationIconFor(button, false);
    }

    private void ModifyNotificationIconFor(Button button, bool newState)
    {
        // Transform.Find without a slash searches direct children only, so the button needs a
        // direct child named Notification.
        button.transform.Find("Notification").gameObject.SetActive(newState);
    }

    /// <summary>
    /// The expressions button shows its notification while some expression has not been seen yet (is not in the notify list).
    /// </summary>
    public void CheckExpressionNotify()
    {
        // Stops at the first configured expression whose key is missing from the player's notify
        // list and shows the badge; if every key is listed, or the config list is empty, the badge
        // is hidden.
        var notifyList = StaticPlayer.playerData.GetExpressionNotifyList();
        bool hasNewExpressions = false;

        foreach (var item in ConfigData.GetFacialExpressionList())
        {
            if (!notifyList.Contains((int)item.Key))
            {
                hasNewExpressions = true;
                break;
            }
        }

        ModifyNotificationIconFor(expressionsButton, hasNewExpressions);
    }

    private void SetActiveWorldRandomEvents(WorldRandomEventType[] eventTypes)
    {
        // A null answer becomes an empty array, so IsWorldRandomEventActive never hands
        // Array.IndexOf a null array, which would throw.
        activeWorldRandomEvents = eventTypes ?? new WorldRandomEventType[0];
    }

    public bool IsWorldRandomEventActive(WorldRandomEventType eventType)
    {
        // The answer is false before the server replies, because the field starts as an empty
        // array.
        return Array.IndexOf(activeWorldRandomEvents, eventType) >= 0;
    }

    /// <summary>
    /// Shows the challenge results of the world random event after a short while: the player's progress and the gift boxes they opened.
    /// </summary>
    public System.Collections.IEnumerator ShowResultsUI(bool failure = false)
    {
        // Runs as a coroutine, so the caller must start it with StartCoroutine; nothing happens
        // before the delay ends.
        yield return new WaitForSeconds(showResultsUIDelay);

        HalloweenTowerClientCustomData halloweenTowerData = worldRandomEventClientCustomData as HalloweenTowerClientCustomData;
        // Without Halloween tower data the results show 100 percent and an empty drop list.
        int progressPercentage = halloweenTowerData != null ? halloweenTowerData.GetPlayerCompletionPercentage() : 100;
        CollectableData[] drops = halloweenTowerData != null ? halloweenTowerData.GetCollectedGiftBoxes() : null;

        // The close callback makes the same OnOrOffMenu toggle that opens the menu next, so
        // dismissing the results toggles it off again.
        ChallengeResultsUI.SetChallengeResultsUIValues(TextManager.GetText(failure ? "Challenge Failed" : "Challenge Completed"), failure, progressPercentage, string.Empty, string.Empty, drops ?? new CollectableData[0], () => ControllerHelper.rootUI.OnOrOffMenu(typeof(ChallengeResultsUI)));
        ControllerHelper.rootUI.OnOrOffMenu(typeof(ChallengeResultsUI));
    }

    ////////////////////////
    /// UI Updates
    ////////////////////////

    public void SetYForMovementAndActionButtons(float yPos)
    {
        // Keeps the current x, sets the given y and resets z to 0.
        Vector3 newPosition = new Vector3(moveAndActionButtonsParent.transform.localPosition.x, yPos, 0);
        moveAndActionButtonsParent.transform.localPosition = newPosition;
    }

    public void SetFullInventoryAlpha(float delta)
    {
        // Inputs below 0.03 deactivate the veil and leave its color as it was. Otherwise the alpha
        // is the input times the authored maximum: with a maximum of 0.6, an input of 0.5 gives
        // 0.3.
        if (delta < 0.03f)
        {
            fullInventoryVeil.gameObject.SetActive(false);
        }
        else
        {
            fullInventoryVeil.gameObject.SetActive(true);
            Color newColor = fullInventoryVeil.color;
            newColor.a = delta * fullInventoryMaxAlpha;
            fullInventoryVeil.color = newColor;
        }
    }

    public void SetVeilSiblingIndex(int newIndex)
    {
        // In a UI canvas, later siblings draw over earlier ones, so this index decides what the
        // veil covers.
        fullInventoryVeil.transform.SetSiblingIndex(newIndex);
    }

    public int GetVeilSiblingIndex()
    {
        return fullInventoryVeil.transform.GetSiblingIndex();
    }

    ///////////////////////////////////
    /// Fading logic for Gameplay UI
    //////////////////////////////////

    public RectTransform GetActionButtonTransform()
    {
        // Exposes the rects of individual HUD buttons to other code.
        return actionButton.GetComponent<RectTransform>();
    }

    public RectTransform GetGemButtonTransform()
    {
        return shopAndGemsButton.GetComponent<RectTransform>();
    }

    public RectTransform GetFriendsButtonTransform()
    {
        return playerListsButton.GetComponent<RectTransform>();
    }

    public void SetFadeLevelForAlmostAllHudButtons(float alpha)
    {
        // Applies an instant white tint with the given alpha, without tweening. The drawer buttons
        // and the veil are left out and have their own methods.
        Color newColor = new Color(1, 1, 1, alpha);
        settingsButton.image.color =
            settingsIcon.color =
            playerListsButton.image.color =
            playerListsIcon.color =
            friendsNotification.color =
            achievementNotificationIcon.color =
            freeGemsAdImage.color =
            shopAndGemsButton.image.color =
            chatButton.image.color =
            chatIcon.color =
            expressionsButton.image.color =
            expressionsIcon.color =
            zoomButton.image.color =
            leftMoveButton.color =
            leftMoveIcon.color =
            rightMoveButton.color =
            rightMoveIcon.color =
            jumpButton.color =
            jumpIcon.color =
            actionButton.color =
            actionIcon.color =
            gemAmountText.color =
            newColor;
    }

    public void SetFadeLevelForLowerTopHudButtonsTween(float alpha, bool enabled = true, bool overrideExistingTween = false)
    {
        // Ends any fade still running in this region before building a new one, so two fades never
        // tween the same alphas. When overrideExistingTween is true, the reset for reuse is
        // skipped.
        lowerTopHudButtonsTweens.stop(true);
        if (!overrideExistingTween)
        {
            lowerTopHudButtonsTweens.prepareForReuse(alphaTweenDuration);
        }

        
        lowerTopHudButtonsTweens.addTween(shopAndGemsButton.image.ZKalphaTo(alpha, 0.3f));
        lowerTopHudButtonsTweens.addTween(freeGemsAdImage.ZKalphaTo(alpha, 0.3f));
        lowerTopHudButtonsTweens.addTween(zoomButton.image.ZKalphaTo(alpha, 0.3f));
        lowerTopHudButtonsTweens.addTween(gemAmountText.TMPalphaTo(alpha, 0.3f));

        // Buttons are made interactable only when the fade-in completes, but made non-interactable
        // at once, so a fading-out button cannot be pressed.
        if (enabled)
        {
            lowerTopHudButtonsTweens.setCompletionHandler(gameplay => {
                shopAndGemsButton.interactable = enabled;
                zoomButton.interactable = enabled;
            });
        }
        else
        {
            shopAndGemsButton.interactable = enabled;
            zoomButton.interactable = enabled;
        }

        lowerTopHudButtonsTweens.start();
    }
    
    public void SetFadeLevelForUpperTopHudButtonsTween(float alpha, bool enabled = true, bool overrideExistingTween = false)
    {
        upperTopHudButtonsTweens.stop(true);
        if (!overrideExistingTween)
        {
            upperTopHudButtonsTweens.prepareForReuse(alphaTweenDuration);
        }

        upperTopHudButtonsTweens.addTween(settingsButton.image.ZKalphaTo(alpha, 0.3f));
        upperTopHudButtonsTweens.addTween(settingsIcon.ZKalphaTo(alpha, 0.3f));
        upperTopHudButtonsTweens.addTween(playerListsButton.image.ZKalphaTo(alpha, 0.3f));
        upperTopHudButtonsTweens.addTween(playerListsIcon.ZKalphaTo(alpha, 0.3f));
        upperTopHudButtonsTweens.addTween(friendsNotification.ZKalphaTo(alpha, 0.3f));
        upperTopHudButtonsTweens.addTween(achievementNotificationIcon.ZKalphaTo(alpha, 0.3f));
        upperTopHudButtonsTweens.addTween(expressionsButton.image.ZKalphaTo(alpha, 0.3f));
        upperTopHudButtonsTweens.addTween(expressionsIcon.ZKalphaTo(alpha, 0.3f));
        upperTopHudButtonsTweens.addTween(chatButton.image.ZKalphaTo(alpha, 0.3f));
        upperTopHudButtonsTweens.addTween(chatIcon.ZKalphaTo(alpha, 0.3f));

        if (enabled)
        {
            upperTopHudButtonsTweens.setCompletionHandler(gameplay => {
                settingsButton.interactable = enabled;
                playerListsButton.interactable = enabled;
                expressionsButton.interactable = enabled;
                chatButton.interactable = enabled;
            });
        }
        else
        {
            settingsButton.interactable = enabled;
            playerListsButton.interactable = enabled;
            expressionsButton.interactable = enabled;
            chatButton.interactable = enabled;
        }

        // Every upper-region fade also rechecks the ad cooldown and shows or hides the free-gems
        // badge.
        if (CanWatchAnAd())
        {
            freeGemsAdImage.gameObject.SetActive(true);
        }
        else
        {
            freeGemsAdImage.gameObject.SetActive(false);
        }

        upperTopHudButtonsTweens.start();
    }

    

    public void SetFadeLevelForActionButtonsTween(float alpha, bool enabled = true, bool overrideExistingTween = false)
    {
        actionButtonsTweens.stop(true);
        if (!overrideExistingTween)
        {
            actionButtonsTweens.prepareForReuse(alphaTweenDuration);
        }

        actionButtonsTweens.addTween(leftMoveButton.ZKalphaTo(alpha, 0.3f));
        actionButtonsTweens.addTween(leftMoveIcon.ZKalphaTo(alpha, 0.3f));
        actionButtonsTweens.addTween(rightMoveButton.ZKalphaTo(alpha, 0.3f));
        actionButtonsTweens.addTween(rightMoveIcon.ZKalphaTo(alpha, 0.3f));
        actionButtonsTweens.addTween(jumpButton.ZKalphaTo(alpha, 0.3f));
        actionButtonsTweens.addTween(jumpIcon.ZKalphaTo(alpha, 0.3f));
        actionButtonsTweens.addTween(actionButton.ZKalphaTo(alpha, 0.3f));
        actionButtonsTweens.addTween(actionIcon.ZKalphaTo(alpha, 0.3f));
        
        if (enabled)
        {
            actionButtonsTweens.setCompletionHandler(gameplay => {
                // Switches raycastTarget on the first Text found under each control, inactive
                // children included (the true argument), when the fade-in completes; disabling
                // happens at once in the other branch.
                leftMoveButton.GetComponentInChildren<Text>(true).raycastTarget = enabled;
                rightMoveButton.GetComponentInChildren<Text>(true).raycastTarget = enabled;
                jumpButton.GetComponentInChildren<Text>(true).raycastTarget = enabled;
                actionButton.GetComponentInChildren<Text>(true).raycastTarget = enabled;
            });
        }
        else
        {
            leftMoveButton.GetComponentInChildren<Text>(true).raycastTarget = enabled;
            rightMoveButton.GetComponentInChildren<Text>(true).raycastTarget = enabled;
            jumpButton.GetComponentInChildren<Text>(true).raycastTarget = enabled;
            actionButton.GetComponentInChildren<Text>(true).raycastTarget = enabled;
        }

        actionButtonsTweens.start();
    }

    public void SetFadeLevelForChatButton(float alpha)
    {
        // Sets the drawer buttons' tint at once; these are not part of any tween party.
        Color newColor = new Color(1, 1, 1, alpha);
        drawChatButton.image.color = newColor;
        drawChatArrow.color = newColor;
    }
    public void SetFadeLevelForInventoryButton(float alpha)
    {
        Color newColor = new Color(1, 1, 1, alpha);
        drawInventoryButton.image.color = newColor;
        drawInventoryArrowOne.color = newColor;
        drawInventoryArrowBoth.color = newColor;
    }

    public void FadeMainUIButtons(float alpha)
    {
        // An alpha of exactly 0 also disables the buttons; any other value, such as 0.5, keeps
        // them enabled once the fade completes.
        SetFadeLevelForLowerTopHudButtonsTween(alpha, alpha != 0f);
        SetFadeLevelForUpperTopHudButtonsTween(alpha, alpha != 0f);
        SetFadeLevelForActionButtonsTween(alpha, alpha != 0f);

        achievementNotification.Hide(false);

        // The badge is shown only while the HUD is visible and AchievementsUI reports achievements
        // not yet claimed.
        ShowAchievementsNotificationIcon(alpha != 0f && !AchievementsUI.HaveAchievementsBeenClaimed());
    }

    public void MoveUIDrawers(bool show)
    {
        // Both drawers move by full screen together.
        chatControl.MoveByFullScreen(show);
        inventoryControl.MoveByFullScreen(show);
    }

    public void ActivateControlButtons(bool activate)
    {
        // Shows or hides the whole movement and action group at once.
        moveAndActionButtonsParent.SetActive(activate);
    }

    /// <summary>
    /// Moving direction control buttons to opposite sides.
    /// </summary>
    private void SetupControlButtons()
    {
        // A missing key reads as 1, which means the default layout; any stored value other than 1
        // selects the swapped layout.
        ConfigData.useDefaultControlLayout = PlayerPrefs.GetInt(ConfigData.useDefaultControlLayoutSaveKey, 1) == 1 ? true : false;

        leftControlLocalX = jumpButton.transform.localPosition.x;
        rightControlLocalX = actionButton.transform.localPosition.x;

        UpdateControlButtonLayout();
    }

    public void UpdateControlButtonLayout()
    {
        bool useDefaultLayout = ConfigData.useDefaultControlLayout;

        // The two target positions take their x from the captured values and their y from each
        // button's current position.
        Vector3 leftControlVector         = new Vector3(leftControlLocalX,  jumpButton.transform.localPosition.y, 0);
        Vector3 rightControlVector        = new Vector3(rightControlLocalX, actionButton.transform.localPosition.y, 0);
        Vector3 flippedLeftControlVector  = new Vector3(-1f, 1f, 1);

        // Default layout: jump at the left x, mirrored horizontally by the (-1, 1, 1) scale, and
        // action at the right x at normal scale. Swapped layout: action goes left and is mirrored,
        // and its icon child is mirrored too, so the two flips cancel and the icon keeps its
        // normal orientation.
        if (useDefaultLayout)
        {
            jumpButton.transform.localPosition = leftControlVector;
            jumpButton.transform.localScale = flippedLeftControlVector;

            actionButton.transform.localPosition = rightControlVector;
            actionButton.transform.localScale = Vector3.one;

            actionIcon.transform.localScale = Vector3.one;
        }
        else
        {
            jumpButton.transform.localPosition = rightControlVector;
            jumpButton.transform.localScale = Vector3.one;

            actionButton.transform.localPosition = leftControlVector;
            actionButton.transform.localScale = flippedLeftControlVector;

            actionIcon.transform.localScale = flippedLeftControlVector;
        }
    }

    ////////////////
    /// Buttons
    ////////////////

    public void DisableDrawInventoryButton()
    {
        // The drawer buttons' interaction is switched by base class helpers.
        DisableInteractionFromButton(drawInventoryButton);
    }

    public void EnableDrawInventoryButton()
    {
        EnableInteractionForButton(drawInventoryButton);
    }

    public void DisableDrawChatButton()
    {
        DisableInteractionFromButton(drawChatButton);
    }

    public void EnableDrawChatButton()
    {
        EnableInteractionForButton(drawChatButton);
    }

    public void SettingsButtonClicked()
    {
        // Each click handler returns before playing any sound when the base class says presses
        // should be ignored.
        if (ShouldWeHandleButtonPress() == false) return;

        ControllerHelper.audioManager.PlayButtonClick();
        ControllerHelper.rootUI.OnOrOffMenu(typeof(OptionsMenuUI));
    }

    public void PlayerListsButtonClicked()
    {
        if (ShouldWeHandleButtonPress() == false) return;

        ControllerHelper.audioManager.PlayButtonClick();
        ControllerHelper.rootUI.OnOrOffMenu(typeof(PlayerListsUI));
    }

    public void MessagessButtonClicked()
    {
        if (ShouldWeHandleButtonPress() == false) return;

        ControllerHelper.audioManager.PlayButtonClick();
    }

    public void ShopAndGemsButtonClicked()
    {
        if (ShouldWeHandleButtonPress() == false) return;

        ControllerHelper.rootUI.OnOrOffMenu(typeof(MainMenuShop));
        // The toggle above may have closed the shop or left no cached instance; the Unity boolean
        // check skips loading a category then.
        MainMenuShop shopMenu = (MainMenuShop)ControllerHelper.rootUI.GetMenufromCache(typeof(MainMenuShop));
        if (shopMenu) {
            MainMenuShopLogic logic = shopMenu.GetComponent<MainMenuShopLogic>();
            logic.LoadCategory((int)ShopCategory.Uusimmat);
        }

		ControllerHelper.audioManager.PlayButtonClick();
    }

    private void AfterShopWWWFinished(MainMenuShopLogic logic)
    {
        logic.LoadCategory((int)ShopCategory.Uusimmat);
        logic.onWWWFinished = null;
    }

    public void ChatHeadButtonClicked()
    {
        if (ShouldWeHandleButtonPress() == false) return;

        ControllerHelper.audioManager.PlayButtonClick();
    }

    public void ChatButtonClicked(ChatUI chatUI)
    {
        if (ShouldWeHandleButtonPress() == false) return;

        ControllerHelper.audioManager.PlayButtonClick();
        // The chat controller's return value picks the look: true shows the chat-style button
        // sprite and hides the icon, false restores the plain sprite and the icon.
        if (chatControl.OnChatInputFieldButtonClicked(chatUI))
        {
            chatButton.image.sprite = ControllerHelper.uiSpriteStorage.chatSmallHudButton;
            chatIcon.gameObject.SetActive(false);
        }
        else
        {
            chatButton.image.sprite = ControllerHelper.uiSpriteStorage.smallHudButton;
            chatIcon.gameObject.SetActive(true);
        }
    }

    public void SetChatButtonImage(bool isChatOpen)
    {
        // Uses the same sprite and icon mapping as ChatButtonClicked, for callers that change chat
        // state directly.
        chatButton.image.sprite = isChatOpen ? ControllerHelper.uiSpriteStorage.chatSmallHudButton : ControllerHelper.uiSpriteStorage.smallHudButton;
        chatIcon.gameObject.SetActive(!isChatOpen);
    }

    public RectTransform GetChannelSettingsGroup()
    {
        // The Unity null check also catches a destroyed object, in which case the group is looked
        // up again.
        if (channelSettingsGroup == null)
        {
            channelSettingsGroup = FindComponent<RectTransform>("-- Chat Drawer --/ChatDrawer/ChannelSettingsGroup");
        }

        return channelSettingsGroup;
    }

    public void ExpressionsButtonClicked()
    {
        if (ShouldWeHandleButtonPress() == false) return;

        ControllerHelper.audioManager.PlayButtonClick();
        // Uses the same sprite and icon mapping as the chat button, driven by the expressions
        // menu's return value.
        if (chatControl.OnExpressionsMenuButtonClicked())
        {
            expressionsButton.image.sprite = ControllerHelper.uiSpriteStorage.expressionsSmallHudButton;
            expressionsIcon.gameObject.SetActive(false);
        }
        else
        {
            expressionsButton.image.sprite = ControllerHelper.uiSpriteStorage.smallHudButton;
            expressionsIcon.gameObject.SetActive(true);
        }
    }

    public void ZoomButtonClicked()
    {
        if (ShouldWeHandleButtonPress() == false) return;

        ControllerHelper.audioManager.PlayButtonClick();
        ControllerHelper.jalvovikCamera.ChangeZoomLevel();
    }

    public void OnButtonOverDownNew(int button)
    {
        // The button id is passed to the world controller unchanged.
        ControllerHelper.worldController.OnButtonOverDown(button);
    }

    public void OnButtonDownNew(int button)
    {
        ControllerHelper.worldController.OnButtonDown(button);
    }

    public void OnButtonUpNew(int button)
    {
        ControllerHelper.worldController.OnButtonUp(button);
    }

    public bool GetShouldWeHandleButtonPress()
    {
        // Public access to the base class's press guard.
        return ShouldWeHandleButtonPress();
    }

    public override void HardwareBackButtonPressed()
    {
        // Acts only while this screen is the topmost menu. It closes a full-screen chat first,
        // otherwise a full-screen inventory, so one press closes at most one drawer.
        if (ControllerHelper.rootUI.GetTopMostMenuItem() != typeof(GameplayUI))
        {
            return;
        }

        if (chatControl.GetVisibilityState() == UIDrawerVisibilityState.FullScreen)
        {
            chatControl.DrawerButtonClicked();
        }
        else if (inventoryControl.GetVisibilityState() == UIDrawerVisibilityState.FullScreen)
        {
            inventoryControl.DrawerButtonClicked();
        }
    }

    public ChatControl GetChatControl() {
        return chatControl;
    }

    public InventoryControl GetInventoryControl() {
        return inventoryControl;
    }

    public AchievementUnlockedNotification GetAchievementNotification()
    {
        return achievementNotification;
    }

    public void ShowAchievementsNotificationIcon(bool show)
    {
        // The icon is null-checked here, unlike the other elements, because this method can be
        // called from other screens.
        if (achievementNotificationIcon != null)
        {
            achievementNotificationIcon.gameObject.SetActive(show);
        }
    }
}
