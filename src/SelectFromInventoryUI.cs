using System;
using System.Collections;
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SelectFromInventoryUI : BaseMenuUI
{
    private static string topic = string.Empty;
    private static string negative = string.Empty;
    private static int screenHeight = 0;
    private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
    private static Action<PlayerData.InventoryKey, short> forwardPositiveAction = null;
    private static World.BlockType currentStorageType = World.BlockType.None;
    private static Type menuAfterCancel = typeof(SelectFromInventoryUI);
    private static GameObject clonedInventory = null;

    private TextMeshProUGUI topicText;
    private TextMeshProUGUI negativeText;
    private ITween<Vector3> selectFromInventoryUITween;
    private float basicScaleFactor;//used to adjust the scaling towards the screen resolution.

    #region Setup
    protected override void FindOwnComponents()
    {
        negativeText = FindComponent<TextMeshProUGUI>("NegativeText");
        topicText = FindComponent<TextMeshProUGUI>("HeaderText");
    }

    protected override void SetupMenu(int width, int height)
    {
        screenHeight = height;
        basicScaleFactor = globalScaleFactor;

        negative = TextManager.GetText("cancel");
        topic = TextManager.GetText("SELECT ITEM TO STORE");
    }

    public override void DoVisualRefresh()
    {
        transform.localScale = hiddenScale;
        topicText.text = topic;
        negativeText.text = negative;
        DuplicateInventory();
    }
    #endregion

    #region Tween
    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        yield return null;
        Action<ITween<Vector3>> doAfterTween = (tween) => { var t = (SelectFromInventoryUI) tween.context; t.HideCompleted(); };
        SelectFromInventoryUIAnimation(hiddenScale, MenuTweenState.Hidden, false, doAfterTween);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;
        Action<ITween<Vector3>> doAfterTween = (tween) => { var t = (SelectFromInventoryUI) tween.context; t.ShowCompleted(); };
        SelectFromInventoryUIAnimation(Vector3.one, MenuTweenState.Visible, false, doAfterTween);
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    private void SelectFromInventoryUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
    {
        if(forced) {
            tweenState = newState;
            if(selectFromInventoryUITween != null) {
                selectFromInventoryUITween.stop(true);
            }
            transform.localScale = newLocalScale;
        } else {
            tweenState = MenuTweenState.Tweening;
            selectFromInventoryUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
            selectFromInventoryUITween.start();
        }
    }

    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        gameObject.SetActive(false);
    }

    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }
    #endregion

    #region Functions
    ///<summary>
    ///Sets the forward positive action that is being given by the menu that opened this one, sets the cancel menu to the same menu because its standard behavior
    ///Do NOT call directly! Used in SelectionPopupUI!
    ///</summary>
    public static void SetSelectFromInventory(Action<PlayerData.InventoryKey, short> forwardPositiveFunction, World.BlockType storageItem, Type menuAfterCancel) {
        forwardPositiveAction = forwardPositiveFunction;
        currentStorageType = storageItem;
        SelectFromInventoryUI.menuAfterCancel = menuAfterCancel;
    }

    private void ClosePopup() {
        ControllerHelper.rootUI.OnOrOffMenu(typeof(SelectFromInventoryUI));
    }

    private void BackToPreviousMenu() {
        ControllerHelper.rootUI.SwapToMenu(typeof(SelectFromInventoryUI), menuAfterCancel);
    }
    #endregion

    #region InventoryStuff
    ///<summary>
    ///Duplicates the current inventory, shrink it and place the duplicate in the SelectFromInventoryPopup, supports lots of other inventorys (but not the boosterinventory strangely) so we really dont have to change the ui files!
    ///The duplicate inventory isnt connected to the inventory at all, so only correct the visuals. And because the duplicates the same way as the Inventory, you get all the prefabs refreshing.
    ///</summary>
    private void DuplicateInventory() {
        GameObject originalInventory = GameObject.Find("FullInventory");
        clonedInventory = Instantiate(originalInventory);

        clonedInventory.transform.SetParent(this.transform);
        clonedInventory.transform.localScale = Vector3.one;
        clonedInventory.transform.localPosition = new Vector3(0f, (0.75f * screenHeight) * 0.5f, 0f); //so it is ontop of the blackveil but below the xbutton
        int newInventoryheight = screenHeight / 2 + Mathf.RoundToInt(clonedInventory.transform.localPosition.y);

        RectTransform rtBGofDuplicate = FindComponent<RectTransform>(clonedInventory.transform, "FullInventoryBG");
        Vector2 newSizeOfDuplicate = new Vector2(GetWidthInPixels(rtBGofDuplicate), newInventoryheight);
        RectTransform rtDatabaseOfDuplicate = FindComponent<RectTransform>(clonedInventory.transform, "Scroll View");
        Vector2 newDatabaseSizeOfDuplicate = new Vector2(GetWidthInPixels(rtDatabaseOfDuplicate), newInventoryheight / 1.02f);
        SetScaleAndSize(rtBGofDuplicate, newSizeOfDuplicate, basicScaleFactor);
        SetScaleAndSize(rtDatabaseOfDuplicate, newDatabaseSizeOfDuplicate, 1);
        Transform contentParentOfDuplicate = clonedInventory.transform.Find("Scroll View/Viewport/Content");

        //putting where we want the item button click to send the item to, when clicked
        int childs = contentParentOfDuplicate.childCount;
        for(int i = 0; i < childs; i++) { //for each slot in the inventory of the dupl.
            if(contentParentOfDuplicate.GetChild(i).Find("Button") != null) { //if an item slot
                Button currentSlot = contentParentOfDuplicate.GetChild(i).Find("Button").GetComponent<Button>();

                currentSlot.onClick.RemoveAllListeners();

                int slotNumber = i + 1;
                currentSlot.onClick.AddListener(() => { InventoryItemButtonClicked(slotNumber);});
            }
        }
    }

    ///<summary>
    ///Called when the user chooses an item, looks up the item of the slot and removes the inventory duplicate.
    ///</summary>
    public void InventoryItemButtonClicked(int slotNumber) {
        if(!ShouldWeHandleButtonPress())
            return;

        PlayerData.InventoryKey[] invAsArray = StaticPlayer.playerData.GetInventoryAsOrderedByInventoryItemType();
        PlayerData.InventoryKey specificKeyForSlot = invAsArray[slotNumber - 1];
        short amountOfThisItem = StaticPlayer.playerData.GetCount(specificKeyForSlot);
        Destroy(clonedInventory);
    }

    ///<summary>
    ///Removes the inventory duplicate and goes back to the previous menu
    ///</summary>
    public void NegativeButtonClicked() {
        if(!ShouldWeHandleButtonPress())
            return;
        Destroy(clonedInventory);
        BackToPreviousMenu();
    }
    #endregion
}
