/*
 * Runs a 3x3 sliding-tile puzzle menu in which the player spends a fossil item and moves tiles
 * into the one empty cell, while a server decides the start layout, the time limit and the
 * outcome. Each slot stores only a logical grid index, and Update moves every tile's image toward
 * the cached position for that index, so every layout change, including the shuffle animation, is
 * made by changing indices alone. A round goes StartButtonPressed, a confirmation popup,
 * StartGameButtonAction, a half-second shuffle and then a start request. Server replies arrive
 * through the static StartGame, HandleGameActionResponse, StopGame and CompleteGame, which reach
 * the live menu through the root UI and share the static gameIsRunning flag and fossil key with
 * the instance methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Kernys.Bson;
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ArchaeologyGameUI : BaseMenuUI
{
    private TMPro.TextMeshProUGUI headerLabel;

    private TMPro.TextMeshProUGUI timerLabel;

    private static string headerText = "Fossil Puzzle";

    private UnityEngine.UI.Button startButton;

    private RectTransform topItems;

    private RectTransform bottomItems;

    private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;

    /// <summary>
    /// Replaced in SetupMenu by the global menu scale factor; it is the target of the show tween
    /// and also turns cloud local x into screen units in Update.
    /// </summary>
    private static Vector3 visibleScale = Vector3.one;

    private UnityEngine.UI.Image gameArea;

    /// <summary>
    /// Nine tiles indexed by slot number; slot 0 is the empty cell and is the only slot without a
    /// click listener.
    /// </summary>
    private ArchaeologyGameUI.GameSlot[] gameSlots;

    /// <summary>
    /// Local positions for grid indices 0-8, row by row from the top-left; null until the first
    /// DoVisualRefresh, and Update skips tile movement while it is null.
    /// </summary>
    private UnityEngine.Vector3[] indexPositions;

    private UnityEngine.UI.Image[] clouds;

    /// <summary>
    /// Item the puzzle consumes; set through SetArchaeologyGameUIValues before the menu is used and
    /// reset to the none key by ClearValues.
    /// </summary>
    private static PlayerData.InventoryKey fossilIk;
    
    private ITween<Vector3> scaleUITween;

    /// <summary>
    /// Static, so the static server handlers and the instance share it; it gates tile clicks, the
    /// timer label and whether the back button asks to give up or simply closes.
    /// </summary>
    private static bool gameIsRunning;

    /// <summary>
    /// While true, Update reassigns every tile every 0.25 s, and both tile clicks and the start
    /// button are ignored.
    /// </summary>
    private bool shuffleOn;

    private float shuffleTimer;

    private const float shuffleTimeStep = 0.25f;

    /// <summary>
    /// DateTime.MinValue means the server has not started the round yet, so Update leaves the
    /// instruction text in the timer label.
    /// </summary>
    private DateTime gameStartTime;

    /// <summary>
    /// Two-minute default, replaced by the server's seconds in StartGame.
    /// </summary>
    private TimeSpan totalGameTime = new TimeSpan(0, 2, 0);

    private const string defaultTimerString = "Time:<size=30> {0}";

    private const string instructionText = "Rebuild the Puzzle to obtain a rare Fossil piece.";

    public ArchaeologyGameUI()
    {
    }

    protected override void FindOwnComponents()
    {
        this.headerLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(base.transform, "TopItems/HeaderLabel");
        this.topItems = BaseMenuUI.FindComponent<RectTransform>(base.transform, "TopItems");
        this.bottomItems = BaseMenuUI.FindComponent<RectTransform>(base.transform, "BottomItems");
        this.timerLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(base.transform, "TopItems/TimeBG/TimerLabel");
        this.startButton = BaseMenuUI.FindComponent<UnityEngine.UI.Button>(base.transform, "BottomItems/StartButton");

        this.gameArea = BaseMenuUI.FindComponent<UnityEngine.UI.Image>(base.transform, "MiddleItems/GameArea");
        // The size of nine matches the fixed 3x3 layout used by DoVisualRefresh and the server
        // position lists.
        this.gameSlots = new ArchaeologyGameUI.GameSlot[9];
        for (int i = 0; i < this.gameSlots.Length; i++)
        {
            this.gameSlots[i] = new ArchaeologyGameUI.GameSlot(BaseMenuUI.FindComponent<Button>(gameArea.rectTransform, "Slot" + i.ToString()), i);
            // Slot 0 is the empty cell, so it never gets a click handler.
            if (i > 0)
            {
                // A C# for-loop variable is shared by all iterations, so without this copy every
                // listener would read the final value 9 and GameSlotClicked would reject it.
                int orderNumber = i;
                this.gameSlots[i].button.onClick.AddListener(() => {
                    this.GameSlotClicked(orderNumber);
                });
            }
        }

        RectTransform cloudHolder = BaseMenuUI.FindComponent<RectTransform>(base.transform, "MiddleItems/Clouds");
        // Every child of the Clouds holder is treated as a cloud and must carry an Image.
        this.clouds = new UnityEngine.UI.Image[cloudHolder.childCount];
        for (int i = 0; i < this.clouds.Length; i++)
        {
            this.clouds[i] = cloudHolder.GetChild(i).GetComponent<UnityEngine.UI.Image>();
        }
    }

    protected override void SetupMenu(int width, int height)
    {
        float newScale = BaseMenuUI.globalScaleFactorForMenus;
        visibleScale = new Vector3(newScale, newScale, 1f);

        RectTransform rtComp = GetComponent<RectTransform>();
        // Divides by the scale so the scaled menu still covers the screen; a width of 1080 at
        // scale 1.5 gives a sizeDelta of 720.
        rtComp.sizeDelta = new Vector2(width / visibleScale.x, height / visibleScale.y);

        // UI scaling
        topItems.localScale *= 1.2f;
        bottomItems.localScale *= 1.2f;

        // Hide all slots, they get activated on the game side
        for (int i = 0; i < gameSlots.Length; i++)
        {
            gameSlots[i].SetActive(false);
        }

        // Clearing the cache makes the next DoVisualRefresh recompute grid positions from the tile
        // sizes.
        indexPositions = null;

        gameIsRunning = false;
    }

    private void Update()
    {
        // This code is here to have a looping animation for shuffling
        if (shuffleOn)
        {
            // SetShuffleOn sets the timer to 0, so the first reshuffle happens on the very next
            // frame and later ones every 0.25 s.
            shuffleTimer -= Time.deltaTime;
            if(shuffleTimer < 0)
            {
                ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PuzzleDrag);
                shuffleTimer = shuffleTimeStep;
                // Each grid index 0-8 goes into the bag once with weight 1, and one draw is made
                // per slot.
                ShuffleBagInt shuffleBag = new ShuffleBagInt();
                for (int i = 0; i < gameSlots.Length; i++)
                {
                    shuffleBag.Add(i, 1);
                }

                for (int i = 0; i < gameSlots.Length; i++)
                {
                    gameSlots[i].SetNewGridSpot(shuffleBag.Next());
                }
            }
        }

        // This move code is here on update, so if the game messes up, the ui recovers
        if (gameSlots != null && indexPositions != null)
        {
            for (int i = 0; i < gameSlots.Length; i++)
            {
                // MoveTowards at 3000 units per second means a tile 200 units from its target
                // arrives in about 0.07 s; placeInGrid must stay within 0-8 because it indexes
                // indexPositions.
                gameSlots[i].button.image.rectTransform.localPosition =
                    Vector3.MoveTowards(gameSlots[i].button.image.rectTransform.localPosition, indexPositions[gameSlots[i].placeInGrid], 3000f * Time.deltaTime);
            }
        }

        if(gameStartTime != DateTime.MinValue && gameIsRunning)
        {
            // Uses the same clock that StartGame stores in gameStartTime; for example, 120 s total
            // with 45 s elapsed shows 75 s, and the int cast drops the fractional seconds.
            TimeSpan timeLeftInGame = totalGameTime - (JalvovikTime.Get() - gameStartTime);
            timerLabel.text = string.Format(defaultTimerString, TextManager.GetTimerStringFromSeconds((int)timeLeftInGame.TotalSeconds));
        }
        Vector3 cloudMoveDelta = new Vector3(40f * Time.deltaTime, 0);
        for (int i = 0; i < clouds.Length; i++)
        {
            clouds[i].rectTransform.localPosition -= cloudMoveDelta;
            // Screen.width/2 is integer division, and the local x is multiplied by the visible
            // scale so it compares in screen pixels with the left edge.
            if (clouds[i].rectTransform.localPosition.x * visibleScale.x < -Screen.width/2)
            {
                // Jumps the cloud right by four of its own widths, so a 300-wide cloud moves 1200
                // units to the right.
                clouds[i].rectTransform.localPosition += new Vector3(clouds[i].rectTransform.sizeDelta.x * 4, 0);
            }
        }
    }

    public override void DoVisualRefresh()
    {
        ControllerHelper.audioManager.StopAmbient();
        // Switches to music track 17; ClosePopup, StopGame and CompleteGame put the world's music
        // and ambient sound back.
        ControllerHelper.audioManager.PlayMusic(17);
        base.gameObject.SetActive(true);
        startButton.enabled = true;
        startButton.image.sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.AcceptButton);
        // Starts at the hidden scale so the show tween grows the menu from there.
        base.transform.localScale = ArchaeologyGameUI.hiddenScale;

        headerLabel.text = ArchaeologyGameUI.headerText;
        // Resetting the start time stops Update from overwriting the instruction text until the
        // server starts a round.
        gameStartTime = DateTime.MinValue;
        timerLabel.text = instructionText;

        bool firstTime = false;
        // Setup indices
        if (indexPositions == null)
        {
            firstTime = true;
            indexPositions = new Vector3[gameSlots.Length];
        }

        // Layout in a grid 3x3 - we can use this to scale up the number for more bigger grids
        int[] indices = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 0 };
        // If the lengths differ, no slot is placed or reactivated here.
        if (indices.Length == gameSlots.Length)
        {
            // We should only set grid values once, if not on first time, we just let gameslots stay in position
            if(firstTime)
            {
                int index = 0;
                int gridX = 0;
                while (index < indices.Length)
                {
                    // gridY is the row from index / 3, and gridX cycles 0,1,2 alongside index,
                    // which makes it index % 3.
                    int gridY = index / 3;
                    gameSlots[indices[index]].SetNewGridSpot(index);
                    gameSlots[indices[index]].SetActive(true);
                    gameSlots[indices[index]].button.enabled = true;
                    UnityEngine.UI.Image go = gameSlots[indices[index]].button.image;
                    // With 100x100 tiles, index 0 gives (-100, 100) and index 5 (row 1, column 2)
                    // gives (100, 0); each slot's own image size is used, so all tiles need the
                    // same size for an even grid.
                    float finalX = -go.rectTransform.sizeDelta.x + go.rectTransform.sizeDelta.x * gridX;
                    float finalY = go.rectTransform.sizeDelta.y - go.rectTransform.sizeDelta.y * gridY;
                    indexPositions[index] = new Vector3(finalX, finalY);
                    // Snapping on the first layout keeps tiles from sliding in from their scene
                    // positions.
                    go.rectTransform.localPosition = indexPositions[index];
                    index++;
                    gridX = (gridX + 1) % 3;
                }
            }
            else
            {
                for (int i = 0; i < indices.Length; i++)
                {
                    // Later shows reuse the cached positions and reset the tiles to the solved
                    // order.
                    gameSlots[indices[i]].SetNewGridSpot(i);
                    gameSlots[indices[i]].SetActive(true);
                    gameSlots[indices[i]].button.enabled = true;
                    UnityEngine.UI.Image go = gameSlots[indices[i]].button.image;
                    go.rectTransform.localPosition = (indexPositions[i]);
                }
            }
            
        }

        // We need to wait for shuffle to finish, server tells us when to start for real
        for (int i = 0; i < gameSlots.Length; i++)
        {
            // This overrides the enabled flags set above, so tiles are laid out but stay
            // unclickable until StartGameButtonAction.
            this.gameSlots[i].button.enabled = false;
        }
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        // Waits one frame before starting the tween.
        yield return null;
        Action<ITween<Vector3>> completionHandler = (ITween<Vector3> tween) =>
        {
            // The instance comes from the tween context that DefaultUIAnimation sets with
            // setContext(this).
            ArchaeologyGameUI archaeologyGameUI = (ArchaeologyGameUI)tween.context;
            archaeologyGameUI.HideCompleted();
        };
        DefaultUIAnimation(ArchaeologyGameUI.hiddenScale, MenuTweenState.Hidden, false, completionHandler);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;
        Action<ITween<Vector3>> completionHandler = (ITween<Vector3> tween) =>
        {
            ArchaeologyGameUI archaeologyGameUI = (ArchaeologyGameUI)tween.context;
            archaeologyGameUI.ShowCompleted();
        };
        DefaultUIAnimation(ArchaeologyGameUI.visibleScale, MenuTweenState.Visible, false, completionHandler);
    }

    private void DefaultUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
    {
        // The forced path stops any running tween, snaps the scale and state at once and never
        // calls doAfterTween; both callers here pass false.
        if (forced)
        {
            this.tweenState = newState;
            if (this.scaleUITween != null && this.scaleUITween.isRunning())
            {
                this.scaleUITween.stop(true, true);
            }
            base.transform.localScale = newLocalScale;
            return;
        }
        // The state stays Tweening until the completion handler runs; the tween lasts
        // shuffleTimeStep, 0.25 s.
        this.tweenState = MenuTweenState.Tweening;
        this.scaleUITween = ZestKitExtensions.ZKlocalScaleTo(base.transform, newLocalScale, ArchaeologyGameUI.shuffleTimeStep).setContext(this).setCompletionHandler(doAfterTween);
        this.scaleUITween.start();
    }

    private void HideCompleted()
    {
        this.tweenState = MenuTweenState.Hidden;
        // Deactivating the GameObject stops Unity from calling Update and stops coroutines running
        // on it.
        base.gameObject.SetActive(false);
    }

    private void ShowCompleted()
    {
        this.tweenState = MenuTweenState.Visible;
    }

    public static void SetArchaeologyGameUIValues(PlayerData.InventoryKey fossilIk)
    {
        // Must be called before StartButtonPressed, because the key feeds the inventory checks and
        // the start request.
        ArchaeologyGameUI.fossilIk = fossilIk;
    }

    private void ClosePopup()
    {
        // Clearing first means gameIsRunning is false and the fossil key is reset before the menu
        // is toggled off.
        this.ClearValues();
        ControllerHelper.rootUI.OnOrOffMenu(base.GetType());
        // Music back
        if (ControllerHelper.worldController.world.musicIndex != 0)
        {
            ControllerHelper.audioManager.PlayMusic(ControllerHelper.worldController.world.musicIndex);
        }
        else
        {
            ControllerHelper.audioManager.StopMusic();
        }
        // Ambient
        if (ControllerHelper.worldController.world.ambientIndex.Length > 0)
        {
            ControllerHelper.audioManager.PlayAmbient(ControllerHelper.worldController.world.ambientIndex);
        }
    }

    private void ClearValues()
    {
        gameIsRunning = false;
        ArchaeologyGameUI.fossilIk = PlayerData.InventoryKey.GetNoneBlockKey();
    }

    public static void StartGame(BSONObject currentMessage)
    {
        // Set before the message is checked, so the flag stays true even when the checks below
        // fail and a stop request is sent.
        gameIsRunning = true;
        if (currentMessage.ContainsKey(NetStrings.InventoryKey) && currentMessage.ContainsKey(NetStrings.MiniGameData))
        {
            // The consumed fossil leaves the local inventory only when both keys are present.
            StaticPlayer.playerData.RemoveItemFromInventory(PlayerData.InventoryKey.IntToInventoryKey((int)currentMessage[NetStrings.InventoryKey]));
        }
        else
        {
            Debug.LogError("ArchaeologyGameUI StartGame missing keys!");
        }

        // The layout is applied only while this menu is topmost; otherwise the server is told to
        // stop the round.
        if (ControllerHelper.rootUI != null && ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(ArchaeologyGameUI))
        {
            ArchaeologyGameUI archaeologyGameUI = ControllerHelper.rootUI.GetUIElementOfType<ArchaeologyGameUI>();
            // Ends the shuffle so Update stops overwriting the grid indices the server is about to
            // set.
            archaeologyGameUI.SetShuffleOn(false);
            // Server puts time as last item of array
            List<int> positions = currentMessage[NetStrings.MiniGameData].int32ListValue;
            int gameSeconds = 0;
            if(positions != null && positions.Count > 0)
            {
                // For example, [3,0,5,1,2,4,6,7,8,120] gives 120 seconds and leaves nine entries.
                gameSeconds = positions[positions.Count - 1];
                positions.RemoveAt(positions.Count - 1);
            }
            else
            {
                UnityEngine.Debug.Log("HandleMiniGameStart has invalid basic data! No time?");
                // Execution continues after the stop request, with zero seconds and the slot-count
                // check below.
                OutgoingMessages.SendStopMiniGameMessage(MiniGameType.Archaeology);
            }
            archaeologyGameUI.totalGameTime = new TimeSpan(0, 0, gameSeconds);
            // Uses JalvovikTime, the same clock that Update subtracts from.
            archaeologyGameUI.gameStartTime = JalvovikTime.Get();
            archaeologyGameUI.timerLabel.text = string.Format(defaultTimerString, TextManager.GetTimerStringFromSeconds((int)archaeologyGameUI.totalGameTime.TotalSeconds));
            // Entry positions[index] is the slot placed at grid index index, so in the example
            // slot 3 goes top-left and the empty slot 0 goes to index 1; every entry must be 0-8,
            // and tiles slide there through Update rather than snapping.
            if (positions != null && positions.Count == archaeologyGameUI.gameSlots.Length)
            {
                int index = 0;
                int gridX = 0;
                while (index < positions.Count)
                {
                    archaeologyGameUI.gameSlots[positions[index]].SetNewGridSpot(index);             
                    archaeologyGameUI.gameSlots[positions[index]].SetActive(true);
                    archaeologyGameUI.gameSlots[positions[index]].button.enabled = true;
                    UnityEngine.UI.Image go = archaeologyGameUI.gameSlots[positions[index]].button.image;
                    index++;
                    gridX = (gridX + 1) % 3;
                }
            }
            else
            {
                UnityEngine.Debug.Log("HandleMiniGameStart slot count differs from server's!");
                OutgoingMessages.SendStopMiniGameMessage(MiniGameType.Archaeology);
            }
        }
        else
        {
            UnityEngine.Debug.Log("HandleMiniGameStart UI is missing for ArchaeologyGameUI!");
            OutgoingMessages.SendStopMiniGameMessage(MiniGameType.Archaeology);
        }
    }

    public static void StopGame(BSONObject currentMessage)
    {
        // Fallback amount when the message has no Amount entry.
        short reimburseAmount = 1;
        gameIsRunning = false;
        PlayerData.InventoryKey reimburseKey = PlayerData.InventoryKey.GetNoneBlockKey();
        // The MiniGameAction entry holds the result code that picks the popup text below.
        if (currentMessage.ContainsKey(NetStrings.InventoryKey) && currentMessage.ContainsKey("MiniGameAction"))
        {
            reimburseKey = PlayerData.InventoryKey.IntToInventoryKey((int)currentMessage[NetStrings.InventoryKey]);
            if (currentMessage.ContainsKey(NetStrings.Amount))
            {
                reimburseAmount = (short)currentMessage[NetStrings.Amount].int32Value;
            }

            // Adds the reimbursement only if the whole amount fits; otherwise nothing is added,
            // but the claim popup is still shown.
            if (StaticPlayer.playerData.CanPlayerPick(reimburseKey, reimburseAmount) == PickUpResult.All)
            {
                StaticPlayer.playerData.AddItemToInventory(reimburseKey, reimburseAmount);
            }
        }
        else
        {
            // With keys missing, only the world audio is restored and the menu is left as it is.
            Debug.LogError("ArchaeologyGameUI StopGame missing keys!");

            if (ControllerHelper.worldController.world.musicIndex != 0)
            {
                ControllerHelper.audioManager.PlayMusic(ControllerHelper.worldController.world.musicIndex);
            }
            else
            {
                ControllerHelper.audioManager.StopMusic();
            }
            // Ambient
            if (ControllerHelper.worldController.world.ambientIndex.Length > 0)
            {
                ControllerHelper.audioManager.PlayAmbient(ControllerHelper.worldController.world.ambientIndex);
            }
            return;
        }
        
        string infoText;
        // Cancelled and OutOfTime get their own text, and every other code gets the generic
        // message.
        switch((MiniGameActionResult)currentMessage["MiniGameAction"].int32Value)
        {
            case MiniGameActionResult.Cancelled:
                infoText = "You gave up. Fossil ruined.";
                break;
            case MiniGameActionResult.OutOfTime:
                infoText = "Out of time! Fossil ruined.";
                break;
            default:
                infoText = "Fossil ruined.";
                break;
        }

        // The popup is filled in before deciding how to show it, and its claim button names the
        // reimbursed block type.
        GenericClaimPopupUI.SetPopupValue(reimburseKey, PopupMode.JustAction, infoText, reimburseAmount, "Claim " + TextManager.GetBlockTypeName(reimburseKey.blockType), "Cancel", null, null, AudioManager.SoundType.PuzzleFail);

        if (ControllerHelper.rootUI != null && ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(ArchaeologyGameUI))
        {
            // The puzzle is topmost, so the tiles are locked, the values cleared and the puzzle
            // replaced by the claim popup.
            ArchaeologyGameUI archaeologyGameUI = ControllerHelper.rootUI.GetUIElementOfType<ArchaeologyGameUI>();
            for (int i = 0; i < archaeologyGameUI.gameSlots.Length; i++)
            {
                archaeologyGameUI.gameSlots[i].button.enabled = false;
            }
            archaeologyGameUI.ClearValues();
            ControllerHelper.rootUI.SwapToMenu(typeof(ArchaeologyGameUI), typeof(GenericClaimPopupUI));
        }
        else if (ControllerHelper.rootUI != null)
        {
            // We can also get this request if the game ended before server could get to it
            // We want to tell the player still that the fossil is ruined
            ArchaeologyGameUI archaeologyGameUI = ControllerHelper.rootUI.GetUIElementOfType<ArchaeologyGameUI>();
            // This branch also covers a confirmation PopupUI shown over the puzzle, such as the
            // give-up dialog: that popup is replaced by the claim popup, the puzzle is toggled and
            // the veil is hidden.
            if (archaeologyGameUI != null && archaeologyGameUI.gameObject.activeSelf)
            {
                if (ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(PopupUI))
                {
                    ControllerHelper.rootUI.SwapToMenu(typeof(PopupUI), typeof(GenericClaimPopupUI));
                }
                ControllerHelper.rootUI.OnOrOffMenu(typeof(ArchaeologyGameUI));
                ControllerHelper.rootUI.HideBlackVeil(false);
            }
            if (archaeologyGameUI != null)
            {
                archaeologyGameUI.ClearValues();
            }

            // If only the gameplay UI is showing, the claim popup is opened directly.
            if (ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(GameplayUI))
            {
                ControllerHelper.rootUI.OnOrOffMenu(typeof(GenericClaimPopupUI));
            }
        }

        // Music back
        if (ControllerHelper.worldController.world.musicIndex != 0)
        {
            ControllerHelper.audioManager.PlayMusic(ControllerHelper.worldController.world.musicIndex);
        }
        else
        {
            ControllerHelper.audioManager.StopMusic();
        }

        // Ambient
        if (ControllerHelper.worldController.world.ambientIndex.Length > 0)
        {
            ControllerHelper.audioManager.PlayAmbient(ControllerHelper.worldController.world.ambientIndex);
        }
    }
    
    public void SetShuffleOn(bool on)
    {
        shuffleOn = on;
        // Zeroing the timer makes turning shuffle on reshuffle on the next Update.
        shuffleTimer = 0;
    }

    // We wait for a bit before starting the game to see some shuffling
    private IEnumerator WaitForShuffleAndStartGame()
    {
        // With 0.25 s steps, the tiles reshuffle a few times before the request goes out, and they
        // keep shuffling until StartGame turns shuffle off.
        SetShuffleOn(true);
        yield return new WaitForSeconds(0.5f);
        OutgoingMessages.SendStartArchaeologyGameMessage(ArchaeologyGameUI.fossilIk);
    }

    // Server doesn't give us which game to show, that were the popup data comes
    public static void CompleteGame(BSONObject currentMessage)
    {
        // The flag is cleared before the key check, so tile clicks stop even if the message is
        // incomplete.
        gameIsRunning = false;
        PlayerData.InventoryKey newItemKey = PlayerData.InventoryKey.GetNoneBlockKey();
        if (currentMessage.ContainsKey(NetStrings.InventoryKey))
        {
            newItemKey = PlayerData.InventoryKey.IntToInventoryKey((int)currentMessage[NetStrings.InventoryKey]);
            // Adds the prize using the overload without an amount, and the popup below shows an
            // amount of 1.
            StaticPlayer.playerData.AddItemToInventory(newItemKey);
        }
        else
        {
            Debug.LogError("ArchaeologyGameUI CompleteGame missing keys!");
            if(ControllerHelper.worldController.world.musicIndex != 0)
            {
                ControllerHelper.audioManager.PlayMusic(ControllerHelper.worldController.world.musicIndex);
            }
            else
            {
                ControllerHelper.audioManager.StopMusic();
            }
            // Ambient
            if (ControllerHelper.worldController.world.ambientIndex.Length > 0)
            {
                ControllerHelper.audioManager.PlayAmbient(ControllerHelper.worldController.world.ambientIndex);
            }
            return;
        }
        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PuzzleSolved);
        // When the puzzle is not topmost, the prize is still added to the inventory but no popup
        // is shown.
        if (ControllerHelper.rootUI != null && ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(ArchaeologyGameUI))
        {
            ArchaeologyGameUI archaeologyGameUI = ControllerHelper.rootUI.GetUIElementOfType<ArchaeologyGameUI>();
            for (int i = 0; i < archaeologyGameUI.gameSlots.Length; i++)
            {
                archaeologyGameUI.gameSlots[i].button.enabled = false;
            }

            // The claim popup is filled in before the swap that displays it.
            GenericClaimPopupUI.SetPopupValue(newItemKey, PopupMode.Ok, "You found " + TextManager.GetBlockTypeName(newItemKey.blockType), 1, "Claim", "Cancel", null, null, AudioManager.SoundType.ClaimPrizeShow);
            ControllerHelper.rootUI.SwapToMenu(typeof(ArchaeologyGameUI), typeof(GenericClaimPopupUI));

            archaeologyGameUI.ClearValues();
        }

        // Music back
        if (ControllerHelper.worldController.world.musicIndex != 0)
        {
            ControllerHelper.audioManager.PlayMusic(ControllerHelper.worldController.world.musicIndex);
        }
        else
        {
            ControllerHelper.audioManager.StopMusic();
        }
        // Ambient
        if (ControllerHelper.worldController.world.ambientIndex.Length > 0)
        {
            ControllerHelper.audioManager.PlayAmbient(ControllerHelper.worldController.world.ambientIndex);
        }
    }

    public static void HandleGameActionResponse(BSONObject currentMessage)
    {
        // A normal reply changes nothing, because GameSlotClicked already moved the tiles; only a
        // reply carrying ErrorReason rebuilds the layout.
        if (currentMessage.ContainsKey(NetStrings.MiniGameData))
        {
            if (ControllerHelper.rootUI != null && ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(ArchaeologyGameUI))
            {
                ArchaeologyGameUI archaeologyGameUI = ControllerHelper.rootUI.GetUIElementOfType<ArchaeologyGameUI>();

                List<int> positions = currentMessage[NetStrings.MiniGameData].int32ListValue;
                // Rebuilding requires exactly nine entries, one slot number per grid index, as in
                // StartGame.
                if (positions.Count == archaeologyGameUI.gameSlots.Length)
                {
                    // For later, if we get something back saying we failed, we will reposition by request
                    if (currentMessage.ContainsKey(NetStrings.ErrorReason))
                    {
                        MiniGameActionResult resultCode = (MiniGameActionResult)currentMessage[NetStrings.ErrorReason].int32Value;
                        Debug.LogError("ArchaeologyGame error: " + resultCode.ToString());
                        int index = 0;
                        int gridX = 0;
                        while (index < positions.Count)
                        {
                            archaeologyGameUI.gameSlots[positions[index]].SetNewGridSpot(index);
                            archaeologyGameUI.gameSlots[positions[index]].SetActive(true);
                            UnityEngine.UI.Image go = archaeologyGameUI.gameSlots[positions[index]].button.image;
                            // Unlike StartGame, this snaps each tile straight to the server's
                            // position instead of letting Update animate it.
                            go.rectTransform.localPosition = (archaeologyGameUI.indexPositions[index]);
                            index++;
                            gridX = (gridX + 1) % 3;
                        }
                    }
                }
                else
                {
                    UnityEngine.Debug.Log("HandleMiniGameStart slot count differs from server's!");
                    OutgoingMessages.SendStopMiniGameMessage(MiniGameType.Archaeology);
                }
            }
            else
            {
                UnityEngine.Debug.Log("HandleMiniGameStart UI is missing for ArchaeologyGameUI!");
                OutgoingMessages.SendStopMiniGameMessage(MiniGameType.Archaeology);
            }
        }
        else
        {
            Debug.LogError("ArchaeologyGameUI HandleGameActionResponse missing keys!");
        }
    }

    private void GameSlotClicked(int number)
    {
        // Clicks are ignored before the round starts and during the shuffle; number is at least 1,
        // since slot 0 has no listener.
        if (gameIsRunning && !shuffleOn && gameSlots != null && number < gameSlots.Length)
        {
            int clickedIndexX = -1;
            int clickedIndexY = -1;
            int emptyIndexX = -1;
            int emptyIndexY = -1;

            // Empty slot is always at 0 at start
            int indexEmpty = gameSlots[0].placeInGrid;
            int indexClicked = gameSlots[number].placeInGrid;
            if (indexEmpty != indexClicked)
            {
                // Scans grid indices row by row, turning each into a column (xGrid, which cycles
                // 0-2) and a row (index / 3), and stops once both cells are found.
                int index = 0;
                int xGrid = 0;
                while (index < gameSlots.Length)
                {
                    if (index == indexEmpty)
                    {
                        emptyIndexY = index / 3;
                        emptyIndexX = xGrid;
                        if (clickedIndexX != -1)
                        {
                            break;
                        }
                    }
                    else if(index == indexClicked)
                    {
                        clickedIndexY = index / 3;
                        clickedIndexX = xGrid;
                        if (emptyIndexX != -1)
                        {
                            break;
                        }
                    }
                    index++;
                    xGrid = (xGrid + 1) % 3;
                }

                // We want to only do anything if clicked item is directly connected to our empty slot
                // The only way to do that, is to see if indices differ - in which case the row or collumn is different on the grid
                bool xDoesDiffer = clickedIndexX == emptyIndexX;
                bool yDoesDiffer = clickedIndexY == emptyIndexY;
                bool okToProceed = false;
                // Example: empty at index 4 (column 1, row 1) and clicked index 7 (column 1, row
                // 2) share a column with rows 1 apart, so the move goes ahead; index 5 against an
                // empty index 6 shares neither, so it is ignored even though the indices differ by
                // 1.
                if (xDoesDiffer || yDoesDiffer)
                {
                    // If x is same in indexes, we have to have index diffs of just 1
                    if (xDoesDiffer)
                    {
                        if(Math.Abs(clickedIndexY - emptyIndexY) == 1)
                        { 
                            okToProceed = true;
                        }
                    }
                    else if (yDoesDiffer)
                    {
                        if(Math.Abs(clickedIndexX - emptyIndexX) == 1)
                        { 
                            okToProceed = true;
                        }
                    }
                }

                if(okToProceed)
                {
                    ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PuzzleDrag);

                    // Swapping grid indices moves both tiles on screen through Update, and the
                    // server is sent the clicked tile's grid index from before the swap.
                    int tempIndex = gameSlots[0].placeInGrid;
                    gameSlots[0].SetNewGridSpot(gameSlots[number].placeInGrid);
                    gameSlots[number].SetNewGridSpot(tempIndex);

                    OutgoingMessages.SendArchaeologyGameActionMessage(indexClicked);
                }
            }
            else
            {
                Debug.LogError("Empty and clicked indices are the same! " + indexEmpty);
            }
        }
    }

    private void CancelMiniGame()
    {
        // Clearing the flag now means a second back press before the server answers closes the
        // menu through ClosePopup.
        gameIsRunning = false;
        OutgoingMessages.SendStopMiniGameMessage(MiniGameType.Archaeology);
        // No physical input anymore until server responds
        for (int i = 0; i < gameSlots.Length; i++)
        {
            gameSlots[i].button.enabled = false;
        }
    }

    public override void HardwareBackButtonPressed()
    {
        // The hardware back button behaves exactly like the on-screen negative button.
        NegativeButtonPressed();
    }
    
    public void StartButtonPressed()
    {
        if (!base.ShouldWeHandleButtonPress())
        {
            return;
        }

        // The start button does nothing while the shuffle runs, which is from confirmation until
        // the server's start arrives.
        if (!shuffleOn)
        {
            ControllerHelper.audioManager.PlayButtonClick();

            if (StaticPlayer.playerData.GetCount(ArchaeologyGameUI.fossilIk) != 1) // Free pass when it's the only fossil present, since it can give bone dust then
            { 
                // With any fossil count other than 1, the player needs room for 10 Bone Dust, and
                // with more than 1 fossil also one free inventory slot.
                PlayerData.InventoryKey boneDustIK = new PlayerData.InventoryKey(World.BlockType.BoneDust, PlayerData.InventoryItemType.Currency);
                PickUpResult boneDustPickup = StaticPlayer.playerData.CanPlayerPick(boneDustIK, 10);
                if (boneDustPickup != PickUpResult.All)
                {
                    ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PurchaseFail);
                    // The popup's OK action swaps back from the blue popup to this puzzle menu.
                    BluePopupUI.SetPopupValue(PopupMode.Ok, TextManager.GetText("Stack is Full"), TextManager.GetText("Your Bone Dust stack is full, please make room 10 more and try again!"), "Ok", "Cancel", new PopupEvent(() => { ControllerHelper.rootUI.SwapToMenu(typeof(BluePopupUI), typeof(ArchaeologyGameUI)); }));
                    ControllerHelper.rootUI.SwapToMenu(typeof(ArchaeologyGameUI), typeof(BluePopupUI));
                    return;
                }
                else if (StaticPlayer.playerData.GetCurrentFreeSlotsCount() < 1 && StaticPlayer.playerData.GetCount(ArchaeologyGameUI.fossilIk) > 1)
                {
                    ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PurchaseFail);
                    BluePopupUI.SetPopupValue(PopupMode.Ok, TextManager.GetText("Inventory is Full"), TextManager.GetText("Your inventory is full, please make room for one item and try again!"), "Ok", "Cancel", new PopupEvent(() => { ControllerHelper.rootUI.SwapToMenu(typeof(BluePopupUI), typeof(ArchaeologyGameUI)); }));
                    ControllerHelper.rootUI.SwapToMenu(typeof(ArchaeologyGameUI), typeof(BluePopupUI));
                    return;
                }
            }

            // StartGameButtonAction runs only if the player confirms with Start.
            PopupUI.SetPopupValue(PopupMode.OkAndCancelAndClose, "Start Playing?", "The item will be consumed on start. This action can not be cancelled. Are you sure?", "Start", "Cancel", new PopupEvent(StartGameButtonAction), null);
            ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupUI));
        }
    }

    private void StartGameButtonAction()
    {
        // Set locally before the server confirms, so the back button now offers the give-up
        // dialog.
        gameIsRunning = true;
        startButton.enabled = false;
        startButton.image.sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.InactiveButton);
        // We are playing physically now, so we want to allow presses
        for (int i = 0; i < gameSlots.Length; i++)
        {
            // The slots are enabled here, but GameSlotClicked still ignores them while shuffleOn
            // is true.
            gameSlots[i].button.enabled = true;
        }

        // The coroutine runs on this menu's GameObject, so hiding the menu stops it before the
        // start request is sent.
        StartCoroutine(WaitForShuffleAndStartGame());
    }

    public void NegativeButtonPressed()
    {
        if (!base.ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();
        // During a round, a confirmation popup decides whether CancelMiniGame runs; otherwise the
        // menu closes at once.
        if (gameIsRunning)
        {
            PopupUI.SetPopupValue(PopupMode.OkAndCancel, "Give up?", "Are you sure you want to quit? The reward will be lost.", "Quit", "Cancel", new PopupEvent(CancelMiniGame), null);
            ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupUI));
        }
        else
        {
            this.ClosePopup();
        }
    }

    // Helper struct to keep track of items
    private struct GameSlot
    {
        /// <summary>
        /// Because GameSlot is a struct, calls such as gameSlots[i].SetNewGridSpot change the array
        /// element in place; copying an element into a local first would change only the copy.
        /// </summary>
        public GameSlot(Button item, int index)
        {
            button = item;
            placeInGrid = index;
        }
        public void SetActive(bool active)
        {
            button.gameObject.SetActive(active);
        }

        public void SetNewGridSpot(int placeInGrid)
        {
            // The value must be a grid index from 0 to 8, since Update uses it to index
            // indexPositions.
            this.placeInGrid = placeInGrid;
        }

        public Button button
        {
            get; 
            private set;
        }

        // 0 is always empty space
        public int placeInGrid
        {
            get;
            private set;
        }
    }
}
