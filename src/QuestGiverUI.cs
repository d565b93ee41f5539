/*
 * Runs a quest-giver menu. When it is shown it scales itself up, reads the player's stored quest
 * state, and picks what to display: buttons, requirement icons, a prize icon and a wave progress
 * bar. It also types out the NPC's speech one character at a time and plays matching animations on
 * a UI copy of the NPC. Button listeners added in SetupMenu lead to starting the quest, to
 * alternative-payment confirmations, or to HandleQuestComplete, which hides the page and sends a
 * phase-complete message. The server's reply arrives in HandleQuestCompletedMessage, which updates
 * the local inventory and phase when needed and rebuilds the page. The static questGiver,
 * currentMapPoint and questNPCVisualType must be set before the menu opens.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using Prime31.ZestKit;
using System.Collections.Generic;
using TMPro;
using Kernys.Bson;

public class QuestGiverUI : BaseMenuUI {

    /// <summary>
    /// Static and shared by every instance. Nearly every method dereferences it without a null
    /// check, so it must be assigned before the menu is enabled or shown.
    /// </summary>
    public static QuestGivers.QuestGiver questGiver = null;
    /// <summary>
    /// Map cell of the NPC in the world. The world controller uses it to make that NPC cheer once
    /// the questline has ended.
    /// </summary>
    public static BasicTypes.Vector2i currentMapPoint = BasicTypes.Vector2i.GetZero();
    /// <summary>
    /// Passed to the world controller when OnEnable creates the UI copy of the NPC.
    /// </summary>
    public static QuestNPCVisualType questNPCVisualType = QuestNPCVisualType.Leprechaun;

    /// <summary>
    /// Target scale of the hide tween. showScale is replaced in SetupMenu by the global scale
    /// factor, which may be shrunk there to fit the screen width.
    /// </summary>
    private Vector3 hiddeScale = Vector3.zero;
    private Vector3 showScale = Vector3.one;
    //UI Parts
    public RectTransform rootRect;
    public Button startQuestButton;
    public Button cancelQuestPhaseCompleteButton;
    public Button completeQuestPhaseButton;
    public Button questOkButton;
    public Button questEndButton;
    public TextMeshProUGUI speechBubbleText;
    public TextMeshProUGUI titleText;
    public HorizontalLayoutGroup requirementList;
    public Image prizeImage;
    public Image requirementsPrefab;
    /// <summary>
    /// SetupMenu appends four hidden instances. ShowQuestItemsLayer fills them in requirement
    /// order, and OnDisable hides them all again.
    /// </summary>
    public List<Image> requirementImages;
    public RectTransform altRequirementsParent;
    /// <summary>
    /// These three lists are indexed together in ShowAlternativePayLayer: entry i of the buttons,
    /// labels and icons all describe the i-th alternative requirement.
    /// </summary>
    public List<Button> altRequirementsButtons;
    public List<TextMeshProUGUI> altRequirementsLabels;
    public List<Image> altRequirementsIcons;
    public Image questNPCSlotImage;

    /// <summary>
    /// Created in OnEnable, and its root object is destroyed in OnDisable. It stays null when the
    /// world controller is missing or returns nothing, which is why every use checks it for null.
    /// </summary>
    private QuestNPCRenderingForUI questNPCRendererForUI;

    /// <summary>
    /// Seconds the world NPC cheers before it returns to idle.
    /// </summary>
    private float cheerAnimationLength = 10.0f;

    //UI Animations
    private ITween<Vector3> questGiverUIAnimation;
    /// <summary>
    /// Handle of the running typing coroutine. TextToSpeech clears it only when it finishes typing
    /// naturally.
    /// </summary>
    private Coroutine textToSpeechHandle;

    [Header("Quest End State Images")]
    public GameObject questEndBackground;
    [Header("Normal State Images")]
    public GameObject questOnGoingBackground;

    /// <summary>
    /// Keeps the whole line so that StopTextToSpeech can show it at once when typing is cut short.
    /// </summary>
    private string fullSpeechbubbleText;

    public GameObject waveProgressParent;
    public TextMeshProUGUI waveProgressTitleText;
    public Progressbar waveProgressBar;
    public TextMeshProUGUI waveProgressBarProgressText;

    public TextMeshProUGUI questlineCompletedText;

    public TextMeshProUGUI altRequirementsTitleText;

    /// <summary>
    /// dialogue holds the start text split on the "[NEXT PAGE]" marker, and currentSpeechPage is
    /// the index of the page on screen. When dialogue is null, the start button starts the quest
    /// immediately.
    /// </summary>
    private int currentSpeechPage;
    private string[] dialogue;

    public Image ribbonLeft;
    public Image ribbonMiddle;
    public Image ribbonRight;

    /// <summary>
    /// Format arguments are the amount with thousands separated by spaces, the item name, and the
    /// phase's translated confirm text.
    /// </summary>
    private static string confirmPaymentDefaultText = "Are you sure you want to spend {0} {1}s to {2}?";
    /// <summary>
    /// Requirement id picked in the last HandleQuestComplete call. It is null when the plain
    /// complete button was used, and it is read through GetCurrentLocalPaymentSelection.
    /// </summary>
    private static string currentRequirementSelectionId;
    private static string altRequirementsTitleDefaultText = "{0} with:";

    /// <summary>
    /// Animation the UI NPC settles into after talking, and the one StopTextToSpeech switches to
    /// when the player skips the typing.
    /// </summary>
    private QuestNPC.QuestNPCBodyAnimationType nextNPCAnimation = QuestNPC.QuestNPCBodyAnimationType.HoldStuff;


    private void Start()
    {
        // Subscribed here and removed only in OnDestroy, so the subscription survives OnDisable
        // and the handler can run while the menu is hidden.
        ControllerHelper.networkClient.onQuestCompletedMessage += HandleQuestCompletedMessage;
    }

    private void OnEnable()
    {
        if (ControllerHelper.worldController != null)
        {
            // The NPC copy is spawned far off at (-1000,-1000) and handed questNPCSlotImage as its
            // image.
            questNPCRendererForUI = ControllerHelper.worldController.CreateQuestNPCRenderingForUI(questNPCVisualType,new Vector3(-1000,-1000,0));
            if (questNPCRendererForUI != null)
            {
                questNPCRendererForUI.image = questNPCSlotImage;
                questNPCRendererForUI.Activate();
            }
        }
    }


    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }


    /// <summary>
    /// The two backgrounds are mutually exclusive, so each switch sets both objects.
    /// </summary>
    private void ShowQuestOnGoingBackground()
    {
        questEndBackground.gameObject.SetActive(false);
        questOnGoingBackground.gameObject.SetActive(true);
    }

    private void ShowQuestEndBackground()
    {
        questEndBackground.gameObject.SetActive(true);
        questOnGoingBackground.gameObject.SetActive(false);
    }


    /// <summary>
    /// Tries to move the player into the tower world, allowing up to five failed attempts. If every
    /// attempt fails, it falls back to another world at a fixed portal entry point, and a failure
    /// there loads the title scene.
    /// </summary>
    private IEnumerator TryToJoinQuestWorld()
    {
        int tries = 5;
        bool retry = true;
        bool success = false;

        // The loader counts as idle once its pending fail action is cleared. Each attempt waits on
        // this before deciding whether to retry.
        System.Func<bool> waitPredicate = () => SceneLoader.potentialNewTargetFailAction == null;

        NetworkClient.joinWorldOnConnect = null;

        while (retry)
        {
            if (!success)
            {
                // The fail callback costs one of the five tries and the success callback ends the
                // loop. Once success is true, no further join request is sent.
                SceneLoader.CheckIfWeCanGoFromWorldToWorld(ConfigData.GetWorldNameFromWorldType(WorldType.HalloweenTower),
                    string.Empty,
                    failWrj =>
                    {
                        Debug.Log("Failed to join Tower: " + failWrj.ToString());
                        tries--;
                    },
                    true,
                    successWrj =>
                    {
                        success = true;
                    });
            }

            yield return new WaitUntil(waitPredicate);
            // Trace: tries starts at 5 and each failure lowers it. After the fifth failure tries
            // is 0, so retry becomes false and the fallback below runs.
            retry = !success && tries > 0;
        }

        if (!success)
        {
            //wait finish all possible current scene joinning
            yield return new WaitUntil(waitPredicate);

            // Fallback path. The loading text is set first so the player sees why they are being
            // moved elsewhere.
            LoadingScreenController.SetText("World unavailable (2), please try again later");
            SceneLoader.CheckIfWeCanGoFromWorldToWorld(ConfigData.GetWorldNameFromWorldType(WorldType.Igor),
                ConfigData.halloweencastlePortalEntryPointID,
                failWrj =>
                {
                    Debug.Log("Failed to join Quest World: " + failWrj.ToString());
                    SceneLoader.LoadTitleScene();
                });
        }
    }

    /// <summary>
    /// Handles the server's answer to a completed phase or started quest. There are three cases: a
    /// simple quest, a questline that just ended, and an ongoing questline with further phases. A
    /// message with no phase key only reopens the page and toggles the menu.
    /// </summary>
    private void HandleQuestCompletedMessage(Kernys.Bson.BSONObject currentMessage)
    {
        if (currentMessage.ContainsKey(NetStrings.QuestPhaseKey))
        {
            // The phase state travels as an int32 and is cast straight to the enum.
            PlayerData.Quest.PhaseState currentState = (PlayerData.Quest.PhaseState)currentMessage[NetStrings.QuestPhaseKey].int32Value;

            // Simple quests skip the prize flow: on success the page reopens and the coroutine
            // starts joining the tower world. An unsuccessful reply does nothing further here.
            if(questGiver.IsSimpleQuest()){

                if (currentMessage.ContainsKey(NetStrings.Success) && currentMessage[NetStrings.Success].boolValue)
                {
                    ShowPage();
                    StartCoroutine(TryToJoinQuestWorld());
                }

            }
            else if (currentState == PlayerData.Quest.PhaseState.Ended)
            {
                // The questline has just ended. The page is rebuilt into the completed layer, and
                // the NPC cheers for 99 seconds before settling back into cheering.
                LoadingScreenController.HideLoading();
                HideAllLayers();
                ShowNextQuestLayer();
                ShowPage();
                PlayQuestNPCAnimationForUI(QuestNPC.QuestNPCBodyAnimationType.Cheer, 99, QuestNPC.QuestNPCBodyAnimationType.Cheer);

                // For an ended questline, analytics records the questline length as the phase
                // number.
                DeltaDNAHelper.Instance.RecordQuestPhaseComplete(questGiver.GetID(), (short)questGiver.GetQuestlineLength());
            }
            else
            {
                // A middle phase was completed. The prize popup opens and the local inventory is
                // updated to match what the server granted.
                LoadingScreenController.HideLoading();

                // Both variables read the same component. It still holds the prize that
                // ShowQuestItemsLayer or ShowPrizeItemsLayer put there when the page was built.
                QuestItemUI mainPrizeItem = prizeImage.GetComponent<QuestItemUI>();
                QuestItemUI questItemUi = prizeImage.GetComponent<QuestItemUI>();

                // HandleItemClaimed unsubscribes itself, so each completion adds exactly one
                // listener.
                ClaimPrizeUI.OnClaimButtonClick += HandleItemClaimed;
                ClaimPrizeUI.SetPrizeItem(
                    questItemUi.GetQuestBlockString(),
                    questItemUi.GetQuestItemType(),
                    (int)mainPrizeItem.GetQuestItemAmount()
                );

                ControllerHelper.rootUI.OnOrOffMenu(typeof(ClaimPrizeUI));
                ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.ClaimMainPrize);

                //Remove quest items from inventory;
                for (int k = 0; k < requirementImages.Count; k++)
                {
                    // Only active slots hold requirements of the current phase, since unused slots
                    // stay hidden. Each active slot's amount is removed from the local inventory.
                    if (!requirementImages[k].gameObject.activeSelf)
                        continue;

                    QuestItemUI questItemUI = requirementImages[k].GetComponent<QuestItemUI>();
                    // Block type and inventory item type are packed into one int and unpacked
                    // again to build the key.
                    PlayerData.InventoryKey inventoryKey = PlayerData.InventoryKey.IntToInventoryKey
                        (PlayerData.InventoryKey.BlockTypeAndInventoryItemTypeToInt
                        (questItemUI.GetQuestBlockType(), QuestGivers.QuestItemTypeToInventoryType(questItemUI.GetQuestItemType())));
                    StaticPlayer.playerData.RemoveItemsFromInventory(inventoryKey, questItemUI.GetQuestItemAmount());
                }
                // The prize is added locally with a fresh data instance for block types that need
                // one.
                StaticPlayer.playerData.AddItemToInventory(mainPrizeItem.GetQuestBlockType(), QuestGivers.QuestItemTypeToInventoryType(mainPrizeItem.GetQuestItemType()), mainPrizeItem.GetQuestItemAmount(), InventoryDataFactory.SpawnDataClassForEnum(mainPrizeItem.GetQuestBlockType()));
                // Block types with a data class also request their data from the server.
                if (InventoryDataFactory.DoesEnumNeedDataClass(mainPrizeItem.GetQuestBlockType()))
                    OutgoingMessages.SendGetInventoryDataMessage(new PlayerData.InventoryKey(mainPrizeItem.GetQuestBlockType(), ConfigData.GetBlockTypeInventoryItemType(mainPrizeItem.GetQuestBlockType())));

                // The local phase is advanced first, so analytics records the new phase number.
                StaticPlayer.playerData.StartQuestNextPhase(questGiver.GetID());
                DeltaDNAHelper.Instance.RecordQuestPhaseComplete(questGiver.GetID(), StaticPlayer.playerData.GetCurrentQuestPhase(questGiver.GetID()));

            }

        }
        else
        {
            // No phase key was present: hide loading, rescale the page and toggle this menu.
            LoadingScreenController.HideLoading();
            ShowPage();
            ControllerHelper.rootUI.OnOrOffMenu(typeof(QuestGiverUI));
            
        }

    }

    /// <summary>
    /// Called once when the prize popup's claim button is pressed. It rebuilds the page for the
    /// next phase and scales it back in.
    /// </summary>
    private void HandleItemClaimed(ClaimPrizeUI ui)
    {
        ClaimPrizeUI.OnClaimButtonClick -= HandleItemClaimed;

        HideAllLayers();
        ShowNextQuestLayer();

        ControllerHelper.audioManager.PlayButtonClick();

        ShowPage();

    }

    /// <summary>
    /// Builds the fixed parts of the menu once: the final scale, four requirement slots, the prize
    /// position and the button listeners.
    /// </summary>
    protected override void SetupMenu(int width, int height)
    {
        base.SetupMenu(width, height);

        float finalGlobalScaleFactor = globalScaleFactor;

        Image root = FindComponent<Image>(transform, "Root/NormalQuestLayer/Ribbon");
        Image endLeft = FindComponent<Image>(root.transform, "EndLeft");

        if (root != null && endLeft != null)
        {
            // Half the ribbon width plus its end piece must fit in half the screen. Example:
            // ribbon 800, end 100, factor 1.5 gives (400+100)*1.5 = 750. On a 1280 screen,
            // overflow = 750-640 = 110, so the factor becomes 1.5*640/750 = 1.28.
            float currWidth = ((root.rectTransform.sizeDelta.x/2) + endLeft.rectTransform.sizeDelta.x) * finalGlobalScaleFactor;
            float overflow = currWidth - Screen.width/2;

            if (overflow > 0)
            {
                // Screen.width/2 is integer division, so an odd width such as 1281 counts as 640.
                finalGlobalScaleFactor *= (Screen.width / 2) / currWidth;
                Debug.Log("Fixed QuestGiverUI scale: Overflow.");
            }
        }


        showScale = Vector3.one * finalGlobalScaleFactor;
        // Starts collapsed; DoShowAnimation tweens it from zero to showScale.
        transform.localScale = Vector3.zero;


        // Four slots are created, all hidden until ShowQuestItemsLayer fills them.
        for (int i = 0; i < 4; i++)
        {
            Image image = Instantiate(requirementsPrefab, requirementList.transform);
            QuestItemUI questItemUi = image.GetComponent<QuestItemUI>();
            questItemUi.progressBar.Start(); // workaround to make sure bar is filled at zero when area was (re)initialized, b/c anim. comp. start delayed
            questItemUi.SetupScale(height, 1);

            image.transform.localScale = Vector3.one;
            image.gameObject.SetActive(false);

            requirementImages.Add(image);
        }

        prizeImage.GetComponent<QuestItemUI>().SetupScale(height, 1);

        //Recenter
        float newAnchoredX = prizeImage.rectTransform.anchoredPosition.x + prizeImage.rectTransform.rect.width*(1-prizeImage.transform.localScale.x);
        // The prize image moves right by its width times (1 - scale) and down by its height times
        // (1 - scale). Example: width 100 at scale 0.8 moves 20 units right.
        float newAnchoredY = prizeImage.rectTransform.anchoredPosition.y - prizeImage.rectTransform.rect.height*(1-prizeImage.transform.localScale.y);
        prizeImage.rectTransform.anchoredPosition = new Vector3(newAnchoredX, newAnchoredY);

        questOkButton.onClick.AddListener(HandleQuestOkButton);
        startQuestButton.onClick.AddListener(HandleQuestStartButton);
        cancelQuestPhaseCompleteButton.onClick.AddListener(HandleQuestPhaseCancelButton);
        // Wrapped in a lambda so chosenPayment keeps its null default, meaning no alternative
        // payment was chosen.
        completeQuestPhaseButton.onClick.AddListener(() => HandleQuestComplete());
        // The end button reuses the Ok handler, so on the ended layer it simply closes the menu.
        questEndButton.onClick.AddListener(HandleQuestOkButton);

    }

    private void OnDestroy()
    {
        questOkButton.onClick.RemoveAllListeners();
        startQuestButton.onClick.RemoveAllListeners();
        cancelQuestPhaseCompleteButton.onClick.RemoveAllListeners();
        completeQuestPhaseButton.onClick.RemoveAllListeners();

        // Removing the handler keeps a destroyed menu from receiving later quest-completed
        // messages.
        ControllerHelper.networkClient.onQuestCompletedMessage -= HandleQuestCompletedMessage;
    }

    /// <summary>
    /// Clears every layer and leaves only the end button, which closes the menu.
    /// </summary>
    private void ShowQuestEndedLayer()
    {
        HideAllLayers();
        questEndButton.gameObject.SetActive(true);
    }


    /// <summary>
    /// Waits one frame, then tweens the menu to zero scale. The completion handler recovers this
    /// instance from the tween context set in QuestGiverUIAnimation and calls HideCompleted.
    /// </summary>
    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        yield return null;

        Action<ITween<Vector3>> doAfter = (ITween<Vector3> tween) =>
        {
            QuestGiverUI questGiverUI = ((QuestGiverUI)tween.context);
            questGiverUI.HideCompleted();
        };

        QuestGiverUIAnimation(hiddeScale, MenuTweenState.Hidden, false, doAfter);
    }


    /// <summary>
    /// Runs after the hide tween finishes: it marks the menu hidden, shuts down the NPC copy, and
    /// deactivates the object.
    /// </summary>
    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;

        if (questNPCRendererForUI != null)
        {
            questNPCRendererForUI.Deactivate();
        }
        PlayerData.Quest.PhaseState playerPhaseState = StaticPlayer.playerData.QuestPhaseState(questGiver.GetID());

        if (playerPhaseState == PlayerData.Quest.PhaseState.Ended)
        {
            // When the questline is over, the NPC in the world cheers for cheerAnimationLength
            // seconds and then idles.
            ControllerHelper.worldController.PlayQuestNPCAnimation(currentMapPoint, QuestNPC.QuestNPCBodyAnimationType.Cheer, cheerAnimationLength, QuestNPC.QuestNPCBodyAnimationType.Idle);
        }


        gameObject.SetActive(false);

        if (ControllerHelper.worldButtonsUI != null)
        {
            // World buttons are refreshed so they reflect the quest state after the menu closes.
            ControllerHelper.worldButtonsUI.ForceUpdate();
        }

    }


    /// <summary>
    /// Reveals the text over time, one visible character per step once more than 0.03 s has built
    /// up. Each step adds Time.fixedDeltaTime and waits one fixed update. With a fixed step of
    /// 0.02, the first character appears at once, the next waits two steps (0.04 &gt; 0.03), and so
    /// on.
    /// </summary>
    private IEnumerator TextToSpeech(string textToSpeech)
    {
        fullSpeechbubbleText = textToSpeech;
        speechBubbleText.text = string.Empty;

        float characterTime = 0.03f;

        int characterCount = textToSpeech.Length;
        float timer = 0;
        bool tagSkipMode = false;
        bool endTag = false;

        for (int i = 0; i < characterCount; i++)
        {
            endTag = false;

            // Rich-text tags from '<' to '>' are copied whole in the same step, so TextMeshPro
            // never shows half a tag.
            if (textToSpeech[i] == '<')
            {
                tagSkipMode = true;
            }

            if (textToSpeech[i] == '>')
            {
                tagSkipMode = false;
                endTag = true;
            }

            if (tagSkipMode || endTag)
            {
                speechBubbleText.text += textToSpeech[i];
                // continue skips both the timer and the yield, so all characters of a tag land
                // without a wait.
                continue;
            }
            else
            {
                // The first character is shown immediately, and later ones only after the timer
                // passes characterTime.
                if (i == 0 || timer > characterTime)
                {
                    speechBubbleText.text += textToSpeech[i];
                    timer = 0;
                }
                else
                {
                    // Holds the index so the same character is tried again on the next fixed step.
                    i--;
                }
            }

            timer += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }

        // Reached only when all text was typed. Stopping the coroutine from outside leaves the old
        // handle in place.
        textToSpeechHandle = null;

    }

    /// <summary>
    /// Skips the typing: it stops the coroutine, shows the stored full line, and moves the NPC to
    /// nextNPCAnimation with a one-second follow-up time.
    /// </summary>
    public void StopTextToSpeech()
    {
        if (textToSpeechHandle != null)
        {
            StopCoroutine(textToSpeechHandle);
        }
        speechBubbleText.text = fullSpeechbubbleText;

        PlayQuestNPCAnimationForUI(nextNPCAnimation, 1, nextNPCAnimation);
    }


    /// <summary>
    /// Only one typing coroutine runs at a time; a new line replaces the one being typed.
    /// </summary>
    private void StartTextToSpeech(string text)
    {
        if (textToSpeechHandle != null)
        {
            StopCoroutine(textToSpeechHandle);
        }
        textToSpeechHandle = StartCoroutine(TextToSpeech(text));
    }


    /// <summary>
    /// Picks and fills the layer that matches the player's quest state, then starts the speech and
    /// the NPC animation. textToSpeechMultiplier is 0.03 per character, matching TextToSpeech's
    /// character time. So a 120-character line gives 3.6 seconds of talking before the NPC switches
    /// animation.
    /// </summary>
    private void ShowNextQuestLayer()
    {
        bool questStarted = StaticPlayer.playerData.IsQuestStarted(questGiver.GetID());
        float textToSpeechMultiplier = 0.03f;
        questlineCompletedText.gameObject.SetActive(false);

        currentSpeechPage = 0;
        dialogue = null;
        // A quest that has not started is always shown from phase 0.
        QuestGivers.QuestGiverPhase questGiverPhase = questStarted ? questGiver.GetPhaseInfo(StaticPlayer.playerData.GetCurrentQuestPhase(questGiver.GetID())) : questGiver.GetPhaseInfo(0);

        // With no phase, or its required event inactive, the NPC only says the unavailable text
        // over the plain Ok layer.
        if (questGiverPhase == null || !questGiverPhase.IsRequiredEventActive())
        {
            titleText.text = TextManager.GetText("No Quests");
            StartTextToSpeech(TextManager.GetText(questGiver.GetUnavailableText()));
            textToSpeechMultiplier *= TextManager.GetText(questGiver.GetUnavailableText()).Length;
            ShowQuestOnGoingBackground();
            ShowQuestOnGoingLayer();
            waveProgressParent.SetActive(false);
            return;
        }

        if (questStarted)
        {
            short currentQuestPhase = 0;
            PlayerData.Quest.PhaseState phaseState = PlayerData.Quest.PhaseState.OnGoing;

            // Simple quests keep the OnGoing default, because their stored phase state is never
            // read here.
            currentQuestPhase = StaticPlayer.playerData.GetCurrentQuestPhase(questGiver.GetID());
            if(!questGiver.IsSimpleQuest())
                phaseState = StaticPlayer.playerData.QuestPhaseState(questGiver.GetID());

            bool playerCanCompletePhase = questGiver.CheckCanPlayerCompletePhase(currentQuestPhase, StaticPlayer.playerData);

            if (questGiverPhase == null || !questGiverPhase.IsRequiredEventActive())
            {
                titleText.text = TextManager.GetText("No Quests");
                StartTextToSpeech(TextManager.GetText(questGiver.GetUnavailableText()));
                textToSpeechMultiplier *= TextManager.GetText(questGiver.GetUnavailableText()).Length;
                ShowQuestOnGoingBackground();
                ShowQuestOnGoingLayer();
                waveProgressParent.SetActive(false);
                return;
            }
            else
            {
                if (questGiverPhase != null)
                {
                    int waveToTry = questGiverPhase.GetWave();
                    // Each wave has its own ribbon sprites. When none exist for the wave, the
                    // previous sprites stay.
                    UISpriteStorage.QuestWaveRibbonSprites questRibbonSprites = ControllerHelper.uiSpriteStorage.GetQuestWaveRibbonSprites(waveToTry);

                    if (questRibbonSprites != null)
                    {
                        ribbonLeft.sprite = questRibbonSprites.ribbonLeft;
                        ribbonMiddle.sprite = questRibbonSprites.ribbonMiddle;
                        ribbonRight.sprite = questRibbonSprites.ribbonRight;
                    }
                }

                // The questline has ended: show the completed title and end text, and cheer in
                // both the UI copy and the world.
                if (phaseState == PlayerData.Quest.PhaseState.Ended)
                {
                    questlineCompletedText.gameObject.SetActive(true);
                    ShowQuestEndBackground();

                    ShowQuestEndedLayer();

                    //In case this is the end of the quest should be lead to end text
                    questGiverPhase = questGiver.GetPhaseInfo(0);

                    // This one quest id gets a hand-written title; every other id becomes "<ID>'S
                    // QUEST - COMPLETED" in upper case.
                    if (questGiver.GetID() == "Summer")
                    {
                        titleText.text = "Cart Hunt - Quest Completed!";
                    }
                    else
                    {
                        titleText.text = questGiver.GetID() + "'S QUEST - COMPLETED";
                        titleText.text = titleText.text.ToUpper();
                    }
                    StartTextToSpeech(TextManager.GetText(questGiverPhase.EndDescription).ToString());
                    textToSpeechMultiplier *= TextManager.GetText(questGiverPhase.EndDescription).Length;
                    nextNPCAnimation = QuestNPC.QuestNPCBodyAnimationType.Idle;
                    // The UI NPC cheers for as long as the text takes to type, then idles.
                    PlayQuestNPCAnimationForUI(QuestNPC.QuestNPCBodyAnimationType.Cheer, textToSpeechMultiplier, nextNPCAnimation);
                    ControllerHelper.worldController.PlayQuestNPCAnimation(currentMapPoint, QuestNPC.QuestNPCBodyAnimationType.Cheer, cheerAnimationLength, QuestNPC.QuestNPCBodyAnimationType.Idle);
                    waveProgressParent.SetActive(false);
                }
                else if (!questGiverPhase.DoesQuestPhaseHaveRequirements())
                {
                    // A phase without requirements is an info page. Its start text may span
                    // several pages, which the start button steps through.
                    Debug.Log("Quest phase doesn't have requirements, show quest starting UI");
                    // Splits on the literal "[NEXT PAGE]" marker. A page may begin with a
                    // bracketed item spec that HandleQuestStartButton reads.
                    dialogue = TextManager.GetText(questGiverPhase.StartDescription).Split(new string[] { "[NEXT PAGE]" }, StringSplitOptions.None);
                    titleText.text = TextManager.GetText(questGiverPhase.StartTitle);
                    StartTextToSpeech(TextManager.GetText(dialogue[0]));
                    textToSpeechMultiplier *= TextManager.GetText(dialogue[0]).Length;
                    ShowStartQuestLayer();
                    PlayQuestNPCAnimationForUI(QuestNPC.QuestNPCBodyAnimationType.Talk, textToSpeechMultiplier, QuestNPC.QuestNPCBodyAnimationType.Eat);
                    waveProgressParent.SetActive(true);
                    SetupWaveProgress(questGiverPhase.myQuestStep,questGiver.GetWaveStepCount(questGiverPhase.GetWave()),questGiverPhase.GetWave());
                }
                else if (phaseState == PlayerData.Quest.PhaseState.NotStarted || !playerCanCompletePhase)
                {
                    // Not started, or the player lacks the items: show the requirements and the
                    // ongoing Ok layer.
                    titleText.text = TextManager.GetText(questGiverPhase.StartTitle);
                    StartTextToSpeech(TextManager.GetText(questGiverPhase.StartDescription));
                    textToSpeechMultiplier *= TextManager.GetText(questGiverPhase.StartDescription).Length;
                    // An ongoing phase with more than one requirement shows alternative payment
                    // buttons instead of the requirement list and wave bar.
                    if (phaseState == PlayerData.Quest.PhaseState.OnGoing && questGiverPhase.GetCompleteRequirements().Count > 1)
                    {
                        ShowPrizeItemsLayer();
                        ShowAlternativePayLayer();
                    }
                    else
                    {
                        ShowQuestItemsLayer();
                        ShowQuestOnGoingLayer();
                        waveProgressParent.SetActive(true);
                        SetupWaveProgress(questGiverPhase.myQuestStep, questGiver.GetWaveStepCount(questGiverPhase.GetWave()), questGiverPhase.GetWave());
                        altRequirementsTitleText.gameObject.SetActive(false);
                    }
                    nextNPCAnimation = QuestNPC.QuestNPCBodyAnimationType.HoldStuff;
                    PlayQuestNPCAnimationForUI(QuestNPC.QuestNPCBodyAnimationType.HoldStuffTalk, textToSpeechMultiplier, nextNPCAnimation);
                }
                else if (playerCanCompletePhase && phaseState == PlayerData.Quest.PhaseState.OnGoing)
                {
                    // The player can complete the phase: switch to the end title and text, and
                    // offer complete and cancel buttons.
                    questGiverPhase = questGiver.GetPhaseInfo(currentQuestPhase);
                    titleText.text = TextManager.GetText(questGiverPhase.EndTtitle);
                    StartTextToSpeech(TextManager.GetText(questGiverPhase.EndDescription));
                    textToSpeechMultiplier *= TextManager.GetText(questGiverPhase.EndDescription).Length;
                    if (phaseState == PlayerData.Quest.PhaseState.OnGoing && questGiverPhase.GetCompleteRequirements().Count > 1)
                    {
                        ShowPrizeItemsLayer();
                        ShowAlternativePayLayer();
                    }
                    else
                    {
                        ShowQuestItemsLayer();
                        ShowQuestCompletedLayer();
                        waveProgressParent.SetActive(true);
                        SetupWaveProgress(questGiverPhase.myQuestStep, questGiver.GetWaveStepCount(questGiverPhase.GetWave()), questGiverPhase.GetWave());
                        altRequirementsTitleText.gameObject.SetActive(false);
                    }
                    nextNPCAnimation = QuestNPC.QuestNPCBodyAnimationType.HoldStuff;
                    PlayQuestNPCAnimationForUI(QuestNPC.QuestNPCBodyAnimationType.HoldStuffTalk, textToSpeechMultiplier, nextNPCAnimation);
                }
            }
        }
        else
        {
            // The quest has not started: show the paged start dialogue with the start button.
            dialogue = TextManager.GetText(questGiverPhase.StartDescription).Split(new string[] { "[NEXT PAGE]" }, StringSplitOptions.None);
            titleText.text = TextManager.GetText(questGiverPhase.StartTitle);
            StartTextToSpeech(dialogue[0]);
            textToSpeechMultiplier *= dialogue[0].Length;
            ShowStartQuestLayer();
            PlayQuestNPCAnimationForUI(QuestNPC.QuestNPCBodyAnimationType.Talk, textToSpeechMultiplier, QuestNPC.QuestNPCBodyAnimationType.HoldStuff);


            // Questline quests show wave progress, while simple quests show phase 1's prize
            // instead.
            if (!questGiver.IsSimpleQuest())
            {
                waveProgressParent.SetActive(true);
                SetupWaveProgress(questGiverPhase.myQuestStep, questGiver.GetWaveStepCount(questGiverPhase.GetWave()), questGiverPhase.GetWave());
            }else{
                ShowPrizeItemsLayer(questGiver.GetPhaseInfo(1));
            }
        }
    }


    void ShowCompleted()
    {
        // Completion handler of the show tween; it marks the menu fully visible.
        tweenState = MenuTweenState.Visible;
    }


    /// <summary>
    /// Fills the requirement slots in the dictionary's enumeration order and puts the first prize
    /// into the prize image. With no phase given, it uses the player's current phase, or phase 0 if
    /// the quest has not started.
    /// </summary>
    void ShowQuestItemsLayer(QuestGivers.QuestGiverPhase phase = null)
    {
        requirementList.gameObject.SetActive(true);
        prizeImage.gameObject.SetActive(true);

        bool questStarted = StaticPlayer.playerData.IsQuestStarted(questGiver.GetID());

        if (phase == null)
        {
            phase = questStarted ? questGiver.GetPhaseInfo(StaticPlayer.playerData.GetCurrentQuestPhase(questGiver.GetID())) : questGiver.GetPhaseInfo(0);
        }

        Dictionary<string, QuestGivers.QuestItem> requirements = phase.GetCompleteRequirements();
        IEnumerator<KeyValuePair<string, QuestGivers.QuestItem>> requirementEnumerator = requirements.GetEnumerator();

        //Setup requirement items
        for (int i = 0; i < requirements.Count; i++)
        {
            if (!requirementEnumerator.MoveNext())
                break;

            Image scrollViewItem = requirementImages[i];
            QuestItemUI questItemUi = scrollViewItem.GetComponent<QuestItemUI>();
            questItemUi.SetItem(requirementEnumerator.Current.Value);
            questItemUi.gameObject.SetActive(true);
        }

        //Setup main prize item
        QuestItemUI mainPrizeItem = prizeImage.GetComponent<QuestItemUI>();
        Dictionary<string, QuestGivers.QuestItem> prizes = phase.GetPrizes();
        IEnumerator<KeyValuePair<string, QuestGivers.QuestItem>> prizeEnumerator = prizes.GetEnumerator();
        if (prizeEnumerator.MoveNext())
        {
            KeyValuePair<string, QuestGivers.QuestItem> mainPrize = prizeEnumerator.Current;
            // After the loop, requirementEnumerator still points at the last requirement shown. So
            // a first prize with no block type is displayed as that requirement.
            if (mainPrize.Value.blockType == World.BlockType.NONE)
            {
                mainPrize = requirementEnumerator.Current;
            }
            mainPrizeItem.SetItem(mainPrize.Value);
        }
    }


    /// <summary>
    /// Chooses one item for the prize image. The first priority is the first prize that is a block
    /// or a gem, XP or VIP reward. Failing that, it uses the first requirement with a block type,
    /// shown with the Image component disabled. If neither exists, the prize object is hidden.
    /// </summary>
    void ShowPrizeItemsLayer(QuestGivers.QuestGiverPhase phase = null)
    {
        bool questStarted = StaticPlayer.playerData.IsQuestStarted(questGiver.GetID());

        if (phase == null)
        {
            phase = questStarted ? questGiver.GetPhaseInfo(StaticPlayer.playerData.GetCurrentQuestPhase(questGiver.GetID())) : questGiver.GetPhaseInfo(0);
        }

        QuestItemUI mainPrizeItem = prizeImage.GetComponent<QuestItemUI>();
        Dictionary<string, QuestGivers.QuestItem> prizes = phase.GetPrizes();
        bool hasNoGameObject = true;
        if (prizes != null && prizes.Count > 0)
        {
            //Prio to items
            foreach(var prize in prizes)
            {
                if(prize.Value.blockType != World.BlockType.NONE || 
                    prize.Value.itemType == QuestGivers.QuestItem.QuestItemType.GEM ||
                    prize.Value.itemType == QuestGivers.QuestItem.QuestItemType.XP ||
                    prize.Value.itemType == QuestGivers.QuestItem.QuestItemType.VIP)
                {
                    prizeImage.enabled = true;
                    hasNoGameObject = false;
                    mainPrizeItem.SetItem(prize.Value);
                    break;
                }
            }
        }

        if (hasNoGameObject)
        {
            //Maybe found game object
            Dictionary<string, QuestGivers.QuestItem> requirements = phase.GetCompleteRequirements();
            if (requirements != null)
            {
                foreach (var requirement in requirements)
                {
                    if (requirement.Value.blockType != World.BlockType.NONE)
                    {
                        prizeImage.enabled = false;
                        hasNoGameObject = false;
                        mainPrizeItem.SetItem(requirement.Value);
                        break;
                    }
                }
            }
        }


        // The object stays visible only when one of the two searches found an item.
        prizeImage.gameObject.SetActive(!hasNoGameObject);
    }


    /// <summary>
    /// Builds one button per alternative requirement. Blocks that are not currency are enabled only
    /// if the player owns enough of them. Gems are always enabled, and their cost is checked when
    /// the button is pressed. Other kinds show only a label, with no icon and no listener.
    /// </summary>
    void ShowAlternativePayLayer()
    {
        startQuestButton.gameObject.SetActive(false);
        cancelQuestPhaseCompleteButton.gameObject.SetActive(false);
        completeQuestPhaseButton.gameObject.SetActive(false);
        waveProgressParent.gameObject.SetActive(false);

        bool questStarted = StaticPlayer.playerData.IsQuestStarted(questGiver.GetID());
        QuestGivers.QuestGiverPhase phase = questStarted ? questGiver.GetPhaseInfo(StaticPlayer.playerData.GetCurrentQuestPhase(questGiver.GetID())) : questGiver.GetPhaseInfo(0);
        Dictionary<string, QuestGivers.QuestItem> allCompleteRequirements = phase.GetCompleteRequirements();

        altRequirementsTitleText.gameObject.SetActive(true);
        // Title-cases the translated confirm text with the current culture and puts it into "{0}
        // with:".
        altRequirementsTitleText.text = string.Format(altRequirementsTitleDefaultText, System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(TextManager.GetText(phase.ConfirmText)));

        if (allCompleteRequirements != null && allCompleteRequirements.Count > 0)
        {
            altRequirementsParent.gameObject.SetActive(true);
            int index = 0;
            foreach (KeyValuePair<string, QuestGivers.QuestItem> req in allCompleteRequirements)
            {
                //Make sure that item button in place
                altRequirementsButtons[index].gameObject.SetActive(true);
                altRequirementsLabels[index].text = req.Value.amount.ToString();

                // Listeners are cleared first so that showing the layer again does not stack
                // callbacks.
                altRequirementsButtons[index].onClick.RemoveAllListeners();
                if (req.Value.blockType != World.BlockType.NONE && 
                    req.Value.itemType != QuestGivers.QuestItem.QuestItemType.GEM && 
                    req.Value.itemType != QuestGivers.QuestItem.QuestItemType.XP &&
                    req.Value.itemType != QuestGivers.QuestItem.QuestItemType.VIP)
                {
                    altRequirementsIcons[index].enabled = true;

                    PlayerData.InventoryKey invKey = new PlayerData.InventoryKey(req.Value.blockType, QuestGivers.QuestItemTypeToInventoryType(req.Value.itemType));
                    altRequirementsIcons[index].sprite = ControllerHelper.uiSpriteStorage.GetCustomItemSpriteForUI(invKey);
                    // When no custom sprite exists, the icon is drawn from the inventory key's
                    // colour settings instead.
                    if (altRequirementsIcons[index].sprite == null)
                    {
                        Functions.SetImageHSL(invKey.itemType, invKey.blockType, altRequirementsIcons[index]);
                    }
                    


                    altRequirementsIcons[index].SetNativeSize();
                    // The icon sits one icon-width to the right and the label half its own width
                    // to the left, so they straddle the button centre.
                    altRequirementsIcons[index].rectTransform.anchoredPosition = new Vector2(altRequirementsIcons[index].rectTransform.sizeDelta.x, 0);
                    altRequirementsLabels[index].rectTransform.anchoredPosition = new Vector2(altRequirementsLabels[index].rectTransform.sizeDelta.x / -2, 0);

                    if (StaticPlayer.playerData.GetCount(invKey) >= req.Value.amount)
                    {
                        altRequirementsButtons[index].image.sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.BlueButton);
                        altRequirementsButtons[index].enabled = true;
                        // Each listener passes its own requirement key to the payment handler.
                        altRequirementsButtons[index].onClick.AddListener(() => HandleAltRequirementButtonPressed(req.Key));
                    }
                    else
                    {
                        altRequirementsButtons[index].image.sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.InactiveButtonFloat);
                        // A disabled Button component ignores clicks, so no listener is added
                        // here.
                        altRequirementsButtons[index].enabled = false;
                    }

                }
                else if (req.Value.itemType == QuestGivers.QuestItem.QuestItemType.GEM)
                {
                    altRequirementsIcons[index].enabled = true;
                    altRequirementsIcons[index].sprite = ControllerHelper.uiSpriteStorage.GetAchievementSprite(UISpriteStorage.AchievementSprite.RewardIconGem);
                    altRequirementsIcons[index].SetNativeSize();
                    altRequirementsIcons[index].rectTransform.anchoredPosition = new Vector2(altRequirementsIcons[index].rectTransform.sizeDelta.x, 0);
                    altRequirementsLabels[index].rectTransform.anchoredPosition = new Vector2(altRequirementsLabels[index].rectTransform.sizeDelta.x / -2, 0);

                    altRequirementsButtons[index].image.sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.BlueButton);
                    altRequirementsButtons[index].enabled = true;
                    altRequirementsButtons[index].onClick.AddListener(() => HandleAltRequirementButtonPressed(req.Key));
                }
                else
                {
                    //This will just be text element
                    altRequirementsIcons[index].enabled = false;
                }

                index++;
            }

            //Handle unexpected case when there is more button configured than supplied
            for (int j = index; j < altRequirementsButtons.Count; j++)
            {
                altRequirementsButtons[j].gameObject.SetActive(false);
            }
        }
        else
        {
            altRequirementsParent.gameObject.SetActive(false);
        }

        // The Ok button doubles as a Close button on this layer.
        questOkButton.gameObject.SetActive(true);
        questOkButton.GetComponentInChildren<TextMeshProUGUI>().text = TextManager.GetText("Close");
    }


    void ShowQuestCompletedLayer()
    {
        cancelQuestPhaseCompleteButton.gameObject.SetActive(true);
        completeQuestPhaseButton.gameObject.SetActive(true);
    }


    void ShowStartQuestLayer()
    {
        startQuestButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides every requirement slot so the next phase starts empty, and destroys the NPC copy's
    /// whole root hierarchy. OnEnable builds a new copy the next time the menu is enabled.
    /// </summary>
    private void OnDisable()
    {
        for (int i = 0; i < requirementImages.Count; i++)
        {
            requirementImages[i].gameObject.SetActive(false);
        }

        if (questNPCRendererForUI != null)
        {
            Destroy(questNPCRendererForUI.transform.root.gameObject);
        }
    }


    /// <summary>
    /// Shows the requirement list and an Ok button labelled "Okay".
    /// </summary>
    void ShowQuestOnGoingLayer()
    {
        requirementList.gameObject.SetActive(true);
        questOkButton.gameObject.SetActive(true);
        questOkButton.GetComponentInChildren<TextMeshProUGUI>().text = TextManager.GetText("Okay");
    }


    /// <summary>
    /// Turns off the main buttons, the requirement list and the prize so that a layer method can
    /// switch on only what it needs.
    /// </summary>
    void HideAllLayers()
    {
        questOkButton.gameObject.SetActive(false);
        cancelQuestPhaseCompleteButton.gameObject.SetActive(false);
        completeQuestPhaseButton.gameObject.SetActive(false);
        startQuestButton.gameObject.SetActive(false);
        requirementList.gameObject.SetActive(false);
        prizeImage.gameObject.SetActive(false);
    }


    /// <summary>
    /// Waits one frame, reactivates the NPC copy, and resets the text and layers. It then starts
    /// the grow tween and builds the content while the menu scales up.
    /// </summary>
    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;
        if (questNPCRendererForUI != null)
        {
            questNPCRendererForUI.Activate();
        }
            
        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PurchaseSuccess);

        Action<ITween<Vector3>> doAfter = (ITween<Vector3> tween) =>
        {
            ((QuestGiverUI)tween.context).ShowCompleted();
        };
        speechBubbleText.text = string.Empty;
        HideAllLayers();
        ShowQuestOnGoingBackground();
        QuestGiverUIAnimation(showScale, MenuTweenState.Visible, false, doAfter);
        ShowNextQuestLayer();
    }


    /// <summary>
    /// With doInstant, any running tween is stopped and the scale and state are set at once.
    /// Otherwise the state is Tweening until doAfter runs. The parameter shadows the field, hence
    /// this.tweenState.
    /// </summary>
    private void QuestGiverUIAnimation(Vector3 scale, MenuTweenState tweenState, bool doInstant, Action<ITween<Vector3>> doAfter)
    {
        if (doInstant)
        {
            this.tweenState = tweenState;
            if (questGiverUIAnimation != null)
            {
                questGiverUIAnimation.stop(true);
            }

            transform.localScale = scale;

            return;
        }

        this.tweenState = MenuTweenState.Tweening;
        questGiverUIAnimation = transform.ZKlocalScaleTo(scale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfter);

        // Showing always grows from zero; hiding shrinks from whatever scale the menu has now.
        if (tweenState == MenuTweenState.Visible)
        {
            questGiverUIAnimation.setFrom(Vector3.zero);
        }
        questGiverUIAnimation.start();
    }

    private void HandleQuestOkButton()
    {
        ControllerHelper.audioManager.PlayButtonClick();
        ControllerHelper.rootUI.OnOrOffMenu(typeof(QuestGiverUI));
    }

    private void HideStartQuestLayer()
    {
        startQuestButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Steps through the start dialogue, one page per press. A page of the form "[X,GEM]text" shows
    /// item X of that type, parsed case-insensitively, as the prize while the rest is typed. After
    /// the last page, or with no dialogue, it starts the quest locally and on the server and
    /// rebuilds the page.
    /// </summary>
    private void HandleQuestStartButton()
    {
        ControllerHelper.audioManager.PlayButtonClick();
        if (dialogue != null && currentSpeechPage < (dialogue.Length - 1))
        {
            // Reads the next page's first character. The item spec is the text between it and the
            // first ']', and everything after that is spoken.
            if (dialogue[currentSpeechPage + 1][0] == '[')
            {
                int indexOfEnd = dialogue[currentSpeechPage + 1].IndexOf(']');
                string props = dialogue[currentSpeechPage + 1].Substring(1, indexOfEnd - 1);
                string text = dialogue[currentSpeechPage + 1].Substring(indexOfEnd + 1);

                string[] propsParsed = props.Split(char.Parse(","));

                QuestGivers.QuestItem qr = new QuestGivers.QuestItem();
                qr.id = propsParsed[0];
                qr.itemType = (QuestGivers.QuestItem.QuestItemType)Enum.Parse(typeof(QuestGivers.QuestItem.QuestItemType), propsParsed[1], true);
                SetInfoPhasePrizeItem(qr, text);

                currentSpeechPage++;
                StartTextToSpeech(text);
            }
            else
            {
                currentSpeechPage++;
                StartTextToSpeech(dialogue[currentSpeechPage]);

                float textToSpeechMultiplier = 0.03f;
                textToSpeechMultiplier *= dialogue[currentSpeechPage].Length;

                PlayQuestNPCAnimationForUI(QuestNPC.QuestNPCBodyAnimationType.Talk, textToSpeechMultiplier, QuestNPC.QuestNPCBodyAnimationType.HoldStuff);
            }
        }
        else
        {
            // Starting the quest and then moving to its next phase gives the local phase that
            // ShowNextQuestLayer reads after the tween.
            StaticPlayer.playerData.StartQuest(questGiver);
            StaticPlayer.playerData.StartQuestNextPhase(questGiver.GetID());

            Action<ITween<Vector3>> doAfter = (ITween<Vector3> tween) =>
            {
                QuestGiverUI questGiverUI = ((QuestGiverUI)tween.context);

                questGiverUI.HideAllLayers();
                questGiverUI.ShowNextQuestLayer();
                questGiverUI.ShowPage();

            };
    

            // The content is swapped only after the page has shrunk to zero, then ShowPage grows
            // it back.
            HidePage(doAfter);

            OutgoingMessages.SendQuestStarted(questGiver.GetID());
            // Analytics records the phase the quest just moved to.
            DeltaDNAHelper.Instance.RecordQuestPhaseComplete(questGiver.GetID(), StaticPlayer.playerData.GetCurrentQuestPhase(questGiver.GetID()));
        }

    }

    /// <summary>
    /// Grows rootRect from its current scale back to one. The tween replaces the stored tween
    /// reference, so a later instant animation stops this one.
    /// </summary>
    private void ShowPage()
    {
        questGiverUIAnimation = rootRect.transform.ZKlocalScaleTo(Vector3.one, tweenTimeForElements).setContext(this);
        questGiverUIAnimation.setFrom(rootRect.transform.localScale);
        questGiverUIAnimation.start();
    }


    /// <summary>
    /// Shrinks rootRect to zero, with the Vector2 zero converted to a Vector3 zero. doAfterHide
    /// runs once the page is fully collapsed.
    /// </summary>
    private void HidePage(Action<ITween<Vector3>> doAfterHide)
    {
        Vector2 anchorPos = Vector2.zero;
        questGiverUIAnimation = rootRect.transform.ZKlocalScaleTo(anchorPos, tweenTimeForElements).setContext(this);
        if (doAfterHide != null)
        {
            questGiverUIAnimation.setCompletionHandler(doAfterHide);
        }

        questGiverUIAnimation.setFrom(rootRect.transform.localScale);
        questGiverUIAnimation.start();
    }

    /// <summary>
    /// Confirms an alternative payment. Block payments open a confirm popup only when the player
    /// still owns enough. Gem payments open either the confirm popup or a buy-more-gems popup. On
    /// Pay, the popup calls HandleQuestComplete with the chosen requirement id.
    /// </summary>
    private void HandleAltRequirementButtonPressed(string requirementId)
    {
        // Returns early when the base class's check rejects the press.
        if (!ShouldWeHandleButtonPress())
            return;

        ControllerHelper.audioManager.PlayButtonClick();
        bool questStarted = StaticPlayer.playerData.IsQuestStarted(questGiver.GetID());
        QuestGivers.QuestGiverPhase phase = questStarted ? questGiver.GetPhaseInfo(StaticPlayer.playerData.GetCurrentQuestPhase(questGiver.GetID())) : questGiver.GetPhaseInfo(0);

        Dictionary<string, QuestGivers.QuestItem> allCompleteRequirements = phase.GetCompleteRequirements();
        if (allCompleteRequirements != null && allCompleteRequirements.ContainsKey(requirementId))
        {
            QuestGivers.QuestItem req = allCompleteRequirements[requirementId];
            if (req.blockType != World.BlockType.NONE && req.itemType != QuestGivers.QuestItem.QuestItemType.GEM && req.itemType != QuestGivers.QuestItem.QuestItemType.XP && req.itemType != QuestGivers.QuestItem.QuestItemType.VIP)
            {
                PlayerData.InventoryKey invKey = new PlayerData.InventoryKey(req.blockType, QuestGivers.QuestItemTypeToInventoryType(req.itemType));
                if (StaticPlayer.playerData.GetCount(invKey) >= req.amount)
                {
                    BluePopupUI.SetPopupValue(PopupMode.OkAndCancel, "Confirm Payment", string.Format(confirmPaymentDefaultText, TextManager.SeparateThousandsWithSpaces((int)req.amount), TextManager.GetBlockTypeName(req.blockType), TextManager.GetText(phase.ConfirmText)), "Pay", "Cancel", () => HandleQuestComplete(requirementId));
                    ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
                }
                else
                {
                    //It's an error if button was pressed without rquired amount of respective currency
                    return;
                }
            }
            else if (req.itemType == QuestGivers.QuestItem.QuestItemType.GEM)
            {
                //Handle special case of Gem only
                if (StaticPlayer.playerData.GetGemAmount() < req.amount)
                {
                    // The popup's action closes itself, swaps this menu for the shop, and opens
                    // shop category 1 if the shop menu is cached.
                    PopupBuyMoreGems.SetupInformation(
                    "Not Enough Gems!",
                    "You don't have enough Gems...",
                    string.Empty,
                    "Get more!",
                    () =>
                    {
                        ControllerHelper.audioManager.PlayButtonClick();
                        ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupBuyMoreGems));
                        ControllerHelper.rootUI.SwapToMenu(typeof(QuestGiverUI), typeof(MainMenuShop));
                        var menu = (MainMenuShop)ControllerHelper.rootUI.GetMenufromCache(typeof(MainMenuShop));
                        if (menu)
                        {
                            var menuLogic = menu.GetComponent<MainMenuShopLogic>();
                            menuLogic.LoadCategory(1);
                        }
                    });
                    ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupBuyMoreGems));
                }
                else
                {
                    BluePopupUI.SetPopupValue(PopupMode.OkAndCancel, "Confirm Payment", string.Format(confirmPaymentDefaultText, TextManager.SeparateThousandsWithSpaces((int)req.amount), "Gem", TextManager.GetText(phase.ConfirmText)), "Pay", "Cancel", () => HandleQuestComplete(requirementId));
                    ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
                }
            }
            else
            {
                //Do nothing
                return;
            }
        }
    }

    /// <summary>
    /// Cancel just closes this menu; the phase stays as it was.
    /// </summary>
    private void HandleQuestPhaseCancelButton()
    {
        if (!ShouldWeHandleButtonPress())
            return;

        ControllerHelper.audioManager.PlayButtonClick();

        ControllerHelper.rootUI.OnOrOffMenu(typeof(QuestGiverUI));
    }

    /// <summary>
    /// The hardware back button behaves the same as the cancel button.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        HandleQuestPhaseCancelButton();
    }

    public static string GetCurrentLocalPaymentSelection(){
        return currentRequirementSelectionId;
    }

    /// <summary>
    /// First checks that every reward with a block type fits in the inventory in full; rewards with
    /// no block type are ignored. If all fit, it shrinks the page, sends the phase-complete message
    /// when the tween ends, and shows loading until HandleQuestCompletedMessage hides it. Otherwise
    /// it swaps to an inventory-full popup.
    /// </summary>
    private void HandleQuestComplete(string chosenPayment = null)
    {
        currentRequirementSelectionId = chosenPayment;
        ControllerHelper.audioManager.PlayButtonClick();
        QuestGivers.QuestGiverPhase phase = questGiver.GetPhaseInfo(StaticPlayer.playerData.GetCurrentQuestPhase(questGiver.GetID()));
        Dictionary<string, QuestGivers.QuestItem> rewards = phase.GetPrizes();

        bool inventoryFull = false;
        //Pre-check invetory space
        foreach (KeyValuePair<string, QuestGivers.QuestItem> reward in rewards)
        {
            // The reward's block type is taken from its id string, not from its blockType field.
            World.BlockType rewardBlockType = (World.BlockType)EnumTools.TurnBlockTypeStringToInt(reward.Value.id);
            PlayerData.InventoryKey rewardKey = PlayerData.InventoryKey.IntToInventoryKey(PlayerData.InventoryKey.BlockTypeAndInventoryItemTypeToInt(rewardBlockType, QuestGivers.QuestItemTypeToInventoryType(reward.Value.itemType)));
            PickUpResult result = StaticPlayer.playerData.CanPlayerPick(rewardKey, reward.Value.amount, false);
            if (rewardKey.blockType != World.BlockType.NONE && result != PickUpResult.All)
            {
                inventoryFull = true;
                break;
            }
        }

        if (!inventoryFull)
        {
            Action<ITween<Vector3>> doAfter = (ITween<Vector3> tween) =>
            {
                // The phase number is read when the hide tween ends, which is still before any
                // local phase change.
                OutgoingMessages.CompleteQuestPhase(questGiver.GetID(), StaticPlayer.playerData.GetCurrentQuestPhase(questGiver.GetID()));
            };

            HidePage(doAfter);
            LoadingScreenController.ShowLoading("Loading");
        }
        else
        {
            BluePopupUI.SetPopupValue(PopupMode.JustAction, TextManager.GetText("Inventory is Full"), TextManager.GetText("Your inventory is full, please make room for one item and try again!"), "Ok", "Cancel", null);
            ControllerHelper.rootUI.SwapToMenu(typeof(QuestGiverUI), typeof(BluePopupUI));
        }
    }


    /// <summary>
    /// This is used together with dialogue for NPC to play animations
    /// </summary>
    /// <param name="questNPCBodyAnimation"></param>
    /// <param name="changeAnimationAfterTime"></param>
    /// <param name="questNPCNextBodyAnimation"></param>
    private void PlayQuestNPCAnimationForUI(QuestNPC.QuestNPCBodyAnimationType questNPCBodyAnimation, float changeAnimationAfterTime = 0, QuestNPC.QuestNPCBodyAnimationType questNPCNextBodyAnimation = QuestNPC.QuestNPCBodyAnimationType.Idle)
    {

        // Does nothing when the NPC copy or its script is missing, for example when OnEnable found
        // no world controller.
        if (questNPCRendererForUI != null && questNPCRendererForUI.GetQuestNPCScript() != null)
        {
            questNPCRendererForUI.GetQuestNPCScript().PlayBodyAnimation(questNPCBodyAnimation, changeAnimationAfterTime, questNPCNextBodyAnimation);
        }
    }

    /// <summary>
    /// Labels the bar by wave: 1 is "Second", 2 is "Third", and every other value is "First". The
    /// bar shows current/max, e.g. 3 and 5 give 0.6 and "3 / 5". Float division by a max of 0 gives
    /// infinity or NaN, not an exception.
    /// </summary>
    private void SetupWaveProgress(int current, int max, int waveNumber)
    {
        string waveTier = "First";

        if (waveNumber == 1)
        {
            waveTier = "Second";
        }
        else if (waveNumber == 2)
        {
            waveTier = "Third";
        }

        waveProgressTitleText.text = waveTier + " Tier Progress:";


        waveProgressBar.SetProgress((float)current / (float)max);

        waveProgressBarProgressText.text = "" + current + " / " + max;
    }

    /// <summary>
    /// Shows a prize item in the middle of a multi-page dialogue while the NPC keeps talking
    /// </summary>
    /// <param name="item"></param>
    /// <param name="text"></param>
    private void SetInfoPhasePrizeItem(QuestGivers.QuestItem item, string text)
    {
        // 0.03 seconds per character, matching the typing speed, sets how long the NPC talks while
        // holding the item.
        float textToSpeechMultiplier = 0.03f;
        textToSpeechMultiplier *= text.Length;

        prizeImage.gameObject.SetActive(true);
        QuestItemUI mainPrizeItem = prizeImage.GetComponent<QuestItemUI>();
        mainPrizeItem.SetItem(item);

        // The NPC keeps holding the item after its talk animation ends.
        nextNPCAnimation = QuestNPC.QuestNPCBodyAnimationType.HoldStuff;
        PlayQuestNPCAnimationForUI(QuestNPC.QuestNPCBodyAnimationType.HoldStuffTalk, textToSpeechMultiplier, nextNPCAnimation);
    }

    /// <summary>
    /// Hides the prize item shown during a multi-page dialogue while the NPC keeps talking
    /// </summary>
    /// <param name="text"></param>
    private void HideInfoPhasePrizeItem(string text)
    {
        // Same 0.03-per-character timing. Talk is also the follow-up animation, so the NPC keeps
        // talking once the timer runs out.
        float textToSpeechMultiplier = 0.03f;
        textToSpeechMultiplier *= text.Length;

        prizeImage.gameObject.SetActive(false);
        PlayQuestNPCAnimationForUI(QuestNPC.QuestNPCBodyAnimationType.Talk, textToSpeechMultiplier, QuestNPC.QuestNPCBodyAnimationType.Talk);
    }
}
