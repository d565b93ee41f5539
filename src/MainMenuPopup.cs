/*
 * Runs one pooled main-menu shop popup. Setup fills labels and button actions, then builds content
 * by popup type and shop node: an animated VIP image, a grid of tap-to-reveal random item buttons,
 * a row of pack item placeholders, or a cover image. Show and hide scale the inner popup object
 * with a ZestKit tween. When hiding finishes, OnHideCompleted fires, ClearItems returns the item
 * objects to MainMenuPoolManager, and ReturnToPool returns the popup itself by type.
 * BuyItemClicked sends a pack purchase and subscribes HandleItemPackBought, which turns the
 * server's roll indices into drops, adds them to the inventory and hands a new ShopNode to the
 * shop logic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;
using TMPro;
using Kernys.Bson;

public class MainMenuPopup : BaseMenuUI
{

    /// <summary>
    /// Set through SetOurMainMenuLogic. Every use in this class checks it for null first, so the
    /// popup also works without a main menu logic.
    /// </summary>
    private MainMenuLogic ourMainMenuLogic;
    /// <summary>
    /// Set through SetOurMainMenuShopLogic. It must be set before Setup for VIP, random-pack or
    /// cover-image content, before an instant hide, and before pack purchases, because those paths
    /// call it without a null check.
    /// </summary>
    private MainMenuShopLogic ourMainMenuShopLogic;
    /// <summary>
    /// Called with this popup once hiding has finished, on both the instant path and the tween
    /// path. BuyItemClicked adds a handler here that removes itself after one call.
    /// </summary>
    public Action<MainMenuPopup> OnHideCompleted;

    public GameObject coverImageObj;
    public GameObject scrollRect;
    public GameObject toolTip;

    /// <summary>
    /// Setup replaces this only when it is given a non-null node, so a later Setup without a node
    /// keeps the previous one. The purchase and money handlers read it.
    /// </summary>
    private ShopNode shopNode;

    //item pack specific
    private bool isItemPackReceived = false;

    private float price;
    private int inventorySlots;

    /// <summary>
    /// Number of items in the current item grid. RandomItemButtonClicked compares the count of
    /// revealed items against it to decide when the pack is fully opened.
    /// </summary>
    private int itemCount;

    //references to gameobjects
    private GameObject background;
    private RectTransform recttransformBackground;

    public GameObject popup;
    /// <summary>
    /// Set first thing in Setup. It decides whether Close blanks labels, which pool ClearItems
    /// returns item objects to, and which pool ReturnToPool returns the popup to.
    /// </summary>
    private Popup popupType;

    public TextMeshProUGUI labelTitle;
    public TextMeshProUGUI labelSubtitle1;
    public TextMeshProUGUI labelSubtitle2;
    public ScrollRect scrollRectDescription;
    RectTransform recttransformScrollRectDescription;
    public TextMeshProUGUI labelDescription;
    RectTransform recttransformLabelDescription;

    public GameObject buttonPositive;
    /// <summary>
    /// Replaced on every Setup that has a positive button. For ButtonPopup it is wrapped so that
    /// the popup also closes after the caller's action runs.
    /// </summary>
    private MainMenuPopupEvent buttonPositiveAction;
    private TextMeshProUGUI labelButtonPositive;
    private GameObject diamondIcon;

    public GameObject buttonNegative;
    /// <summary>
    /// Fired once by NegativeButtonClicked and then cleared. HardwareBackButtonPressed acts only
    /// while this is set, so after one negative press the back button does nothing until the next
    /// Setup.
    /// </summary>
    private MainMenuPopupEvent buttonNegativeAction;
    private TextMeshProUGUI labelButtonNegative;

    public Image popupIcon;
    public GameObject gridObject;
    private ScrollRect scrollrectItems;
    private RectTransform recttransformScrollGroup;

    public UnityEngine.UI.HorizontalLayoutGroup horizontalObject;
    public GameObject gridGroup;

    /// <summary>
    /// Index strings of the random item buttons already revealed. It is created only by a
    /// RandomPack Setup; while it is null, RandomItemButtonClicked ignores taps.
    /// </summary>
    private List<string> openedRandomItems;
    private Transform transformItemGrid;
    private GridLayoutGroup gridItems;
    private bool disableScaling = false;
    /// <summary>
    /// When true, SetupMenu leaves visibleScale as it was instead of recomputing it from the screen
    /// size.
    /// </summary>
    public bool DisableScaling { get { return disableScaling; } set { disableScaling = value; } }
    private Transform transformScrollHitArea;
    private RectTransform recttransformScrollHitArea;

    /// <summary>
    /// The tween most recently started by PopupAnimation. A forced animation or an instant hide
    /// stops it.
    /// </summary>
    private ITween<Vector3> popupTween;
    /// <summary>
    /// Completion handler for the current tween. It gets the popup through the tween's context,
    /// which PopupAnimation sets to this component.
    /// </summary>
    private System.Action<ITween<Vector3>> popupTweenAction;

    [Header("Prefabs")]
    public GameObject prefabItemPackPlaceholder;

    public GameObject prefabButtonRandomItem;

    public GameObject closeButton;

    /// <summary>
    /// Target scale for an animated show. SetupMenu sets it to 1.3 on small screens and to 1
    /// otherwise.
    /// </summary>
    private Vector3 visibleScale = Vector3.one;

    /// <summary>
    /// Pooled item objects parented under the grid or the horizontal row. ClearItems hands them
    /// back to the pool and then nulls the array.
    /// </summary>
    private GameObject[] itemObjects;

    /// <summary>
    /// When false, ReturnToPool does nothing and hiding deactivates the GameObject instead.
    /// </summary>
    public bool pushBackToPool = true;

    /// <summary>
    /// Read while Setup builds random pack buttons, so ShowPrizeItemsAutomatic must be called
    /// before Setup to take effect.
    /// </summary>
    private bool OpenItemPackAutomatic;

    /// <summary>
    /// Caches child references by hierarchy path. If popup is not assigned in the inspector, a
    /// child named Popup must exist, because the result of Find is dereferenced directly. Missing
    /// label or icon children only leave their fields null, and later code checks those fields.
    /// </summary>
    public void Awake()
    {
        Transform backgroundTransform = transform.Find("Background");
        if (backgroundTransform != null)
        {
            background = backgroundTransform.gameObject;
            recttransformBackground = background.GetComponent<RectTransform>();
        }

        if (popup == null)
        {
            popup = transform.Find("Popup").gameObject;
        }

        if (labelDescription != null)
        {
            recttransformLabelDescription = labelDescription.GetComponent<RectTransform>();
        }

        if (scrollRectDescription != null)
        {
            recttransformScrollRectDescription = scrollRectDescription.GetComponent<RectTransform>();
        }

        //Buttons
        if (buttonPositive != null)
        {
            Button button = buttonPositive.GetComponent<Button>();
            if (button != null)
            {
                // Clearing existing listeners first keeps one click from firing
                // PositiveButtonClicked twice if the component wakes on an already wired button.
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() =>
                {
                    PositiveButtonClicked();
                });
            }

            Transform labelPositive = buttonPositive.transform.Find("Image/Group/Label");
            if (labelPositive != null)
            {
                labelButtonPositive = labelPositive.GetComponent<TextMeshProUGUI>();
            }

            Transform diamondTransform = buttonPositive.transform.Find("Image/Group/Diamond Icon");
            if (diamondTransform != null)
            {
                diamondIcon = diamondTransform.gameObject;
            }
        }

        if (buttonNegative != null)
        {
            Button button = buttonNegative.GetComponent<Button>();
            if (button != null)
            {
                button.onClick.AddListener(() =>
                {
                    NegativeButtonClicked();
                });
            }

            Transform labelNegative = buttonNegative.transform.Find("Image/Group/Label");
            if (labelNegative != null)
            {
                labelButtonNegative = labelNegative.GetComponent<TextMeshProUGUI>();
            }
        }
    }

    /// <summary>
    /// For ButtonPopup it blanks every TextMeshPro label that sits beside the description, the
    /// description included, before hiding. The texts are then empty when the object is next
    /// configured.
    /// </summary>
    public void Close()
    {
        if (popupType == Popup.ButtonPopup)
        {
            if (labelDescription != null)
            {
                for (int i = 0; i < labelDescription.transform.parent.childCount; i++)
                {
                    TextMeshProUGUI childLabel = labelDescription.transform.parent.GetChild(i).GetComponent<TextMeshProUGUI>();
                    if (childLabel != null)
                    {
                        childLabel.text = string.Empty;
                    }
                }
            }
        }
        HideMenu();
    }

    /// <summary>
    /// The base call runs first, so the veil is hidden only when the popup was not already fully
    /// hidden after that call.
    /// </summary>
    public override void HideMenu(bool doInstant = false)
    {
        base.HideMenu(doInstant);
        if (tweenState != MenuTweenState.Hidden)
        {
            if (ourMainMenuLogic != null)
            {
                ourMainMenuLogic.HideBlackVeil(doInstant);
            }

        }
    }

    public void ShowPrizeItemsAutomatic(bool b)
    {
        OpenItemPackAutomatic = b;
    }

    /// <summary>
    /// Every parameter is optional. The type picks the content branch, the shop node provides
    /// product data, and the label and action pairs feed the two buttons. For RandomPack,
    /// itemsCountData must hold one entry per item.
    /// </summary>
    public void Setup(Popup type = Popup.NotEnoughDiamonds, float price = 0, int inventorySlots = 0, List<PlayerData.InventoryKey> items = null, List<byte> itemsCountData = null, ShopNode shopNode = null, string title = "", string subtitle1 = "", string subtitle2 = "",
                string description = "", MainMenuPopupEvent positiveAction = null, string positiveLabel = "", MainMenuPopupEvent negativeAction = null, string negativeLabel = "", MainMenuPopupEvent customAction = null, string customLabel = "", Sprite icon = null)
    {
        popupType = type;

        if (closeButton != null)
        {
            // The close button stays hidden until every random item is revealed or prizes are
            // shown automatically.
            closeButton.SetActive(false);
        }
        if (labelTitle != null)
        {
            labelTitle.text = title;
        }

        if (labelSubtitle1 != null)
        {
            labelSubtitle1.text = subtitle1;
        }

        if (labelSubtitle2 != null)
        {
            labelSubtitle2.text = subtitle2;
        }

        if (labelDescription != null)
        {
            labelDescription.text = description;

            if (scrollRectDescription != null)
            {
                // TextMeshPro and the layout only report the new text height on a later frame, so
                // the scroll decision is deferred to a coroutine.
                StartCoroutine(WaitForSizeUpdate());
            }
        }

        if (buttonPositive != null)
        {
            buttonPositiveAction = positiveAction;
        }

        if (labelButtonPositive != null)
        {
            labelButtonPositive.text = positiveLabel;
        }

        if (shopNode != null)
        {
            this.shopNode = shopNode;
        }

        this.price = price;
        this.inventorySlots = inventorySlots;

        if (diamondIcon != null)
        {
            // The diamond shows only for a positive price. For example, price 0 hides it and price
            // 25 shows it.
            if (price > 0)
            {
                diamondIcon.SetActive(true);
            }
            else
            {
                diamondIcon.SetActive(false);
            }
        }

        if (buttonNegative != null)
        {
            buttonNegativeAction = negativeAction;
        }

        if (labelButtonNegative != null)
        {
            labelButtonNegative.text = negativeLabel;
        }

        if (popupIcon != null && icon != null)
        {
                popupIcon.sprite = icon;
                // Resizes the image to the new sprite's pixel size, so icons of different sizes
                // are not stretched to the previous one's rectangle.
                popupIcon.SetNativeSize();
        }

        // Reset on every Setup because a pooled popup may have been used last for cover-image
        // content, which hides the scroll area.
        if (coverImageObj != null)
        {
            coverImageObj.SetActive(false);
        }
        if (scrollRect != null)
        {
            scrollRect.SetActive(true);
        }

        bool hasRandomItems = false;
        // This stays false without a shop node, so the item branches below need a node. The BuyVIP
        // branch reads the node without a check, so it needs a node as well.
        if (shopNode != null)
        {
            hasRandomItems = (shopNode.hasRandomItems() || type == Popup.RandomPack) ? true : false;
        }

        // Loads item grid
        if (type == Popup.BuyVIP)
        {

            // The animation component is reused if present and added only once per GameObject. Its
            // sprite is looked up by the product ID plus the ".animated" suffix.
            MainMenuShopLogic.StoreImageAnimation confSetter = GetComponent<MainMenuShopLogic.StoreImageAnimation>();
            if (confSetter == null)
            {
                confSetter = gameObject.AddComponent<MainMenuShopLogic.StoreImageAnimation>();
            }
            confSetter.SetConf(ourMainMenuShopLogic.FindLocalSprite(shopNode.GetProductID() + ".animated"));
            confSetter.SetTargetImage(popupIcon);
			confSetter.useStretch = false;
            confSetter.Init();

            labelTitle.text = shopNode.GetName();
            labelDescription.text = TextManager.GetIAPDescription(this.shopNode.GetProductID());
            labelButtonNegative.text = TextManager.GetText("Back");
            labelButtonPositive.text = shopNode.GetLocalizedPrice(); 

        }
        else if (hasRandomItems && items != null)
        {

            //random item box
            if (type == Popup.RandomPack)
            {
                // Returns the previous item objects before itemCount and itemObjects are
                // overwritten for the new list.
                ClearItems();

                itemCount = items.Count;
                itemObjects = new GameObject[itemCount];
                openedRandomItems = new List<string>(itemCount);

                var grid = gridObject.GetComponent<GridLayoutGroup>();

                // Up to three items use a constraint count of 1 and are centred. For example, five
                // items switch to a constraint count of 2 and align upper-left.
                if (itemCount <= 3)
                {
                    grid.constraintCount = 1;
                    grid.childAlignment = TextAnchor.MiddleCenter;
                }
                else
                {
                    grid.constraintCount = 2;
                    grid.childAlignment = TextAnchor.UpperLeft;
                }

                List<ItemRollValuation> randomRarityList = shopNode.GetBucket1PackRarityList();
                List<ItemRollValuation> randomRarityList2 = shopNode.GetBucket2PackRarityList();

                for (int i = 0; i < itemCount; i++)
                {
                    // The pool may return null. That slot in itemObjects then stays null, which
                    // ClearItems skips.
                    GameObject InstancePlaceholder = MainMenuPoolManager.GetButtonShopRandomItem();

                    if (InstancePlaceholder != null)
                    {
                        InstancePlaceholder.transform.SetParent(gridObject.transform);
                        Image iconImage = InstancePlaceholder.GetComponent<Image>();
                        iconImage.SetNativeSize();

                        InstancePlaceholder.transform.localScale = Vector3.one;
                        InstancePlaceholder.transform.localPosition = Vector3.zero;
                        Button button = InstancePlaceholder.GetComponent<Button>();
                        MainMenuRandomItemScript script = InstancePlaceholder.GetComponent<MainMenuRandomItemScript>();

                        if (button != null && script != null)
                        {
                            // Copied per iteration because the for loop's i is a single variable
                            // shared by all closures. A lambda that read i directly would see
                            // itemCount when clicked.
                            string itemId = i.ToString();
                            script.Init(ourMainMenuShopLogic.GetItemSprite(items[i].blockType.ToString(), items[i].itemType.ToString()), itemsCountData[i], TextManager.GetBlockTypeName(items[i].blockType));

                            // The rarity list may be shorter than the item list or null. Items
                            // without an entry keep whatever rarity the script already shows.
                            if (randomRarityList != null && i < randomRarityList.Count)
                            {
                                script.SetRarity(randomRarityList[i]);
                            }

                            Functions.SetImageHSL(PlayerData.InventoryItemType.Block, World.BlockType.END_OF_THE_ENUM, script.GetIcon().GetComponent<Image>());
                            button.onClick.RemoveAllListeners();

                            var playerKey = items[i];
                            // In manual mode each tap reveals one item. In automatic mode the
                            // prize is shown right away and the close button appears at once, so
                            // closeButton must exist for that mode.
                            if (!OpenItemPackAutomatic)
                            {
                                button.onClick.AddListener(() =>
                                {
                                    RandomItemButtonClicked(itemId, InstancePlaceholder, playerKey);
                                });
                            }
                            else
                            {
                                script.ShowPrize(playerKey);
                                closeButton.SetActive(true);
                            }
                        }

                        // Stored even when the button or script is missing, so ClearItems still
                        // returns the object to the pool.
                        itemObjects[i] = InstancePlaceholder;

                    }
                }
            }
            //ready item pack
            else if (shopNode != null)
            {
                ClearItems();

                itemCount = items.Count;
                itemObjects = new GameObject[itemCount];

                List<ItemRollValuation> randomRarityList = shopNode.GetBucket1PackRarityList();
                List<ItemRollValuation> randomRarityList2 = shopNode.GetBucket2PackRarityList();

                // An empty cover image string means the pack items are laid out individually. Any
                // other value replaces the row with that single cover image.
                if (shopNode.GetCoverImageString().CompareTo(string.Empty) == 0)
                {
                    for (int i = 0; i < itemCount; i++)
                    {

                        GameObject InstancePlaceholder = MainMenuPoolManager.GetItemPackPlaceholder();

                        if (InstancePlaceholder != null)
                        {
                            MainMenuItemPackPlaceholder script = InstancePlaceholder.GetComponent<MainMenuItemPackPlaceholder>();
                            InstancePlaceholder.transform.SetParent(horizontalObject.transform);
                            InstancePlaceholder.transform.localScale = Vector3.one;
                            InstancePlaceholder.transform.localPosition = Vector3.zero;

                            Image icon_Image = script.icon.GetComponent<Image>();
                            Image iconShadow_Image = script.iconShadow.GetComponent<Image>();

                            // Both badges are always set because pooled placeholders keep their
                            // last state. Rare shows only the R badge, UltraRare shows only the UR
                            // badge, and any other value or a missing entry hides both.
                            if (randomRarityList != null && i < randomRarityList.Count)
                            {
                                if (randomRarityList[i] == ItemRollValuation.Rare)
                                {
                                    script.rarityBadhe_R.gameObject.SetActive(true);
                                    script.rarityBadge_UR.gameObject.SetActive(false);
                                }

                                else if (randomRarityList[i] == ItemRollValuation.UltraRare)
                                {
                                    script.rarityBadhe_R.gameObject.SetActive(false);
                                    script.rarityBadge_UR.gameObject.SetActive(true);
                                }

                                else
                                {
                                    script.rarityBadhe_R.gameObject.SetActive(false);
                                    script.rarityBadge_UR.gameObject.SetActive(false);
                                }

                            }

                            else
                            {
                                script.rarityBadhe_R.gameObject.SetActive(false);
                                script.rarityBadge_UR.gameObject.SetActive(false);
                            }

                            if (hasRandomItems)
                            {
                                // The key is rebuilt by packing block type and item type into one
                                // int and unpacking it again, giving the same InventoryKey form
                                // the sprite storage and tooltip take.
                                PlayerData.InventoryKey playerKey = PlayerData.InventoryKey.IntToInventoryKey(PlayerData.InventoryKey.BlockTypeAndInventoryItemTypeToInt(items[i].blockType, items[i].itemType));
                                icon_Image.sprite = ControllerHelper.genericStorage.GetSpriteForUI(playerKey, BlockDirection.None);
                                iconShadow_Image.sprite = icon_Image.sprite;
                                Functions.SetImageHSL(items[i].itemType, items[i].blockType, icon_Image);

                                // Listeners are cleared first because the placeholder comes from a
                                // pool and may still carry a handler for an earlier item.
                                InstancePlaceholder.GetComponent<Button>().onClick.RemoveAllListeners();

                                ShowOverUI itemInfo = toolTip.GetComponent<ShowOverUI>();
                                InstancePlaceholder.GetComponent<Button>().onClick.AddListener(() =>
                                {
                                    // On tap, the tooltip is sized from the placeholder width and
                                    // the popup's x scale and placed at the placeholder. The
                                    // scroll listener is then rebound, so any scroll movement
                                    // hides the tooltip through OnScrollMove.
                                    RectTransform recttransformParent = InstancePlaceholder.GetComponent<RectTransform>();
                                    itemInfo.SetupItemInfoShowOver((int)recttransformParent.rect.width, transform.localScale.x);
                                    itemInfo.ShowItemInfoShowOver(InstancePlaceholder.transform.position, playerKey, string.Empty);
                                    ScrollRect rect = scrollRect.GetComponent<ScrollRect>();
                                    rect.onValueChanged.RemoveAllListeners();
                                    rect.onValueChanged.AddListener(OnScrollMove);

                                });
                            }
                            else
                            {
                                string itemId = i.ToString();
                                if (itemId != string.Empty)
                                {

                                    PlayerData.InventoryKey playerKey = PlayerData.InventoryKey.IntToInventoryKey(PlayerData.InventoryKey.BlockTypeAndInventoryItemTypeToInt(items[i].blockType, items[i].itemType));
                                    icon_Image.sprite = ControllerHelper.genericStorage.GetSpriteForUI(playerKey, BlockDirection.None);
                                    iconShadow_Image.sprite = icon_Image.sprite;
                                    icon_Image.SetNativeSize();
                                    iconShadow_Image.SetNativeSize();
                                    Functions.SetImageHSL(PlayerData.InventoryItemType.Block, World.BlockType.END_OF_THE_ENUM, icon_Image);

                                    icon_Image.GetComponent<RectTransform>().sizeDelta *= (float)MainMenuLogic.pixelSpriteMultiplier;
                                    iconShadow_Image.transform.GetComponent<RectTransform>().sizeDelta *= (float)MainMenuLogic.pixelSpriteMultiplier;
                                }
                            }

                            TextMeshProUGUI count = script.labelCount;
                            // Pack placeholders show no count, so the label is blanked in case the
                            // pooled object kept an old value.
                            count.text = string.Empty;

                            itemObjects[i] = InstancePlaceholder;
                        }
                    }

                    if (horizontalObject != null)
                    {
                        // ClearItems detached earlier items, so the child count is the new item
                        // count. For example, 3 items give a row as wide as its parent with the
                        // items centred, and 6 items let the row grow to its preferred width,
                        // aligned left, so it scrolls.
                        if (horizontalObject.transform.childCount <= 4)
                        {
                            horizontalObject.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
                            RectTransform rectTransform = horizontalObject.GetComponent<RectTransform>();
                            Vector2 v = rectTransform.sizeDelta;
                            v.x = horizontalObject.transform.parent.GetComponent<RectTransform>().sizeDelta.x;
                            rectTransform.sizeDelta = v;
                            horizontalObject.childAlignment = TextAnchor.MiddleCenter;
                        }
                        else
                        {
                            horizontalObject.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
                            horizontalObject.childAlignment = TextAnchor.MiddleLeft;
                        }
                    }
                }
                else
                {
                    // In cover mode the scroll area is hidden and the cover image plays the
                    // animation named by the shop node's cover string.
                    if (coverImageObj != null)
                    {
                        scrollRect.SetActive(false);
                        Image cover_Image = coverImageObj.GetComponent<Image>();
                        coverImageObj.SetActive(true);

                        MainMenuShopLogic.StoreImageAnimation confSetter = gameObject.GetComponent<MainMenuShopLogic.StoreImageAnimation>();
                        if (confSetter == null)
                        {
                            confSetter = gameObject.AddComponent<MainMenuShopLogic.StoreImageAnimation>();
                        }
                        confSetter.SetConf(ourMainMenuShopLogic.FindLocalSprite(shopNode.GetCoverImageString()));
                        confSetter.useStretch = false;
                        confSetter.SetTargetImage(cover_Image);
                        confSetter.Init();
                    }
                }
            }
        }
        //Regular popup
        else if (type == Popup.ButtonPopup)
        {
            // Both buttons are found by path on each Setup and their listeners are cleared first,
            // so a pooled popup never keeps handlers from an earlier configuration. Button1
            // carries the negative label and action, Button2 the custom label and action.
            Button popupBtn1 = FindComponent<Button>(transform, "Popup/Button1");
            Button popupBtn2 = FindComponent<Button>(transform, "Popup/Button2");
            popupBtn1.onClick.RemoveAllListeners();
            popupBtn2.onClick.RemoveAllListeners();

            popupBtn1.GetComponentInChildren<TextMeshProUGUI>().text = negativeLabel;
            popupBtn2.GetComponentInChildren<TextMeshProUGUI>().text = customLabel;

            popupBtn1.onClick.AddListener(() =>
            {
                if (!ShouldWeHandleButtonPress())
                {
                    return;
                }
                ControllerHelper.audioManager.PlayButtonClick();
                if (negativeAction != null)
                {
                    negativeAction();
                }
            });
            popupBtn2.onClick.AddListener(() =>
            {
                if (!ShouldWeHandleButtonPress())
                {
                    return;
                }
                ControllerHelper.audioManager.PlayButtonClick();
                if (customAction != null)
                {
                    customAction();
                }
            });
            // The caller's positive action runs first, then the popup closes through
            // CloseButtonClicked.
            buttonPositiveAction = () =>
            {
                if (positiveAction != null) positiveAction();
                CloseButtonClicked();
            };
        }
        ScalePopupBasedOnScreenSize();
    }
    /// <summary>
    /// Attached to the scroll view only after a tooltip is shown. Any scroll movement hides the
    /// tooltip.
    /// </summary>
    private void OnScrollMove(Vector2 v)
    {
        ShowOverUI itemInfo = toolTip.GetComponent<ShowOverUI>();
        itemInfo.HideItemInfoShowOver();
    }

    /// <summary>
    /// Returns a scale of one in every case. An instant show uses this value as its final scale.
    /// </summary>
    Vector3 ScalePopupBasedOnScreenSize()
    {
		return Vector3.one;
    }



    /// <summary>
    /// After one frame the label and viewport heights are known. For example, a 120-unit label in a
    /// 200-unit viewport turns scrolling off, and a 300-unit label turns it on. After another frame
    /// the content is moved back to the origin so new text starts at its beginning.
    /// </summary>
    private IEnumerator WaitForSizeUpdate()
    {
        yield return 0;
        if (recttransformLabelDescription.rect.height < recttransformScrollRectDescription.rect.height)
        {
            scrollRectDescription.enabled = false;
        }
        else
        {
            scrollRectDescription.enabled = true;
        }

        yield return 0;
        scrollRectDescription.content.localPosition = Vector2.zero;
    }

    private IEnumerator UpdateLongTextContainers(List<TextMeshProUGUI> containers)
    {
        yield return 0;

        for (int i = 0; i < containers.Count; i++)
        {
            containers[i].SetAllDirty();
        }

        yield return 0;
        yield return 0;
        yield return 0;

        scrollRectDescription.content.localPosition = Vector2.zero;
    }

    public void SetOurMainMenuLogic(MainMenuLogic newMainMenuLogic)
    {
        ourMainMenuLogic = newMainMenuLogic;
    }

    public void SetOurMainMenuShopLogic(MainMenuShopLogic newMainMenuShopLogic)
    {
        ourMainMenuShopLogic = newMainMenuShopLogic;
    }

    /// <summary>
    /// Resets placement before choosing the show scale. Because localScale was just set to one, the
    /// non-small-screen case stores a scale of one. The state starts as Hidden, so the first show
    /// animates from zero.
    /// </summary>
    protected override void SetupMenu(int width, int height)
    {
        transform.localPosition = Vector3.zero;

        transform.localScale = Vector3.one;

        if (!DisableScaling)
        {
            if (BaseMenuUI.IsSmallScreen())
            {
                visibleScale = Vector2.one * 1.3f;
            }
            else
            {
                visibleScale = transform.localScale;
            }
        }

        tweenState = MenuTweenState.Hidden;
    }

    public override void DoVisualRefresh()
    {

    }

    /// <summary>
    /// The instant path does all the hide work synchronously: it resets the shop's sibling index,
    /// notifies listeners, stops any running tween, and returns the items and the popup to their
    /// pools. The animated path does the same work, except the sibling reset, in the tween
    /// completion handler after scaling to the shared hidden scale.
    /// </summary>
    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        if (doInstant)
        {
            ourMainMenuShopLogic.SetSiblingIndex(false);
            if (OnHideCompleted != null)
            {
                OnHideCompleted(this);
            }
            if (popupTween != null)
            {
                popupTween.stop(true);
            }
            ClearItems();
            ReturnToPool();
            tweenState = MenuTweenState.Hidden;
            if (!pushBackToPool)
            {
                gameObject.SetActive(false);
            }
        }


        if (!doInstant)
        {
            popupTweenAction = (tween) =>
            {
                MainMenuPopup pop = (MainMenuPopup)tween.context;
                if (pop.OnHideCompleted != null)
                {
                    pop.OnHideCompleted(pop);
                }
                pop.ClearItems();
                pop.ReturnToPool();
                pop.tweenState = MenuTweenState.Hidden;
                
                if (!pop.pushBackToPool)
                {
                    pop.gameObject.SetActive(false);
                }
            };
            PopupAnimation(globalHiddenScaleVector3, MenuTweenState.Hidden, false, popupTweenAction);
        }

        yield break;
    }

    /// <summary>
    /// Only NotEnoughGems, NotEnoughSpace, BuyPack, RandomPack and Message popups are returned
    /// here, each to its own pool. Any other type is left as it is.
    /// </summary>
    void ReturnToPool()
    {
        if (pushBackToPool)
        {
            if (popupType == Popup.NotEnoughGems || popupType == Popup.NotEnoughSpace)
            {
                MainMenuPoolManager.ReturnPopupWithOneButtonAndClose(gameObject);
            }
            else if (popupType == Popup.BuyPack)
            {
                MainMenuPoolManager.ReturnPopupWithScrollGroup(gameObject);
            }
            else if (popupType == Popup.RandomPack)
            {
                MainMenuPoolManager.ReturnPopupWithRandomBoxes(gameObject);
            }
            else if(popupType == Popup.Message)
            {
                MainMenuPoolManager.ReturnPopupWithDescriptionAndClose(gameObject);
            }
        }
    }

    /// <summary>
    /// An instant show sets the final scale at once. An animated show tweens from zero to
    /// visibleScale, then marks the popup Visible and moves the scroll view to its zero normalized
    /// position, the left and bottom end.
    /// </summary>
    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {

        if (doInstant)
        {
            PopupAnimation(ScalePopupBasedOnScreenSize(), MenuTweenState.Visible, true, null);
        }

        if (!doInstant)
        {

            popupTweenAction = (tween) =>
            {
                MainMenuPopup pop = (MainMenuPopup)tween.context;
                pop.ShowCompleted();
                if (pop.scrollRect != null)
                {
                    ScrollRect scroll = pop.scrollRect.GetComponent<ScrollRect>();
                    if (scroll != null)
                    {
                        scroll.normalizedPosition = Vector2.zero;
                    }
                }

            };
            PopupAnimation(visibleScale, MenuTweenState.Visible, false, popupTweenAction);
        }

        yield break;
    }

    /// <summary>
    /// A forced change stops the running tween, applies the scale and state immediately, and runs
    /// no completion handler. A tweened change marks the state Tweening until the handler sets the
    /// final state. The tween is not recycled, so the instance kept in popupTween stays valid to
    /// stop later, and only showing starts it from zero.
    /// </summary>
    private void PopupAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
    {
        if (forced)
        {
            tweenState = newState;
            if (popupTween != null)
            {
                popupTween.stop(true);
            }
            popup.transform.localScale = newLocalScale;
        }
        else
        {
            tweenState = MenuTweenState.Tweening;
            popupTween = popup.transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setRecycleTween(false).setCompletionHandler(doAfterTween);

            if (newState != MenuTweenState.Hidden)
            {
                popupTween.setFrom(Vector3.zero);
            }
            popupTween.start();
        }
    }

    /// <summary>
    /// Each object is detached before it is returned, so the grid or row is empty for the next
    /// Setup. The pool is chosen from the current popupType. The row's position is reset so a new
    /// row starts at the origin.
    /// </summary>
    public void ClearItems()
    {

        if (itemObjects != null)
        {
            if (itemObjects.Length > 0)
            {
                for (int i = 0; i < itemObjects.Length; i++)
                {
                    if (itemObjects[i] != null)
                    {
                        itemObjects[i].transform.SetParent(null);

                        if (popupType == Popup.RandomPack)
                        {
                            MainMenuPoolManager.ReturnButtonShopRandomItem(itemObjects[i]);
                        }
                        else
                        {
                            MainMenuPoolManager.ReturnItemPackPlaceholder(itemObjects[i]);
                        }

                    }
                }
                itemObjects = null;
            }
        }

        if (horizontalObject != null)
        {
            horizontalObject.GetComponent<RectTransform>().localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Closes every popup through the main menu logic, then opens the in-app purchase category
    /// named by the stored node's ID. This requires a shop node from an earlier Setup.
    /// </summary>
    public void GetMoreMoneyClicked()
    {
        if (ourMainMenuLogic != null)
        {
            ourMainMenuLogic.RemoveAllPopups();
        }

        ourMainMenuShopLogic.LoadInAppPurchaseCategory(shopNode.GetId());
        HideMenu();
    }

    /// <summary>
    /// The purchase message is sent only when a shop node is set, but the shop logic's inventory
    /// space handler is registered in either case before the popup hides.
    /// </summary>
    public void GetMoreInventoryClicked()
    {
        if (shopNode != null)
        {
            OutgoingMessages.SendBuyInventorySlots();
        }

        ControllerHelper.networkClient.actionBuyInventorySpace = ourMainMenuShopLogic.HandleInventorySpaceBuy;
        HideMenu();

    }

    public ShopNode GetActiveShopNode()
    {
        return shopNode;
    }

    /// <summary>
    /// Finishes a hide without a tween, for the delayed close after the last random item: it
    /// removes the popup from the main menu's list, clears the items, resets the sibling index and
    /// returns the popup to its pool.
    /// </summary>
    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;

        if (ourMainMenuLogic != null)
        {
            ourMainMenuLogic.RemovePopup(gameObject, false);
        }
        ClearItems();
        ourMainMenuShopLogic.SetSiblingIndex(false);
        ReturnToPool();
    }

    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    /// <summary>
    /// Repeat taps on an already revealed item are ignored. For example, with five items, the fifth
    /// distinct tap brings the opened count to 5, which shows the close button; without a close
    /// button the popup closes after two seconds.
    /// </summary>
    public void RandomItemButtonClicked(string itemId, GameObject buttonObject, PlayerData.InventoryKey ik)
    {
        if (openedRandomItems != null)
        {
            bool exists = false;
            for (int i = 0; i < openedRandomItems.Count; i++)
            {
                if (openedRandomItems[i] == itemId)
                {
                    exists = true;
                    break;
                }
            }

            if (!exists)
            {
                openedRandomItems.Add(itemId);

                var script = buttonObject.GetComponent<MainMenuRandomItemScript>();
                if (script != null)
                {
                    script.Hide(ik);
                }

                if (openedRandomItems.Count == itemCount)
                {
                    if (closeButton != null)
                    {
                        closeButton.SetActive(true);
                    }
                    else
                    {
                        StartCoroutine(WaitBeforeHide(2f));
                    }
                }
                script.PlaySFX();
            }
        }
    }

    /// <summary>
    /// Waits the given number of seconds, then closes every popup and finishes the hide through
    /// HideCompleted without an animation.
    /// </summary>
    IEnumerator WaitBeforeHide(float _delay)
    {
        yield return new WaitForSeconds(_delay);
        ClearItems();
        if (ourMainMenuLogic != null)
        {
            ourMainMenuLogic.RemoveAllPopups();
        }

        HideCompleted();
    }

    /// <summary>
    /// For example, 120 gems against a price of 100 shows the loading screen and requests the pack,
    /// while 90 gems hides this popup and opens the not-enough-gems popup. In that case the sibling
    /// index is raised once this popup has finished hiding.
    /// </summary>
    public void BuyItemClicked()
    {
        ControllerHelper.audioManager.PlayButtonClick();
        if (shopNode != null)
        {
            if (StaticPlayer.playerData.GetGemAmount() >= shopNode.GetPrice())
            {
                LoadingScreenController.ShowLoading("Requesting Pack contents", false, string.Empty, 0f, true);
                RequestRandomPack();
            }
            else
            {
                OnHideCompleted += ActivateSiblingChange;
                HideMenu();
                ourMainMenuShopLogic.ShowNotEnoughGemsPopup(shopNode);
            }
        }
    }

   /// <summary>
   /// A one-shot handler that removes itself from OnHideCompleted, so it does not run again when
   /// this pooled popup is reused.
   /// </summary>
   private void ActivateSiblingChange(MainMenuPopup p)
    {
        ourMainMenuShopLogic.SetSiblingIndex(true);
        OnHideCompleted -= ActivateSiblingChange;
    }

    /// <summary>
    /// Sure drops come first, followed by one entry per bucket 1 roll and one per bucket 2 roll.
    /// Each roll is an index into that bucket's arrays; for example, rolls [2, 0] add random drop 2
    /// and then random drop 0 with their amounts. The drop and amount lists stay parallel by index.
    /// </summary>
    private void HandleItemPackBought(BSONObject message)
    {
        LoadingScreenController.HideLoading();
        if (message.ContainsKey(NetStrings.Success))
        {
            List<PlayerData.InventoryKey> itemPackDrops = new List<PlayerData.InventoryKey>();
            List<byte> itemPackDropAmounts = new List<byte>();
            List<ItemRollValuation> itemPackValuations1 = new List<ItemRollValuation>();
            List<ItemRollValuation> itemPackValuations2 = new List<ItemRollValuation>();

            if (message.ContainsKey(NetStrings.ItemPackId))
            {
                string itemPackId = (string)message[NetStrings.ItemPackId];
                ItemPacks.ItemPack itemPack = ItemPacks.GetItemPack(itemPackId);

                if (message.ContainsKey(NetStrings.ItemPackRolls))
                {
                    if (itemPack.sureDrops.Length > 0)
                    {
                        itemPackDrops.AddRange(itemPack.sureDrops);
                        itemPackDropAmounts.AddRange(itemPack.sureDropAmounts);
                    }

                    // Rolls are read whenever the key exists, but they are used only if bucket 1
                    // has random drops. Bucket 1 valuations are collected for the rarity badges.
                    List<int> rolls = (List<int>)message[NetStrings.ItemPackRolls];

                    if (itemPack.randomDropsBucket1.Length > 0)
                    {
                        PlayerData.InventoryKey[] randomDrops = ItemPacks.GetRandomDropsOfBucket1(itemPackId);
                        for (int i = 0; i < rolls.Count; ++i)
                        {
                            itemPackDrops.Add(randomDrops[rolls[i]]);
                            itemPackDropAmounts.Add(itemPack.randomDropAmountsBucket1[rolls[i]]);
                            itemPackValuations1.Add(itemPack.randomDropValuationsBucket1[rolls[i]]);
                        }
                    }

                    if (message.ContainsKey(NetStrings.ItemPackRolls2))
                    {
                        List<int> rolls2 = (List<int>)message[NetStrings.ItemPackRolls2];
                        if (rolls2.Count > 0)
                        {
                            PlayerData.InventoryKey[] randomDrops = ItemPacks.GetRandomDropsOfBucket2(itemPackId);
                            for (int i = 0; i < rolls2.Count; ++i)
                            {
                                itemPackDrops.Add(randomDrops[rolls2[i]]);
                                itemPackDropAmounts.Add(itemPack.randomDropAmountsBucket2[rolls2[i]]);
                            }
                        }
                    }
                }

                List<string> contentIDsList = new List<string>();
                List<int> contentCountList = new List<int>();

                if (StaticPlayer.playerData != null)
                {
                    for (int i = 0; i < itemPackDrops.Count; ++i)
                    {
                        // The amount added to the inventory is capped by the free capacity. For
                        // example, with room for 3 and a drop of 5, 3 items are added and 3 is
                        // recorded for analytics. The node built below still carries the rolled
                        // amount of 5.
                        short countThatPlayerCanPickUp = StaticPlayer.playerData.HowMuchCanPlayerPick(itemPackDrops[i]);
                        short countThatPlayerGetPickUp = (short)Mathf.Min(countThatPlayerCanPickUp, itemPackDropAmounts[i]);
                        StaticPlayer.playerData.AddItemToInventory(itemPackDrops[i], countThatPlayerGetPickUp);
                        contentIDsList.Add(itemPackDrops[i].ToString());
                        contentCountList.Add(countThatPlayerGetPickUp); //actually picked
                    }

                }

                // Generating new shopnode with gotten items
                ShopNode node = new ShopNode(1, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                    null, false, 0f, 0, 0, false, null, null);
                node.AddPackItems(itemPackDrops.ToArray());
                node.SetItemPackCount(itemPackDropAmounts);
                node.AddBucket1PackRarityList(itemPackValuations1.ToArray());                  //add all rarity items here, remember to handle NULL in caller functions

                // After crediting the items, this charges the stored pack price, fills inventory
                // slots by the pack's capacity, records the payment with the picked counts, and
                // shows the selection. The flag passed to the selection says whether the pack has
                // sure drops.
                ourMainMenuShopLogic.RemoveMoney((int)shopNode.GetPrice());
                ourMainMenuShopLogic.FillInventorySlots(shopNode.GetInventoryCapacity());
                DeltaDNAHelper.Instance.RecordItemPackPayment(TextManager.GetItemPackTitle(itemPackId), contentIDsList.ToArray(), contentCountList.ToArray(), (int)shopNode.GetPrice());
                ourMainMenuShopLogic.ShowItemPackSelection(node, itemPack.sureDropAmounts.Length > 0 ? true : false);

                if (ourMainMenuLogic != null)
                {

                    ourMainMenuLogic.HideLoading();
                    ourMainMenuLogic.UpdateAccountBar();
                }
            }
        }
        else if (message.ContainsKey(NetStrings.ErrorReason))
        {
            string errorReason = (string)message[NetStrings.ErrorReason];

            // An inventory-full error opens the space window with the count sent by the server.
            // Other error reasons only close this popup.
            if (errorReason.CompareTo(NetStrings.InventoryFULL) == 0)
            {
                int count = (int)message[NetStrings.Count];
                ourMainMenuShopLogic.ShowNotEnoughInventorySpaceWindow(count, shopNode);
            }
        }
        // The handler unsubscribes itself on every reply, success or error, so one request is
        // handled exactly once.
        ControllerHelper.networkClient.actionOnItemPackBought -= HandleItemPackBought;
        HideMenu();
    }

    /// <summary>
    /// Nothing is sent without a shop node. After sending, the reply handler is subscribed, and it
    /// removes itself when the reply is handled.
    /// </summary>
    private void RequestRandomPack()
    {
        if (shopNode != null)
        {
            isItemPackReceived = false;
            OutgoingMessages.BuyItemPack(shopNode.GetProductID());
            ControllerHelper.networkClient.actionOnItemPackBought += HandleItemPackBought;
        }
    }

    /// <summary>
    /// The popup does not hide itself here. Closing is left to the action, which for ButtonPopup is
    /// wrapped to call CloseButtonClicked.
    /// </summary>
    private void PositiveButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        if (buttonPositiveAction != null)
        {
            buttonPositiveAction();
        }
    }

    /// <summary>
    /// Hides first, then runs the action once and clears it, so a second press or the back button
    /// cannot repeat it.
    /// </summary>
    private void NegativeButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        HideMenu();
        if (buttonNegativeAction != null)
        {
            buttonNegativeAction();
            buttonNegativeAction = null;
        }
    }

    public void CloseButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        HideMenu();
    }    

    /// <summary>
    /// The back button is handled like the negative button, and only while a negative action is
    /// still pending.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        if (buttonNegativeAction != null) NegativeButtonClicked();
    }
}
