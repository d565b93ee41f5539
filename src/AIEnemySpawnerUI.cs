/*
 * Runs the popup for editing an AI enemy spawner world item: which enemy types it may spawn, each
 * type's shuffle-bag weight and direction, and an X/Y offset. A caller first passes the item and
 * its map point to the static SetAIEnemySpawnerUIValues; RefreshUI then rebuilds one slot row per
 * enemy type that the config allows in this menu and fills it from the item's three lists. Show
 * and hide are scale tweens between hiddenScale and visibleScale. On the positive button the
 * toggled slots are read back into three parallel lists, written to the item and sent as a world
 * item update; every exit path goes through ClosePopup, which clears the static item.
 */
using System.Collections.Generic;
using Prime31.ZestKit;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AIEnemySpawnerUI : BaseMenuUI
{
	private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
	private static Vector3 visibleScale = Vector3.one;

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

    /// <summary>
    /// Static so SetAIEnemySpawnerUIValues can set it before the menu opens; Update also checks it
    /// each frame to decide whether the popup must close.
    /// </summary>
    private static BasicTypes.Vector2i currentMapPoint;

    public GameObject aiEnemySpawnerSlotPrefab;

    /// <summary>
    /// Slots in the order RefreshUI added them, which is the order PositiveButtonClicked writes the
    /// types back in.
    /// </summary>
    private List<AIEnemySpawnerSlot> aiEnemySpawnerSlots = new List<AIEnemySpawnerSlot>();

    private ITween<Vector3> scaleUITween;

    /// <summary>
    /// Group position, group height and viewport height as captured in SetupMenu; AdjustHeight and
    /// UpdateHeight size from these rather than from the current values.
    /// </summary>
    private float defaultScoresGroupY;
    private float defaultScoresGroupH;
    private float defaultViewportH;

    /// <summary>
    /// Height factor in the range 0.6 to 1, set in SetupMenu.
    /// </summary>
    private float scaleMultiplier;

    private int offsetX;
    private int offsetY;

    /// <summary>
    /// Item being edited; null once the popup has closed, in which case RefreshUI shows every slot
    /// untoggled with default values and the positive button saves nothing.
    /// </summary>
    private static IAIEnemySpawner currentData = null;

    private void Update()
    {
        if (ShouldCloseMenuByPlayerValues(currentMapPoint))
        {
            ClosePopup();
        }
    }

    protected override void FindOwnComponents()
    {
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
      // Example: a globalScaleFactor of 0.8 gives a visible scale of (0.8, 0.8, 1), 1.4 pixels
      // trimmed from the group height and a scaleMultiplier of 0.9; a factor of 0.3 gives 0.4,
      // which is clamped up to 0.6.
      float objectSize = globalScaleFactor;
      visibleScale = new Vector3(objectSize, objectSize, 1);

      defaultScoresGroupY = group.anchoredPosition.y;
      float extraBorderPixels =  (1f-objectSize)*7f;
      defaultScoresGroupH = group.sizeDelta.y-extraBorderPixels;
      defaultViewportH = viewport.sizeDelta.y;

      scaleMultiplier = Mathf.Clamp(objectSize+0.1f, 0.6f, 1f);

      AdjustHeight(scaleMultiplier);
    }

    public override void DoVisualRefresh()
    {
        gameObject.SetActive(true);
        // Starts at hiddenScale so the show tween grows the popup from there up to visibleScale.
        transform.localScale = hiddenScale;

        RefreshUI();
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        // Waits one frame before the tween starts.
        yield return null;

        // The handler gets the menu back through the tween's context, which DefaultUIAnimation
        // sets to this.
        Action<ITween<Vector3>> doAfterTween = delegate (ITween<Vector3> tween)
        {
            ((AIEnemySpawnerUI)tween.context).HideCompleted();
        };

        DefaultUIAnimation(hiddenScale, MenuTweenState.Hidden, false, doAfterTween);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;

        Action<ITween<Vector3>> doAfterTween = delegate (ITween<Vector3> tween)
        {
            ((AIEnemySpawnerUI)tween.context).ShowCompleted();
        };

        DefaultUIAnimation(visibleScale, MenuTweenState.Visible, false, doAfterTween);
    }

    /// <summary>
    /// With forced, any running tween is stopped and the scale snaps at once; otherwise the state
    /// stays Tweening until the completion handler sets Hidden or Visible. Both callers here pass
    /// false.
    /// </summary>
    private void DefaultUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
    {
        if (forced)
        {
            tweenState = newState;
            if ((scaleUITween != null) && scaleUITween.isRunning())
            {
                scaleUITween.stop(true, true);
            }
            transform.localScale = newLocalScale;
        }
        else
        {
            tweenState = MenuTweenState.Tweening;
            scaleUITween = gameObject.transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements);
            scaleUITween.setContext(this);
            scaleUITween.setCompletionHandler(doAfterTween);
            scaleUITween.start();
        }
    }

    private void HideCompleted(){
        tweenState = MenuTweenState.Hidden;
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

    public static void SetAIEnemySpawnerUIValues(BasicTypes.Vector2i mapPoint, WorldItemBase wib)
    {
      currentData = (IAIEnemySpawner)wib;
      currentMapPoint = mapPoint;
    }

    private void ClearStaticDataAfterButtonPress()
    {
      currentData = null;
    }

    public void RefreshUI()
    {
        List<int> possibleAIEnemyTypes = new List<int>();
        List<int> aiEnemyTypeShuffleBagValues = new List<int>();
        List<int> aiEnemyDirections = new List<int>();

        // Offsets are only read from the item when one is set; otherwise offsetX and offsetY keep
        // their earlier values.
        if (currentData != null)
        {
            possibleAIEnemyTypes = currentData.GetPossibleAIEnemyTypes();
            aiEnemyTypeShuffleBagValues = currentData.GetAIEnemyTypesShuffleBagValues();
            aiEnemyDirections = currentData.GetAIEnemyDirections();

            offsetX = currentData.GetOffsetX();
            offsetXTextComponent.text = offsetX.ToString();
            offsetY = currentData.GetOffsetY();
            offsetYTextComponent.text = offsetY.ToString();
        }

        // Every existing slot object is destroyed and the list emptied, so each refresh builds its
        // rows from scratch.
        if(aiEnemySpawnerSlots.Count > 0){
            for(int i = 0; i < aiEnemySpawnerSlots.Count; i ++) {
                DestroyImmediate(aiEnemySpawnerSlots[i].gameObject);
            }
        }
        aiEnemySpawnerSlots.Clear();

        int activeSlotCount = 0;
        // Walks enemy type values 0 to 12 and skips the ones the config hides from this menu;
        // activeSlotCount counts only the shown rows.
        for (int i = 0; i < 13; i++)
        {
            if (AIEnemyConfigData.ShouldShowAIEnemyInAISpawnerMenu((AIEnemyType)i))
            { 
                AIEnemySpawnerSlot aiEnemySpawnerSlot = null;
                // A new slot is made while the list holds fewer than GetAIEnemySpawnerSlotCount()
                // + 1 entries; otherwise the entry at activeSlotCount is reused and, if it has no
                // UI element, replaced by a newly made slot at that index.
                if (aiEnemySpawnerSlots.Count < AIEnemyConfigData.GetAIEnemySpawnerSlotCount() + 1)
                {
                    RectTransform newSlot = Instantiate(aiEnemySpawnerSlotPrefab).GetComponent<RectTransform>();
                    newSlot.GetComponent<Image>().sprite = slotBG;
                    newSlot.SetParent(container, false);
                    newSlot.localScale = Vector3.one;
                    aiEnemySpawnerSlot = newSlot.GetComponent<AIEnemySpawnerSlot>();
                    aiEnemySpawnerSlot.SetUIElement(newSlot);
                    aiEnemySpawnerSlots.Add(aiEnemySpawnerSlot);
                }
                else
                {
                    Debug.Log(activeSlotCount);
                    aiEnemySpawnerSlot = aiEnemySpawnerSlots[activeSlotCount];
                    if (!aiEnemySpawnerSlots[activeSlotCount].HasUIElement())
                    {
                        RectTransform newSlot = Instantiate(aiEnemySpawnerSlotPrefab).GetComponent<RectTransform>();
                        aiEnemySpawnerSlots[activeSlotCount].GetUIElement().GetComponent<Image>().sprite = slotBG;
                        newSlot.SetParent(container, false);
                        newSlot.localScale = Vector3.one;
                        aiEnemySpawnerSlots[activeSlotCount] = newSlot.GetComponent<AIEnemySpawnerSlot>();
                        aiEnemySpawnerSlots[activeSlotCount].SetUIElement(newSlot);
                    }
                }

                bool toggleState = false;
                int activeIndex = 0;
                // A type is toggled on when it appears in the item's list; activeIndex is its
                // position there, and if it appears twice the last one counts. Example: types [2,
                // 5] with bag values [3, 1] give type 5 toggleState true, activeIndex 1 and a bag
                // value of 1.
                for(int j = 0; j < possibleAIEnemyTypes.Count; j++)
                {
                    if (possibleAIEnemyTypes[j] == i) {
                        toggleState = true;
                        activeIndex = j;
                    }
                }

                int shuffleBag = 1;
                // The stored bag value and direction are used only when their list has exactly as
                // many entries as the type list; otherwise the slot gets a bag value of 1 and the
                // type's default direction.
                if(toggleState && possibleAIEnemyTypes.Count == aiEnemyTypeShuffleBagValues.Count) {
                    shuffleBag = aiEnemyTypeShuffleBagValues[activeIndex];
                }

                int defaultDirection = (int)AIEnemyConfigData.GetAIEnemyDefaultDirection((AIEnemyType)i);
                if(toggleState && possibleAIEnemyTypes.Count == aiEnemyDirections.Count) {
                    defaultDirection = aiEnemyDirections[activeIndex];
                }

                aiEnemySpawnerSlot.SetData((AIEnemyType)i, toggleState, shuffleBag, defaultDirection, AIEnemyConfigData.GetSupportedAIEnemyDirectionsIntArray((AIEnemyType)i), null);
                aiEnemySpawnerSlot.RefreshUI(activeSlotCount);
                activeSlotCount ++;
            }
        }

        FixSlotBackgroundColors();
    }

    /// <summary>
    /// Alternates row transparency: the first slot with a UI element gets alpha 0.5, the next 1,
    /// and so on. Slots without a UI element are skipped and do not flip the pattern, so three
    /// slots come out as 0.5, 1, 0.5.
    /// </summary>
    private void FixSlotBackgroundColors()
    {
        bool isOpaque = false;
        for (int i = 0; i < aiEnemySpawnerSlots.Count; i++)
        {
            if (aiEnemySpawnerSlots[i].HasUIElement())
            {
                if (isOpaque)
                {
                    aiEnemySpawnerSlots[i].GetUIElement().GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                }
                else
                {
                    aiEnemySpawnerSlots[i].GetUIElement().GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);
                }
                isOpaque = !isOpaque;
            }
              
        }
    }

    /// <summary>
    /// Header, popup, body, buttons and offset wrappers are scaled from their current values, so
    /// each call multiplies again on top of the last one. Group and viewport heights come from the
    /// stored defaults and do not build up this way.
    /// </summary>
    private void AdjustHeight(float scaleMultiplier)
    {
          headerBG.localPosition = new Vector3(headerBG.localPosition.x, headerBG.localPosition.y*scaleMultiplier, headerBG.localPosition.z);

          popupBG.sizeDelta = new Vector2(popupBG.sizeDelta.x, popupBG.sizeDelta.y*scaleMultiplier);
          bodyBG.sizeDelta = new Vector2(bodyBG.sizeDelta.x, bodyBG.sizeDelta.y*scaleMultiplier);

        positiveButton.transform.localPosition = new Vector3(positiveButton.transform.localPosition.x, positiveButton.transform.localPosition.y*scaleMultiplier, positiveButton.transform.localPosition.z);
        negativeButton.transform.localPosition = new Vector3(negativeButton.transform.localPosition.x, negativeButton.transform.localPosition.y*scaleMultiplier, negativeButton.transform.localPosition.z);

        group.anchoredPosition = new Vector3(0, defaultScoresGroupY, 0);

        group.sizeDelta = new Vector2(group.sizeDelta.x, defaultScoresGroupH*scaleMultiplier);

        offsetXWrapper.transform.localPosition = new Vector3(offsetXWrapper.transform.localPosition.x, offsetXWrapper.transform.localPosition.y*scaleMultiplier, offsetXWrapper.transform.localPosition.z);
        offsetYWrapper.transform.localPosition = new Vector3(offsetYWrapper.transform.localPosition.x, offsetYWrapper.transform.localPosition.y*scaleMultiplier, offsetYWrapper.transform.localPosition.z);

        viewport.sizeDelta = new Vector2(viewport.sizeDelta.x, defaultViewportH*scaleMultiplier);
    }

   /// <summary>
   /// Sets only the group and viewport from the stored defaults and leaves the other elements
   /// untouched.
   /// </summary>
   private void UpdateHeight()
    {
        group.anchoredPosition = new Vector3(0, defaultScoresGroupY, 0);
        group.sizeDelta = new Vector2(group.sizeDelta.x, defaultScoresGroupH*scaleMultiplier);

        viewport.sizeDelta = new Vector2(viewport.sizeDelta.x, defaultViewportH*scaleMultiplier);
    }

    private void ClosePopup()
    {
        // Toggles this menu's type through the root UI, then drops the static item so a later
        // refresh or save cannot use it.
        ControllerHelper.rootUI.OnOrOffMenu(GetType());
        ClearStaticDataAfterButtonPress();
    }

    public void ParseOffsetXValueValueAndSetText()
    {
        // Parses the typed text and writes the number back, so the field shows the same value that
        // will be saved.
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
        // The back button takes the save path rather than the cancel path.
        PositiveButtonClicked();
    }

    public void PositiveButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();

        // Values are written only when the player may modify the item at that map point and an
        // item is set; the popup closes either way.
        if (ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyItemData(currentMapPoint, StaticPlayer.playerData) && currentData != null)
        {
            List<int> possibleAIEnemyTypes = new List<int>();
            List<int> aiEnemyTypeShuffleBagValues = new List<int>();
            List<int> aiEnemyDirections = new List<int>();

            // Only toggled slots are collected, and all three lists get one entry per slot at the
            // same index, which keeps the equal-length rule RefreshUI checks when it reads them.
            for (int i = 0; i < aiEnemySpawnerSlots.Count; i ++)
            {
                if(aiEnemySpawnerSlots[i].GetToggleState()) 
                {
                    possibleAIEnemyTypes.Add((int)aiEnemySpawnerSlots[i].GetAIEnemyType());
                    aiEnemyTypeShuffleBagValues.Add(aiEnemySpawnerSlots[i].GetShuffleBagValue());
                    aiEnemyDirections.Add(aiEnemySpawnerSlots[i].GetAIEnemyDirection());
                }
            }

            currentData.SetPossibleAIEnemyTypes(possibleAIEnemyTypes);
            currentData.SetAIEnemyTypesShuffleBagValues(aiEnemyTypeShuffleBagValues);
            currentData.SetAIEnemyDirections(aiEnemyDirections);

            currentData.SetOffsetX(offsetX);
            currentData.SetOffsetY(offsetY);

            OutgoingMessages.SendWorldItemUpdateMessage(currentMapPoint, (WorldItemBase)currentData, PlayerTool.WrenchTool);
        }
        ClosePopup();
    }

    /// <summary>
    /// Closes without writing anything to the item.
    /// </summary>
    public void NegativeButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();

        ClosePopup();
    }
}
