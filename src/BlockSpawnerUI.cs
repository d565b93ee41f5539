/*
 * A popup menu for editing a block spawner's settings: which block types it can produce, a
 * shuffle-bag value for each, and an X and Y offset. SetBlockSpawnerUIValues must run first; it
 * stores the target map point and item in static fields and builds the list of spawnable types for
 * that spawner's block type. RefreshUI then reads the item's current lists and offsets and
 * rebuilds one slot per spawnable type. The positive button writes the toggled slots and offsets
 * back to the item and sends a world item update, but only if the player may modify that point.
 * Every close path clears the static state, and showing or hiding is a scale tween between
 * hiddenScale and visibleScale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static World;
using Prime31.ZestKit;

public class BlockSpawnerUI : BaseMenuUI
{
  private TextMeshProUGUI headerText;
  private RectTransform headerBG;
  private RectTransform popupBG;
  private RectTransform bodyBG;
  private RectTransform group;
  private RectTransform viewport;
  private RectTransform container;
  private RectTransform offsetXWrapper;
  private TMP_InputField offsetXTextField;
  private TextMeshProUGUI offsetXTextComponent;
  private RectTransform offsetYWrapper;
  private TMP_InputField offsetYTextField;
  private TextMeshProUGUI offsetYTextComponent;
  private Button positiveButton;
  private Button negativeButton;
  public Sprite slotBG;

  // Regular variables
  private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
  /// <summary>
  /// SetupMenu replaces this with the global scale factor on X and Y and keeps Z at 1.
  /// </summary>
  private static Vector3 visibleScale = Vector3.one;

  /// <summary>
  /// These are static so the static SetBlockSpawnerUIValues can fill them before the instance
  /// refreshes. They are shared by every instance of this menu.
  /// </summary>
  private static BasicTypes.Vector2i currentMapPoint;
  private static BlockType blockType;
  private static IBlockSpawner currentData = null;
  public GameObject blockSpawnerSlotPrefab;
  private List<BlockSpawnerSlot> blockSpawnerSlots = new List<BlockSpawnerSlot>();
  /// <summary>
  /// The order of this list sets the slot order and the alternating background colours. It stays
  /// empty for any spawner type the switch does not handle, which gives zero slots.
  /// </summary>
  private static List<BlockType> spawnableBlockTypes = new List<BlockType>();

  /// <summary>
  /// Kept so a forced animation can stop a tween that is still running.
  /// </summary>
  private ITween<Vector3> scaleUITween;

  // Adjustments
  private float defaultScoresGroupY;
  /// <summary>
  /// Captured in SetupMenu so the group and viewport heights can be scaled from a fixed base rather
  /// than from already scaled sizes.
  /// </summary>
  private float defaultScoresGroupH;
  private float defaultViewportH;
  private float scaleMultiplier;
  /// <summary>
  /// These hold the last parsed values. They reach the item only when the positive button is
  /// pressed.
  /// </summary>
  private int offsetX;
  private int offsetY;

  void Update()
  {
    // This is checked every frame, and closing also clears the static spawner data.
    if (ShouldCloseMenuByPlayerValues(currentMapPoint))
    {
      ClosePopup();
    }
  }

  protected override void FindOwnComponents()
  {
    headerText = FindComponent<TextMeshProUGUI>("HeaderBG/HeaderText");
    headerBG = FindComponent<RectTransform>(transform, "HeaderBG");
    popupBG = FindComponent<RectTransform>(transform, "PopupBG");
    bodyBG = FindComponent<RectTransform>(transform, "PopupBG/BodyBG");
    group = FindComponent<RectTransform>(transform, "PopupBG/BodyBG/Group");
    viewport = FindComponent<RectTransform>(transform, "PopupBG/BodyBG/Group/Viewport");
    container = FindComponent<RectTransform>(transform, "PopupBG/BodyBG/Group/Viewport/Content");
    offsetXWrapper = FindComponent<RectTransform>(transform, "OffsetX");
    offsetXTextField = FindComponent<TMP_InputField>(transform, "OffsetX/InputField");
    offsetXTextComponent = FindComponent<TextMeshProUGUI>(transform, "OffsetX/InputField/Text");
    offsetYWrapper = FindComponent<RectTransform>(transform, "OffsetY");
    offsetYTextField = FindComponent<TMP_InputField>(transform, "OffsetY/InputField");
    offsetYTextComponent = FindComponent<TextMeshProUGUI>(transform, "OffsetY/InputField/Text");
    positiveButton = FindComponent<Button>(transform, "PositiveButton");
    negativeButton = FindComponent<Button>(transform, "NegativeButton");
  }

  protected override void SetupMenu(int width, int height)
  {
    float globalFactor = BaseMenuUI.globalScaleFactor;

    visibleScale = new Vector3(globalFactor, globalFactor, 1);

    defaultScoresGroupY = group.anchoredPosition.y;

    // This trims the group height as the global factor shrinks. For example, a factor of 0.8 gives
    // 7 × 0.2 = 1.4, and a factor of 1 gives 0.
    float s = 7 * (1.0f - globalFactor);
    defaultScoresGroupH = group.sizeDelta.y - s;
    defaultViewportH = viewport.sizeDelta.y;
    // Examples: a factor of 0.4 gives 0.5, clamped up to 0.6; 0.95 gives 1.05, clamped to 1.0; 0.7
    // gives 0.8.
    scaleMultiplier = Mathf.Clamp(globalFactor + 0.1f, 0.6f, 1.0f);

    // Header, popup, body, buttons and offset wrappers are multiplied from their current values,
    // while group and viewport use the defaults captured just above.
    AdjustHeight(scaleMultiplier);
  }

  public override void DoVisualRefresh()
  {
    gameObject.SetActive(true);
    // The menu starts at hidden scale so the show tween grows it from there to visibleScale.
    transform.localScale = hiddenScale;
    RefreshUI();
  }

  public override bool DoesMenuNeedBlackVeil()
  {
    return true;
  }

  protected override IEnumerator DoHideAnimation(bool doInstant = false)
  {
    // Waits one frame before starting the tween.
    yield return null;
    Action<ITween<Vector3>> defaultHideComplete = (tween) =>
    {
        // The tween's context is set to this in DefaultUIAnimation, so the cast recovers the
        // instance without the lambda capturing it.
        BlockSpawnerUI x = tween.context as BlockSpawnerUI;
        x.HideCompleted();
    };
    DefaultUIAnimation(hiddenScale, MenuTweenState.Hidden, false, defaultHideComplete);
  }

  protected override IEnumerator DoShowAnimation(bool doInstant = false)
  {
    yield return null;
    Action<ITween<Vector3>> defaultShowComplete = (tween) =>
    {
        BlockSpawnerUI x = tween.context as BlockSpawnerUI;
        x.ShowCompleted();
    };
    DefaultUIAnimation(visibleScale, MenuTweenState.Visible, false, defaultShowComplete);
  }

  private void DefaultUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
  {
    // The forced path jumps straight to the final scale and state. Both callers here pass false,
    // so they take the tween path.
    if (forced)
    {
        tweenState = newState;
        if (scaleUITween != null && scaleUITween.isRunning())
        {
            scaleUITween.stop(bringToCompletion: true);
        }
        transform.localScale = newLocalScale;
    }
    else
    {
        tweenState = MenuTweenState.Tweening;
        // The completion handler sets the final Visible or Hidden state; until then the state
        // stays Tweening.
        scaleUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
        scaleUITween.start();
    } 
  }

  private void HideCompleted()
  {
    tweenState = MenuTweenState.Hidden;
    // Deactivated only after the tween ends; DoVisualRefresh reactivates it.
    gameObject.SetActive(false);
    if (ControllerHelper.worldButtonsUI != null)
    {
        ControllerHelper.worldButtonsUI.ForceUpdate();
    }
  }

  private void ShowCompleted()
  {
    tweenState = MenuTweenState.Visible;
  }

  public static void SetBlockSpawnerUIValues(BasicTypes.Vector2i mapPoint, WorldItemBase wib)
  {
    // A non-null item that does not implement IBlockSpawner throws InvalidCastException here. A
    // null item leaves currentData null and keeps the previous blockType.
    currentData = (IBlockSpawner) wib;
    currentMapPoint = mapPoint;
    if (wib != null)
    {
      blockType = wib.blockType;
    }

    spawnableBlockTypes = new List<BlockType>();
    switch(blockType)
    {
        case BlockType.TreasureSpawner:
            // None is the first choice for both handled spawner types.
            spawnableBlockTypes.Add(BlockType.None);
            spawnableBlockTypes.Add(BlockType.NetherTreasure);
            spawnableBlockTypes.Add(BlockType.NetherGiftBox);
            spawnableBlockTypes.Add(BlockType.GiftBox);
            break;
        case BlockType.CheckPointSpawner:
            spawnableBlockTypes.Add(BlockType.None);
            spawnableBlockTypes.Add(BlockType.CheckPoint);
            spawnableBlockTypes.Add(BlockType.CheckpointBonfire);
            break;
    }
  }

  /// <summary>
  /// currentMapPoint is left as it is.
  /// </summary>
  private void ClearStaticDataAfterButtonPress()
  {
    currentData = null;
    blockType = BlockType.None;
    spawnableBlockTypes = new List<BlockType>();
  }

  public void RefreshUI()
  {
    headerText.text = TextManager.GetBlockTypeName(blockType) + " " + TextManager.GetText("Spawner");

    // Defaults
    List<int> possibleBlockTypes = new List<int>();
    List<int> shuffleBagValues = new List<int>();

    // With no data, both lists stay empty, so every slot is off with a shuffle value of 1. The
    // offsets and their texts also keep their previous values.
    if (currentData != null)
    {
      possibleBlockTypes = currentData.GetPossibleBlockTypes();
      shuffleBagValues = currentData.GetBlockTypesShuffleBagValues();

      // Offsets
      offsetX = currentData.GetOffsetX();
      offsetXTextComponent.text = offsetX.ToString();
      offsetY = currentData.GetOffsetY();
      offsetYTextComponent.text = offsetY.ToString();
    }

    // Clean slots out
    if (blockSpawnerSlots != null)
    {
      for (int i = 0; i < blockSpawnerSlots.Count; i++)
      {
        // DestroyImmediate removes the old slots at once rather than at the end of the frame, so
        // only the new slots remain under the container.
        DestroyImmediate(blockSpawnerSlots[i].gameObject);
      }
    }
    blockSpawnerSlots = new List<BlockSpawnerSlot>();

    for (int i = 0; i < spawnableBlockTypes.Count; i++)
    {
      BlockSpawnerSlot spawnerSlotScript = null;
      // The list was just emptied and gains one slot per pass, so this always holds and
      // spawnerSlotScript is never null at SetData.
      if (blockSpawnerSlots.Count < spawnableBlockTypes.Count)
      {
        RectTransform currentSlot = Instantiate(blockSpawnerSlotPrefab).GetComponent<RectTransform>();

        // Background
        currentSlot.GetComponent<Image>().sprite = slotBG;

        currentSlot.SetParent(container, false);
        currentSlot.localScale = Vector3.one;

        spawnerSlotScript = currentSlot.GetComponent<BlockSpawnerSlot>();
        spawnerSlotScript.SetUIElement(currentSlot);
        blockSpawnerSlots.Add(spawnerSlotScript);
      }
      // See what to set the values to
      bool toggleState = false;
      int index = 0;
      // If a type appears more than once, the last matching index wins.
      for (int j = 0; j < possibleBlockTypes.Count; j++)
      {
          if (possibleBlockTypes[j] == (int) spawnableBlockTypes[i])
          {
              toggleState = true;
              index = j;
          }
      }
      int shuffleValue = 1;
      // Saved values are used only when both lists have the same length. For example, with
      // possible [3, 7] and shuffle [2, 5], the slot for type 7 is on with value 5; a shuffle list
      // of length 1 falls back to 1.
      if (toggleState && possibleBlockTypes.Count == shuffleBagValues.Count)
      {
          shuffleValue = shuffleBagValues[index];
      }

      // Set data
      spawnerSlotScript.SetData(spawnableBlockTypes[i], toggleState, shuffleValue, null);
      spawnerSlotScript.RefreshUI(i);
    }

    FixSlotBackgroundColors();
  }

  private void FixSlotBackgroundColors()
  {
    // The first counted slot gets alpha 0.5 and the next is opaque, and so on. Slots without a UI
    // element are skipped and do not flip the toggle.
    bool toggle = false;
    for (int i = 0; i < blockSpawnerSlots.Count; i++)
    {
        if (blockSpawnerSlots[i].HasUIElement())
        {
            if (toggle)
            {
                blockSpawnerSlots[i].GetUIElement().GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            }
            else
            {
                blockSpawnerSlots[i].GetUIElement().GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);
            }
            toggle = !toggle;
        }

    }
  }

  private void AdjustHeight(float scaleMultiplier)
  {
    // Each y position is scaled toward the centre. For example, a header at y 200 with a
    // multiplier of 0.8 moves to 160.
    headerBG.localPosition = new Vector3(
      headerBG.localPosition.x,
      headerBG.localPosition.y * scaleMultiplier,
      headerBG.localPosition.z
    );

    popupBG.sizeDelta = new Vector2(
      popupBG.sizeDelta.x,
      popupBG.sizeDelta.y * scaleMultiplier
    );

    bodyBG.sizeDelta = new Vector2
    (
      bodyBG.sizeDelta.x,
      bodyBG.sizeDelta.y * scaleMultiplier
    );

    positiveButton.transform.localPosition = new Vector3(
      positiveButton.transform.localPosition.x,
      positiveButton.transform.localPosition.y * scaleMultiplier,
      positiveButton.transform.localPosition.z
    );
    negativeButton.transform.localPosition = new Vector3(
      negativeButton.transform.localPosition.x,
      negativeButton.transform.localPosition.y * scaleMultiplier,
      negativeButton.transform.localPosition.z
    );

    // The group's y is reset to its captured default rather than scaled; only its height is
    // multiplied.
    group.anchoredPosition = new Vector3
    (
      0,
      defaultScoresGroupY,
      0
    );
    group.sizeDelta = new Vector2
    (
      group.sizeDelta.x,
      defaultScoresGroupH * scaleMultiplier
    );

    offsetXWrapper.transform.localPosition = new Vector3(
      offsetXWrapper.transform.localPosition.x,
      offsetXWrapper.transform.localPosition.y * scaleMultiplier,
      offsetXWrapper.transform.localPosition.z
    );
    offsetYWrapper.transform.localPosition = new Vector3(
      offsetYWrapper.transform.localPosition.x,
      offsetYWrapper.transform.localPosition.y * scaleMultiplier,
      offsetYWrapper.transform.localPosition.z
    );

    viewport.sizeDelta = new Vector2
    (
        viewport.sizeDelta.x,
        defaultViewportH * scaleMultiplier
    );
  }

  /// <summary>
  /// This recomputes only the group and viewport from the stored defaults, so repeated calls give
  /// the same result.
  /// </summary>
  private void UpdateHeight()
  {
    group.anchoredPosition = new Vector3
    (
      0,
      defaultScoresGroupY,
      0
    );
    group.sizeDelta = new Vector2
    (
      group.sizeDelta.x,
      defaultScoresGroupH * scaleMultiplier
    );

    viewport.sizeDelta = new Vector2
    (
        viewport.sizeDelta.x,
        defaultViewportH * scaleMultiplier
    );
  }

  private void ClosePopup()
  {
    ControllerHelper.rootUI.OnOrOffMenu(this.GetType());
    // Runs after the menu switch so static data is cleared on every close path.
    ClearStaticDataAfterButtonPress();
  }

  public void ParseOffsetXValueValueAndSetText()
  {
    // The parsed int is written back to the text, so the display shows the value that will be
    // saved.
    offsetX = StringHelper.GetInt(offsetXTextField.text);
    offsetXTextComponent.text = offsetX.ToString();
  }

  public void ParseOffsetYValueValueAndSetText()
  {
    offsetY = StringHelper.GetInt(offsetYTextField.text);
    offsetYTextComponent.text = offsetY.ToString();
  }

  public override void HardwareBackButtonPressed()
  {
    // The back button confirms, so pending changes are saved, not discarded.
    PositiveButtonClicked();
  }

  public void PositiveButtonClicked()
  {
    if (!ShouldWeHandleButtonPress())
    {
      return;
    }
    ControllerHelper.audioManager.PlayButtonClick();
    // Without modify rights nothing is written, but the popup still closes below.
    if (ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyItemData(currentMapPoint, StaticPlayer.playerData))
    {
      if (currentData != null)
      {
        List<int> possibleBlockTypes = new List<int>();
        List<int> shuffleBagValues = new List<int>();
        // Both lists are appended together in slot order, so their indices line up. RefreshUI
        // relies on that when it checks that the counts are equal.
        for (int i = 0; i < blockSpawnerSlots.Count; i++)
        {
          if (blockSpawnerSlots[i].GetToggleState())
          {
            possibleBlockTypes.Add((int) blockSpawnerSlots[i].GetBlockType());
            shuffleBagValues.Add(blockSpawnerSlots[i].GetShuffleBagValue());
            Debug.Log("ADD: " + (int) blockSpawnerSlots[i].GetBlockType() + " : " + blockSpawnerSlots[i].GetShuffleBagValue());
          }
        }
        currentData.SetPossibleBlockTypes(possibleBlockTypes);
        currentData.SetBlockTypesShuffleBagValues(shuffleBagValues);

        // Offsets
        currentData.SetOffsetX(offsetX);
        currentData.SetOffsetY(offsetY);

        // Send message to all
        OutgoingMessages.SendWorldItemUpdateMessage(currentMapPoint, (WorldItemBase)currentData, PlayerTool.WrenchTool);
      } 
    }
    ClosePopup();
  }

  public void NegativeButtonClicked()
  {
    if (!ShouldWeHandleButtonPress())
    {
      return;
    }
    // Nothing is written to the spawner; any toggles or offsets changed in the popup are dropped
    // when it closes.
    ControllerHelper.audioManager.PlayButtonClick();
    // Don't do anything since this is the negative button, just close the popup
    ClosePopup();
  }
}
