/*
 * Builds and runs the in-game shop. LoadShop assembles a ShopNode tree (root, then gems, VIP packs
 * and item pack categories) and registers the IAP products with the Purchaser. Once the store is
 * ready, OnStoreInitialized copies store titles and descriptions into the nodes. Clicks go through
 * ShopButtonClicked, which either animates into a child category or passes a leaf to BuyItem.
 * AnimateShopCategoryChange clears the current buttons and waits the tween time, then LoadCategory
 * fills the grid with pooled buttons chosen by tree depth. The fields `category`, `buttonPool`,
 * `shopItemUserWasBuying` and `shopAnimEnumerator` carry navigation state between these calls.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Kernys.Bson;
using Prime31;
using Prime31.ZestKit;
using UnityEngine.Purchasing;

public class MainMenuShopLogic : MonoBehaviour {

    /// <summary>
    /// These texts are looked up once, when the type is initialized, and are not fetched again
    /// afterwards.
    /// </summary>
    public static readonly string outOfAdsTitle = TextManager.GetText("Out of Ads");
    public static readonly string outOfAdsBody = TextManager.GetText("Ads not available right now.\nPlease try again in a few minutes.");

    public static readonly string rewardReceivedTitle = TextManager.GetText("Thank you");
    /// <summary>
    /// The reward amount from ConfigData is formatted into the text at type initialization, so a
    /// later change to that value does not reach this string.
    /// </summary>
    public static readonly string rewardReceivedBody = string.Format(TextManager.GetText("You have received {0} Gems."), ConfigData.shopAdWatchRewardInGems);

    public static readonly string paymentSuccessfulTitle = TextManager.GetText("Success!");
    public static readonly string paymentSuccessfulBody = TextManager.GetText("Thank You for your Purchase!");

    public static readonly string paymentFailedNoGemsTitle = TextManager.GetText("Purchase Failed");
    public static readonly string paymentFailedNoGemsBody = TextManager.GetText("Not enough Gems!\nBuy more from store ?");

    public static readonly string paymentFailedGenericTitle = TextManager.GetText("Oops!");
    public static readonly string paymentFailedGenericBody = TextManager.GetText("Purchase was not successfull.\nPlease try again.");

    public static readonly string buyMoreSlotsTitle = TextManager.GetText("More Room?");
    /// <summary>
    /// The slot count 10 is written here as a literal, so it is formatted directly into the
    /// question.
    /// </summary>
    public static readonly string buyMoreSlotsBody = string.Format(TextManager.GetText("Buy {0} extra slots to your Inventory?"), 10);

    public static readonly string itemPackNoRoom = TextManager.GetText("Not Enough Inventory Space");
    /// <summary>
    /// {0} is the number of slots the pack needs and {1} is the player's free slots.
    /// ShowNotEnoughInventorySpaceWindow fills both.
    /// </summary>
    public static readonly string itemPackNoRoomSlotsRequired = TextManager.GetText("This pack needs <#bcf910> {0} free slots</color> from your inventory. You only have {1} available.");
    public static readonly string itemPackNoRoomQuestion = string.Format(TextManager.GetText("Get {0} more slots?"), 10);


    public GameObject           ribbonObject;
    /// <summary>
    /// Animation configs are matched by ID against node product IDs in FindLocalSprite and
    /// GetStoreImageAnimation.
    /// </summary>
    public StoreImageAnimation.StoreImageAnimationConf[] spriteAnimations;


    /// <summary>
    /// Stays non-null while a category-change coroutine runs. ShopButtonClicked, OpenRootCategory
    /// and OpenParentCategory ignore input while it is set. AnimateShopCategoryChange clears it
    /// when it finishes, and OnEnable clears it too.
    /// </summary>
    private Coroutine           shopAnimEnumerator = null;
    /// <summary>
    /// Default category id for LoadInAppPurchaseCategory when no id is passed. 1 is the id given to
    /// the Gems category node in LoadShop.
    /// </summary>
    private int inAppPurchaseCategory = 1;
    /// <summary>
    /// Id of the node whose children are on screen. It starts at 0, which is the root node's id.
    /// </summary>
    private int category = 0;
    /// <summary>
    /// Which pool the displayed buttons came from: 1 main category, 2 item, 3 sub item.
    /// LoadCategory sets it and ClearShopItems reads it.
    /// </summary>
    private int buttonPool = 1;
    /// <summary>
    /// Id of a node to return to after a purchase flow. 0 means none, although 0 is also the root's
    /// id.
    /// </summary>
    private int shopItemUserWasBuying = 0;

    private ShopNode shopDataRootNode;
    /// <summary>
    /// Holds only the root node. SetRootCategoryItemsToBuyCounts scans this list.
    /// </summary>
    private List<ShopNode> shopData;
    private GenericStorage mainMenuGenericStorage;
    /// <summary>
    /// Start and end scale for the appear and disappear tweens of the shop buttons.
    /// </summary>
    private Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;

    /// <summary>
    /// Invoked at the end of OnStoreInitialized, after the store texts have been copied into the
    /// nodes.
    /// </summary>
    public Action<MainMenuShopLogic> onWWWFinished = null;

    // Raised when buying inventory slots succeeds / fails for lack of gems
    public event Action<MainMenuShopLogic> OnInventoryPurchaseSuccess;
    public event Action<MainMenuShopLogic> OnInventoryPurchaseNotEnoughGems;

    public ScrollRect           scrollrectShop;
    public Transform            transformShopGrid;


    /// <summary>
    /// Each of these popups is initialized in Awake under the MainMenuShop transform and starts
    /// inactive.
    /// </summary>
    public MainMenuPopup        itempackBuyWindow;
    public MainMenuPopup        itemPackContentWindow;
    public MainMenuPopup        notEnoughGemsWindow;
    public MainMenuPopup        notEnoughInventorySpaceWindow;
    public MainMenuPopup        buyVIPPackWindow;
    private GridLayoutGroup     gridShop                = null;
    public Transform            transformScrollHitArea  = null;
    private RectTransform       recttransformScrollHitArea = null;

    private MainMenuLogic ourMainMenuLogic;

    [Header("Prefabs")]
    public GameObject        prefabButtonShopMainCategory;
    public GameObject        prefabButtonShopItem;
    public GameObject        prefabButtonShopItemHighlighted;
    public GameObject        prefabButtonShopSubItem;
    public GameObject        prefabItemPackPlaceholder;

    //Notenough diamonds serlz fix
    public Sprite spriteNotEnoughDiamonds;

    /// <summary>
    /// Buttons currently in the grid, indexed like the children of the shown node. ClearShopItems
    /// sets this to null.
    /// </summary>
    private GameObject[]     shopItemGameObjects;
    public LocalImage[] localShopImages;

    [Header("Animations, Shop Items")]
    public EaseType animCurveShopItemAppear;
    public float timeShopItemAppearPreDelay;
    public float timeShopItemAppearSpacing;
    public float timeShopItemAppearDuration;
    /// <summary>
    /// Also used as the first id for IAP nodes (10, 11, …), which keeps them apart from the
    /// category ids 1 to 3.
    /// </summary>
    private const int slotsAdded = 10;

    /// <summary>
    /// Scroll position kept while browsing below depth 2. LoadCategory sets it and
    /// HandleAnimationComplete restores it.
    /// </summary>
    private Vector2 node2ScrollPosition = Vector2.zero;
    [Serializable]
    public struct LocalImage
    {
        public string name;
        public Sprite image;
    }
    bool isLoadingWWW = false;


    /// <summary>
    /// Each size is cached from the first pooled button of its kind, and every later button of that
    /// kind is forced to it.
    /// </summary>
    Vector2 sizeButtonMainCategory = Vector2.zero;
    Vector2 sizeButtonItem = Vector2.zero;
    Vector2 sizeButtonSubItem = Vector2.zero;

    /// <summary>
    /// Set in Awake, so the most recently awakened shop is the one GetInstance returns.
    /// </summary>
    private static MainMenuShopLogic instance;

    MainMenuShop mainMenuShop;
    Purchaser store;
    /// <summary>
    /// The button that started an ad, kept so RewardReceived can switch its ad state off.
    /// </summary>
    MainMenuShopButtonScript adShowButton = null;

    /// <summary>
    /// Cycles the sprites of a StoreImageAnimationConf onto an Image, one frame every frameTime
    /// seconds, and reports each change through OnFrameChange.
    /// </summary>
    public class StoreImageAnimation : MonoBehaviour {
        [Serializable]
        public class StoreImageAnimationConf {
            public Sprite[] frames;
            public string ID = string.Empty;
            public float frameTime = 0.35f;
        }
        public Action<Sprite> OnFrameChange = null;
        float currentTime = 0.0f;
        Sprite currentFrame = null;
        StoreImageAnimationConf conf;
        int currentFrameIndex = 0;
        Image _targetImage = null;
        public bool useStretch = true;

        /// <summary>
        /// Returns the conf's own array, not a copy.
        /// </summary>
        public Sprite[] GetSprites() {
            return conf.frames;
        }
        /// <summary>
        /// Resets playback to the start. GetCurrentFrame reads frames[0] here, so the conf needs at
        /// least one frame whenever a target image is set.
        /// </summary>
        public void Init() {
            currentFrame = null;
            currentTime = 0.0f;
            currentFrameIndex = 0;
            if( _targetImage != null ) {
                _targetImage.sprite = GetCurrentFrame();
            }
        }
        public void Update() {
            // With no frames, Update does nothing.
            if( conf.frames.Length < 1) {
                return;
            }
            currentTime += Time.deltaTime;
            // A frame advances only once the accumulated time passes frameTime. At 0.35 s and 60
            // fps that takes about 21 to 22 updates. The frame advances at most once per update,
            // and any leftover time is dropped when currentTime resets to 0.
            if( currentTime > conf.frameTime ) {
                currentFrameIndex++;
                // Wraps around: with 3 frames the index runs 0, 1, 2, 0.
                if( currentFrameIndex > conf.frames.Length - 1 ) {
                    currentFrameIndex = 0;
                }
                //set next frame
                if( conf.frames[currentFrameIndex] == null ) {
                    return;
                }
                currentFrame = conf.frames[currentFrameIndex];
                if( _targetImage != null ) {
                    _targetImage.sprite = currentFrame;
                    // Anchors set to 0..1 with a zero sizeDelta make the image fill its parent
                    // rect on each frame change.
                    if( useStretch ) {
                        Vector2 min = _targetImage.rectTransform.anchorMin;
                        Vector2 max = _targetImage.rectTransform.anchorMax;
                        min.x = min.y = 0.0f;
                        max.x = max.y = 1.0f;
                        _targetImage.rectTransform.sizeDelta = new Vector2( 0.0f, 0.0f );
                        _targetImage.rectTransform.anchorMin = min;
                        _targetImage.rectTransform.anchorMax = max;
                    }
                }
                if( OnFrameChange != null ) {
                    OnFrameChange( currentFrame );
                }
                //reset
                currentTime = 0.0f;
            }
        }

        /// <summary>
        /// Lazily picks the first frame when no frame has been shown yet.
        /// </summary>
        public Sprite GetCurrentFrame() {
            if( currentFrame == null ) {
                currentFrame = conf.frames[0];
            }
            return currentFrame;
        }

        /// <summary>
        /// Shares the caller's conf object. CopyConfig below makes a new conf object but still
        /// shares the frames array.
        /// </summary>
        public void SetConf( StoreImageAnimationConf _conf ) {
            this.conf = _conf;
        }
        public void CopyConfig( StoreImageAnimationConf _conf ) {
            this.conf = new StoreImageAnimationConf();
            conf.frames = _conf.frames;
            conf.frameTime = _conf.frameTime;
            conf.ID = _conf.ID;
        }
        public void SetTargetImage( Image img ) {
            _targetImage = img;
        }
    }
    /// <summary>
    /// Caches components, wires the popups to this shop, parents them under MainMenuShop, hides
    /// them and starts LoadShop.
    /// </summary>
    void Awake() {
        instance = this;

        if( transformShopGrid != null ) {
            gridShop = transformShopGrid.GetComponent<GridLayoutGroup>();
        }
        if( transformScrollHitArea != null ) {
            recttransformScrollHitArea = transformScrollHitArea.GetComponent<RectTransform>();
        }
        mainMenuShop = this.GetComponent<MainMenuShop>();

        // mainMenuGenericStorage stays null when no object named GenericSpriteStorage exists.
        if (GameObject.Find("GenericSpriteStorage") != null)
        {
            mainMenuGenericStorage = GameObject.Find("GenericSpriteStorage").GetComponent<GenericStorage>();
        }
        if (itemPackContentWindow != null)
        {
            itemPackContentWindow.SetOurMainMenuShopLogic(this);
        }
        if (itempackBuyWindow != null)
        {
            itempackBuyWindow.SetOurMainMenuShopLogic(this);
        }
        itemPackContentWindow.DisableScaling = true;
        itempackBuyWindow.Awake();

        itemPackContentWindow.Awake();
        notEnoughInventorySpaceWindow.Awake();
        notEnoughGemsWindow.Awake();
        buyVIPPackWindow.Awake();

        // don't hide menues - shopmenu is container for many popups !!!
        itempackBuyWindow.Init(mainMenuShop.transform, 0, 0);
        itemPackContentWindow.Init(mainMenuShop.transform, 0, 0);
        notEnoughInventorySpaceWindow.Init(mainMenuShop.transform, 0, 0);
        notEnoughGemsWindow.Init(mainMenuShop.transform, 0, 0);
        buyVIPPackWindow.Init(mainMenuShop.transform, 0, 0);

        //And hide them, not HideMenu(false ! ), because then they would play an animation, and we want to hide these without an animation
        itempackBuyWindow.gameObject.SetActive(false);
        itemPackContentWindow.gameObject.SetActive(false);
        notEnoughGemsWindow.gameObject.SetActive(false);
        notEnoughInventorySpaceWindow.gameObject.SetActive(false);
        buyVIPPackWindow.gameObject.SetActive(false);
        // StartCoroutine runs LoadShop up to its first yield right away. LoadShop yields only at
        // its end, so the whole shop tree is built before Awake returns.
        StartCoroutine(LoadShop());
    }

    /// <summary>
    /// Returns the shop set in Awake.
    /// </summary>
    public static MainMenuShopLogic GetInstance() {
        return instance;
    }

    void Start() {
        ZestKit.enableBabysitter = true;

        // Hides three of the popups again once Start runs.
        itemPackContentWindow.HideMenu(true);
        itempackBuyWindow.HideMenu(true);
        buyVIPPackWindow.HideMenu(true);
    }
    /// <summary>
    /// Walks only the top categories and their direct children. IAP nodes found there get their
    /// name and description from the store's localized metadata, replacing the placeholder text set
    /// in LoadShop.
    /// </summary>
    void OnStoreInitialized( Purchaser p ) {
        List<ShopNode> categories = shopDataRootNode.GetChildren();

        for (int i = 0; i < categories.Count; i++) {
            ShopNode cat = categories[i];
            if( cat != null ) {
                List<ShopNode> nodes = cat.GetChildren();
                if( nodes != null) {
                    for (int j = 0; j < nodes.Count; j++) {
                        if( nodes[j].isIAP()) {
                            Product p2 = p.GetProductInfo(nodes[j].GetProductID());
                            if (p2 != null) {
                                string title = p2.metadata.localizedTitle;
                                // A title longer than 15 characters loses its last 15. A
                                // 40-character title keeps its first 25 characters, and one of 15
                                // or fewer is left as is.
                                if (title.Length > 15) {
                                    title = title.Substring(0, title.Length - 15 );
                                }
                                nodes[j].SetName(title);
                                nodes[j].SetDesc(p2.metadata.localizedDescription);
                            }
                        }
                    }
                }
            }
        }
        if( onWWWFinished != null ) {
            onWWWFinished( this );
        }

    }

    /// <summary>
    /// Returns the first conf whose ID compares equal, or null if none does. It behaves the same as
    /// FindLocalSprite.
    /// </summary>
    public StoreImageAnimation.StoreImageAnimationConf GetStoreImageAnimation( string ID ) {
        for (int i = 0; i < spriteAnimations.Length; i++) {
            if( spriteAnimations[i].ID.CompareTo( ID ) == 0 ) {
                return spriteAnimations[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Node ids: root 0, categories 1 to 3, IAP and ad nodes from 10 upward, and item pack
    /// categories from 300 with their packs numbered after them.
    /// </summary>
    IEnumerator LoadShop() {

        store = Purchaser.Instance;

        shopData = new List<ShopNode>();
        shopData.Add( new ShopNode( 0, "ROOT",                string.Empty, string.Empty, string.Empty, string.Empty, null, false, 0, 0, 0, false, null, null) ); // dummy for root

        shopDataRootNode = shopData[0];

        List<ShopNode> CategoryList = new List<ShopNode>();
        //AddGems
        CategoryList.Add(new ShopNode( 1, "Gems", "Get Some Gems", string.Empty, "http://assets.example/images/TTA_screen03_thumb.png", string.Empty, null, false, 0, 0, 0, false, null,null));
        CategoryList.Add(new ShopNode( 2, "VIP Packs", "Get Some VIP", string.Empty, "http://assets.example/images/TTA_screen03_thumb.png", string.Empty, null, false, 0, 0, 0, false, null,null));
        CategoryList.Add(new ShopNode( 3, "Item Packs", "Get Some Item Packs", string.Empty, "http://assets.example/images/TTA_screen03_thumb.png", string.Empty, null, false, 0, 0, 0, false, null,null));

        var fullIAPItemList = IapItems.GetFullIAPList();
        int categoryID = slotsAdded;
        //Add Shop Ndes
        foreach (var category in fullIAPItemList)
        {
            for (int i = 0; i < category.Value.Count; i++)
            {
                // The placeholder texts stay until OnStoreInitialized finds store data for this
                // product.
                ShopNode tempNode = new ShopNode(categoryID, 
                    "No Store Connection ! ", 
                    "No Store connection !! ", category.Value[i].storeID, 
                    string.Empty, 
                    string.Empty, null, true, 0, 0, 0, 
                    false, null, null);
                if (category.Key.CompareTo("Gems") == 0)
                { 
                        CategoryList[0].AddChild(tempNode);
                }
                else
                {
                        tempNode.SetRibbonText(category.Value[i].buyAmount + " Days");
                        CategoryList[1].AddChild(tempNode);
                }

                // The ad reward entry is not registered with the store. It is turned into an ad
                // node instead and stays in the category its key chose.
                if (category.Value[i].id != iapId.AdReward01)
                {
                        //Adding Iap
                    store.AddProduct(category.Value[i].storeID, ProductType.Consumable.ToString());
                } else
                {
                    tempNode.SetIsIAP(false);
                    tempNode.SetIsAd(true);
                }
                categoryID+=1;
            }
        }

        categoryID = 300;  //Getting new category id for ItemPacks, just for differentiate it more from imaginary Iap's ID !
        List<string> itemPackIdList = ItemPacks.GetCategoryIDs();

        // Example: category 300 with two packs gives ids 301 and 302. categoryID then ends at 302
        // and +100 makes the next category 402. Ids stay distinct as long as a category holds
        // fewer than 100 packs.
        for (int i = 0; i < itemPackIdList.Count; i++)
        {
                ShopNode categoryNode = new ShopNode(categoryID, TextManager.GetItemPackCategoryTitle(itemPackIdList[i]), TextManager.GetItemPackCategoryDesc(itemPackIdList[i]), itemPackIdList[i], string.Empty, string.Empty, null, false, 0, 0, 0, false, null, null);

                List<ItemPacks.ItemPack> listOfItemPacks = ItemPacks.GetItemPacksList(itemPackIdList[i]);

                for (int j = 0; j < listOfItemPacks.Count; j++)
                {
                    categoryID++;
                    // Passes the pack's gem price and the sum of both random-drop bucket counts.
                    ShopNode tempShopNode = new ShopNode(categoryID, TextManager.GetItemPackTitle(listOfItemPacks[j].id), TextManager.GetItemPackDesc(listOfItemPacks[j].id), listOfItemPacks[j].id, string.Empty, string.Empty, null, false, listOfItemPacks[j].priceInGems, 0, listOfItemPacks[j].numberOfRandomDropsBucket1 + listOfItemPacks[j].numberOfRandomDropsBucket2, true, null,null);
                    tempShopNode.SetCoverImageString(listOfItemPacks[j].pictureURL); //Contains just the PictureName not whole URL...

                    // Pack items are added in this order: bucket 1, bucket 2, then sure drops.
                    tempShopNode.AddPackItems(listOfItemPacks[j].randomDropsBucket1);
                    tempShopNode.AddPackItems(listOfItemPacks[j].randomDropsBucket2);
                    tempShopNode.AddPackItems(listOfItemPacks[j].sureDrops);

                    // Bucket 1 rarities are fetched per pack id, but bucket 2 rarities per
                    // category id.
                    tempShopNode.AddBucket1PackRarityList(ItemPacks.GetRandomDropRollValuationsOfBucket1(listOfItemPacks[j].id));
                    tempShopNode.AddBucket2RarityList(ItemPacks.GetRandomDropRollValuationsOfBucket2(itemPackIdList[i]));
                    categoryNode.AddChild(tempShopNode);
                }
                CategoryList[2].AddChild(categoryNode);
                categoryID += 100;  //It's just for better debugging so we always know which ID belongs to ShopCategory and which to shopItem
            }

        // The root gets the three categories only after they are fully filled.
        shopDataRootNode.SetChildren(CategoryList);


        // Purchasing starts only after every AddProduct call above has registered its product.
        store.InitializePurchasing();
        //Find count of items to buy
        if( shopData != null ) {
            // Stores on each top category how many leaf items lie beneath it.
            SetRootCategoryItemsToBuyCounts(shopData);
        }

        if ((store != null) && !store.IsInitialized())
        {
            // The callback is assigned, not added, so it replaces any earlier handler. An already
            // initialized store gets the texts copied immediately instead.
            store.OnStoreInitialized = OnStoreInitialized;
        }
        else
        {
            OnStoreInitialized(store);
        }

        yield return null;
    }

    public void SetMainMenuLogic(MainMenuLogic logic)
    {
        ourMainMenuLogic = logic;
    }

    /// <summary>
    /// Only the root node in the list matches. Each of its categories gets its leaf count; an Item
    /// Packs category holding 3 and 2 packs gets 5.
    /// </summary>
    void SetRootCategoryItemsToBuyCounts( List<ShopNode> shopNodes) {
        for (int i = 0; i < shopNodes.Count; i++) {
            if( shopNodes[i].GetId() == shopDataRootNode.GetId() ) {
                //root node - get categories
                List<ShopNode> categories = shopNodes[i].GetChildren();

                if (categories != null && categories.Count > 0) {
                    for (int j = 0; j < categories.Count; j++) {
                        int itemsToBuyInCategory = GetItemsToBuyCount( categories[j] );
                        categories[j].SetCountItemsToBuy( itemsToBuyInCategory );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts leaves recursively, where a leaf is a node whose GetChildren returns null. A node
    /// with an empty, non-null list adds 0.
    /// </summary>
    int GetItemsToBuyCount( ShopNode shopNode) {
        int items = 0;
        List<ShopNode> nodes = shopNode.GetChildren();
        if( nodes == null ) {
            return 0;
        }
        if( nodes.Count > 0 ) {
            for (int i = 0; i < nodes.Count; i++) {
                List<ShopNode> ns = nodes[i].GetChildren();
                if( ns != null ) {
                //chilren have children - recursive
                    items += GetItemsToBuyCount( nodes[i] );
                }
                else {
                    items++;
                }
            }
        }
        return items;
    }

    /// <summary>
    /// Depth-first search from _node. It returns the first node with the id, or null.
    /// </summary>
    ShopNode FindShopNodeById( ShopNode _node, int _id) {
        if( _node == null) {
            return null;
        }
        if( _node.GetId() == _id ) {
            return _node;
        }
        List<ShopNode> children = _node.GetChildren();
        if( children != null) {
            int maxi = children.Count;
            for (int i = 0; i < maxi; i++) {
                ShopNode n = FindShopNodeById( children[i], _id );
                if( n != null ) {
                    return n;
                }
            }

        }
        return null;
    }
    /// <summary>
    /// Returns the node whose direct child has _id. The root itself, or an unknown id, gives null.
    /// </summary>
    ShopNode FindParentForShopNodeId( ShopNode _node, int _id) {
        if( _node == null) {
            return null;
        }
        List<ShopNode> children = _node.GetChildren();
        if( children != null) {
            int maxi = children.Count;
            for (int i = 0; i < maxi; i++) {
                if( children[i].GetId() == _id ) {
                    return _node;
                }
                ShopNode n = FindParentForShopNodeId( children[i], _id );
                if( n != null ) {
                    return n;

                }
            }

        }
        return null;
    }
    /// <summary>
    /// Depth counting the root as 1. For pack 301 the parents are 300, 3 and 0, so the depth is 4;
    /// Gems is 2 and a gem product is 3. An unknown id gives 0.
    /// </summary>
    int GetShopNodeDepth( ShopNode _allNodes, int _id) {
        if( _allNodes == null) {
            return 0;
        }
        ShopNode nodeById = FindShopNodeById( _allNodes, _id );
        if( nodeById != null ) {
            bool found = false;
            int depth = 1;
            int currentId = _id;
            while( found == false ) {
                nodeById = FindParentForShopNodeId(_allNodes, currentId);
                if( nodeById != null ) {
                    depth++;
                    currentId = nodeById.GetId();
                }
                else {
                    found = true;
                }
            }
            return depth;
        }
        return 0;
    }
    public void SetShopCategory ( int category ) {
        this.category = category;
    }

    public int GetRootShopCategoryId() {
        return shopDataRootNode.GetId();
    }
    public void OpenRootCategory() {
        int rootCategoryId = GetRootShopCategoryId();
        if (category != rootCategoryId) // UI Bugfix - if we are in Shop and we click the top Left Shop button it will reload the categories if already in one.
        {
            if( shopAnimEnumerator == null ) {
                shopAnimEnumerator = StartCoroutine( AnimateShopCategoryChange( rootCategoryId ));
            }
        }
    }

    /// <summary>
    /// Navigates up one level unless a category change is already running.
    /// </summary>
    public void OpenParentCategory() {
        if( shopAnimEnumerator != null ) {
            return;
        }
        //Check if user was here because of that item / category focus him / open it instead of open parent one
        if( shopItemUserWasBuying != 0 ) {

            ShopNode parentCategory = FindParentForShopNodeId( shopDataRootNode, shopItemUserWasBuying);
            if( parentCategory != null ) {
                shopAnimEnumerator = StartCoroutine( AnimateShopCategoryChange( parentCategory.GetId() ));
            }
            shopItemUserWasBuying = 0;
        }
        else{
            ShopNode parentCategory = FindParentForShopNodeId( shopDataRootNode, category );
            if( parentCategory != null ) {
                shopAnimEnumerator = StartCoroutine( AnimateShopCategoryChange( parentCategory.GetId() ));
            }
        }
    }
    /// <summary>
    /// Forgets the remembered purchase position.
    /// </summary>
    public void ClearLastShopPosition() {
        shopItemUserWasBuying = 0;
    }

    /// <summary>
    /// The item pack category node of that name (item pack categories keep their name as product id).
    /// </summary>
    public ShopNode FindShopCategoryNodeByCategoryName(string categoryName) {
        return FindShopCategoryNodeByCategoryName(shopDataRootNode, categoryName);
    }

    /// <summary>
    /// Nodes without a children list return null before their name is checked, so only category
    /// nodes can match, never leaf items.
    /// </summary>
    ShopNode FindShopCategoryNodeByCategoryName(ShopNode _node, string categoryName) {
        if (_node == null) {
            return null;
        }
        List<ShopNode> children = _node.GetChildren();
        if (children == null) {
            return null;
        }
        if (_node.GetProductID() == categoryName) {
            return _node;
        }
        for (int i = 0; i < children.Count; i++) {
            ShopNode n = FindShopCategoryNodeByCategoryName(children[i], categoryName);
            if (n != null) {
                return n;
            }
        }
        return null;
    }

    /// <summary>
    /// A message with a close button, in the main menu or in the world.
    /// </summary>
    public void ShowGeneralMessage(string title, string message, PopupEvent closeEvent) {
        // In the main menu this goes through MainMenuLogic. In the world it goes through
        // BluePopupUI, with the texts run through TextManager. If neither is available, nothing is
        // shown.
        if (IsInMainMenu() && ourMainMenuLogic != null) {
            ourMainMenuLogic.ShowGeneralMessage(title, message, closeEvent);
        } else if (ControllerHelper.rootUI != null) {
            BluePopupUI.SetPopupValue(PopupMode.JustClose, TextManager.GetText(title), TextManager.GetText(message), TextManager.GetText("Ok"), string.Empty, closeEvent);
            ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
        }
    }

    /// <summary>
    /// Shows a one-button message saying the item can only be bought once.
    /// </summary>
    public void ShowAlreadyBoughtPopup() {
        ShowGeneralMessage("Already bought", "This item can only be bought once.", null);
    }

    /// <summary>
    /// The pack has room in free slots, but the stack of one of its items is full.
    /// </summary>
    public void ShowNotEnoughInventorySpaceStackFullWindow(ShopNode shopNode, PlayerData.InventoryKey stackFullItem) {
        // Plays the purchase-fail sound, then shows the stack-full item's localized name in the
        // message.
        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PurchaseFail);
        ShowGeneralMessage(itemPackNoRoom, string.Format(TextManager.GetText("Your stack of <#bcf910>{0}</color> is full. Make room for it before buying this pack."), TextManager.GetBlockTypeOrSeedName(stackFullItem)), null);
    }

    /// <summary>
    /// Animates to the parent of the remembered item, then clears the memory whether or not a
    /// parent was found.
    /// </summary>
    public void SendUserToLastShopPosition() {
        if( shopItemUserWasBuying != 0 ) {
            ShopNode bnode = FindParentForShopNodeId( shopDataRootNode, shopItemUserWasBuying );
                    if (bnode != null) {
                shopAnimEnumerator = StartCoroutine( AnimateShopCategoryChange( bnode.GetId() ));
            }
            //reset back to 0
            shopItemUserWasBuying = 0;
        }
    }
    public void LoadCategory() {
        LoadCategory( category );
    }

    /// <summary>
    /// Linear search by ID. It returns the config itself, not a copy, or null.
    /// </summary>
    public StoreImageAnimation.StoreImageAnimationConf FindLocalSprite( string ID ) {
        for(int i = 0; i < spriteAnimations.Length; i++) {
            if (spriteAnimations[i].ID.CompareTo( ID ) == 0 ) {
                return spriteAnimations[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Rebuilds the grid for the node with categoryId, which becomes the current category. Tree
    /// depth picks the button prefab pool, the NEW labels, the grid layout and the button size. An
    /// unknown id leaves the grid unchanged but still hides the main-menu loading indicator.
    /// </summary>
    public void LoadCategory( int categoryId ) {
        ShopNode n = FindShopNodeById( shopDataRootNode, categoryId );
        if ( n != null) {
            category = n.GetId();
            int depth = GetShopNodeDepth( shopDataRootNode, n.GetId());

            bool isRootNode = category == shopDataRootNode.GetId() ? true : false;

            if (IsInMainMenu () && isRootNode) {
                ourMainMenuLogic.HideBackButton();
            }
            mainMenuShop.ShowBackButton(!isRootNode);
            mainMenuShop.SetTitle( n.GetName() );
            ContentSizeFitter cFitter = this.transformShopGrid.GetComponent<ContentSizeFitter>();
            // The grid rect takes this object's size first, and the ContentSizeFitter then resizes
            // it in the fitted direction.
            this.transformShopGrid.GetComponent<RectTransform>().sizeDelta = this.GetComponent<RectTransform>().sizeDelta;

            // Pool numbers match ClearShopItems. Depth 2 (Gems, VIP Packs, Item Packs) uses item
            // buttons, and deeper levels such as an item pack category use sub-item buttons.
            if (isRootNode)
            {
                mainMenuShop.SetTitle(string.Empty);
                buttonPool = 1;
                cFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            }
            else if (depth == 2)
            {
                cFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
                buttonPool = 2;
            }
            else
            {
                cFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
                buttonPool = 3;
            }

            List<ShopNode> nodes = n.GetChildren();
            if(nodes != null ) {
                int maxi = nodes.Count;
                shopItemGameObjects = new GameObject[maxi];
                Vector3 finalScale = Vector3.one;
                for (int i = 0; i < maxi; i++) {
                    int childId = nodes[i].GetId();
                    GameObject buttonObject = null;
                    if (isRootNode)
                    {

                        buttonObject = MainMenuPoolManager.GetButtonShopMainCategory();

                        // At the root, index 2 is Item Packs. It shows NEW while any item pack is
                        // still unseen.
                        if ((ItemPacks.newItemPacks.Count > 0) && (i == 2))
                        {
                            nodes[i].MarkAsNew(true);
                            nodes[i].SetNewItemText(TextManager.GetText(TextManager.GetText("NEW")));
                        }
                        else if ((ItemPacks.newItemPacks.Count == 0) && (i == 2)) //Switch it off if none
                        {
                            nodes[i].MarkAsNew(false);
                        }
                    }
                    else if (depth == 2) // Items (Rings)
                    {
                        
                        buttonObject = MainMenuPoolManager.GetButtonShopItem();

                        // At depth 2, NEW follows whether newItemPacks has a non-empty list under
                        // the child's product id. Children without an entry are marked not new.
                        if (ItemPacks.newItemPacks.ContainsKey(nodes[i].GetProductID()))
                        {
                            if (ItemPacks.newItemPacks[nodes[i].GetProductID()].Count > 0)
                            {
                                nodes[i].MarkAsNew(true);
                                nodes[i].SetNewItemText(TextManager.GetText("NEW"));
                            }
                            else
                            {
                                nodes[i].MarkAsNew(false);
                            }
                        }
                        else
                        {
                            nodes[i].MarkAsNew(false);
                        }
                    }
                    else // Nested Items (Ring Packs I)
                    {

                        buttonObject = MainMenuPoolManager.GetButtonShopSubItem();

                        // Below depth 2, children are re-marked only when the parent category is
                        // itself new. In that case a child is new if the parent's list holds an
                        // entry with the child's product id. Otherwise the child keeps its earlier
                        // mark.
                        if (n.IsNew())
                       {
                           
                           //!Check if subitems(depth3) are marked as new
                            bool foundNew = false;

                            string parentName = n.GetProductID();
                            if (ItemPacks.newItemPacks.ContainsKey(parentName))
                           {
                               for (int k = 0; k < ItemPacks.newItemPacks[parentName].Count; k++) {
                                   
                                    if( ItemPacks.newItemPacks[parentName][k].id.CompareTo(nodes[i].GetProductID()) == 0)
                                   {
                                       foundNew = true;
                                       break;
                                   }
                               }
                           }
                            if( foundNew )
                           {
                                nodes[i].MarkAsNew(true);
                                nodes[i].SetNewItemText(TextManager.GetText("NEW"));
                            }
                            else
                            {
                               nodes[i].MarkAsNew(false);
                            }
                       }
                    }

                    if (buttonObject != null)
                    {
                        Button button = buttonObject.GetComponent<Button>();
                        MainMenuShopButtonScript buttonScript = buttonObject.GetComponent<MainMenuShopButtonScript>();
                        RectTransform buttonTransform = buttonObject.GetComponent<RectTransform>();

                        if (buttonScript != null)
                        {
                            // check for ShopImages to run an animatio or set a static sprite 
                            string productID = nodes[i].GetProductID();
                            StoreImageAnimation.StoreImageAnimationConf localSprite = FindLocalSprite(productID);

                            // A pooled button keeps any StoreImageAnimation from an earlier use,
                            // so one is added only if missing. The first frame is stored on the
                            // node as its static sprite.
                            if (localSprite != null)
                            {
                                StoreImageAnimation anim = buttonScript.GetComponent<StoreImageAnimation>();
                                if (anim == null)
                                {
                                    anim = buttonScript.gameObject.AddComponent<StoreImageAnimation>();
                                }
                                nodes[i].SetLocalSprite(localSprite.frames[0]);
                                anim.SetConf(localSprite);
                                anim.SetTargetImage(buttonScript.imageIconLocal);
                            }
                        }
                        if (isRootNode)
                        {
                            // Root buttons sit in a single centered row of 640×500 cells, scaled
                            // for the display.
                            finalScale = DisplayMetricsUtil.GetScale(UIElement.ShopMainCategory);
                            if (sizeButtonMainCategory == Vector2.zero)
                            {
                                sizeButtonMainCategory = buttonTransform.sizeDelta;
                            }
                            gridShop.cellSize = new Vector2(640f * finalScale.x, 500f * finalScale.y);
                            gridShop.constraint = GridLayoutGroup.Constraint.FixedRowCount;
                            gridShop.constraintCount = 1;
                            gridShop.childAlignment = TextAnchor.MiddleCenter;
                        }
                        else
                        {
                            gridShop.childAlignment = TextAnchor.MiddleLeft;
                            // Rows are fixed, so constraintCount is the number of rows. A screen
                            // that is none of small, medium or large keeps the previous count.
                            gridShop.constraint = GridLayoutGroup.Constraint.FixedRowCount;

                            if (depth == 2)
                            {
                                finalScale = DisplayMetricsUtil.GetScale(UIElement.ShopItem);
                                if ((sizeButtonItem.x == 0) && (sizeButtonItem.y == 0))
                                {
                                    sizeButtonItem = buttonTransform.sizeDelta;
                                }
                                
                                gridShop.cellSize = new Vector2(640f * finalScale.x, 500f * finalScale.y);

                                if (DisplayMetricsUtil.IsSmallScreen())
                                {
                                    gridShop.constraintCount = 1;
                                }
                                else if (DisplayMetricsUtil.IsMediumScreen() || DisplayMetricsUtil.IsLargeScreen())
                                {
                                    gridShop.constraintCount = 2;
                                }
                            }
                            else
                            {
                                finalScale = DisplayMetricsUtil.GetScale(UIElement.ShopSubItem);
                                if ((sizeButtonSubItem.x == 0) && (sizeButtonSubItem.y == 0))
                                {
                                    sizeButtonSubItem = buttonTransform.sizeDelta;
                                }
                                // Sub items use 800×300 cells, in 2 rows on small screens and 3
                                // otherwise.
                                gridShop.cellSize = new Vector2(800f * finalScale.x, 300f * finalScale.y);
                                // 3 in a row
                                if (DisplayMetricsUtil.IsSmallScreen())
                                {
                                 gridShop.constraintCount = 2;
                                } else if(DisplayMetricsUtil.IsMediumScreen() || DisplayMetricsUtil.IsLargeScreen()) {
                                gridShop.constraintCount = 3;
                                }
                            }
                        }

                        // childId is declared inside the loop, so each listener captures its own
                        // id. ClearShopItems removes these listeners before the button returns to
                        // the pool.
                        button.onClick.AddListener(() => ShopButtonClicked(childId, button));
                        //update price from store
                        Product p = store.GetProductInfo(nodes[i].GetProductID());
                        if (p != null)
                        {
                            nodes[i].SetLocalizedPrice(p.metadata.localizedPriceString);
                        }
                        else {
                            nodes[i].SetLocalizedPrice("No Store connection");
                        }
                        buttonScript.Init(nodes[i]);
                        // Ad buttons show whether the cooldown since the last watched ad has
                        // passed.
                        if (nodes[i].IsAd()) {
                            if( buttonScript) {
                                // check for ad
                                if (CanWatchAnAd())
                                {
                                    buttonScript.SetAdState(true);
                                }
                                else {
                                    buttonScript.SetAdState(false);
                                }
                            }
                        }

                        if (transformShopGrid != null)
                        {
                            buttonObject.transform.SetParent(transformShopGrid);
                        }

                        if (isRootNode)
                        {
                            buttonTransform.sizeDelta = sizeButtonMainCategory;
                        }
                        else if (depth == 2)
                        {
                            buttonTransform.sizeDelta = sizeButtonItem;
                        }
                        else
                        {
                            buttonTransform.sizeDelta = sizeButtonSubItem;
                        }

                        // With a group, the group carries the display scale and the button tweens
                        // to 1. Without one, the button itself tweens to the display scale.
                        Vector3 scale = Vector3.one;
                        if (buttonScript.group) {
                            buttonScript.group.transform.localScale = finalScale;
                        } else {
                            scale = finalScale;
                        }
                        
                        buttonObject.transform.localScale = hiddenScale;
                        buttonObject.transform.localRotation = Quaternion.identity;

                        ITween<Vector3> itween = buttonObject.transform.ZKlocalScaleTo( scale, timeShopItemAppearDuration);
                        // Appearances are staggered. With a pre-delay of 0.1 s and spacing of 0.05
                        // s, the fourth button (i = 3) starts at 0.25 s.
                        itween.setDelay(timeShopItemAppearPreDelay + i * timeShopItemAppearSpacing);
                        itween.setFrom( hiddenScale );
                        itween.setEaseType(animCurveShopItemAppear);
                        itween.setRecycleTween(false);
                        itween.start();

                        shopItemGameObjects[i] = buttonObject;
                    }
                }
                // Below depth 2 the current scroll position is saved before the reset. Depth 2
                // keeps the saved value, and the root clears it.
                if (depth > 2)
                {
                    node2ScrollPosition = scrollrectShop.normalizedPosition;
                }
                else if (depth != 2)
                {
                    node2ScrollPosition = Vector2.zero;
                }
                scrollrectShop.normalizedPosition = Vector2.zero;
            }
        }

        if (IsInMainMenu()) {
            ourMainMenuLogic.HideLoading();
        }
    }

    /// <summary>
    /// Restores the scroll position saved by LoadCategory.
    /// </summary>
    void HandleAnimationComplete( ITween<float> t )
    {
        scrollrectShop.normalizedPosition = node2ScrollPosition;
    }
    /// <summary>
    /// True once the last watch time plus the cooldown hours is earlier than JalvovikTime.Get(). A
    /// watch at 10:00 with a 4-hour cooldown allows the next ad only after 14:00.
    /// </summary>
    public bool CanWatchAnAd() {
        DateTime tempTime = new DateTime(StaticPlayer.playerData.lastShopAdWatchTime.Ticks );
        tempTime = tempTime.AddHours (ConfigData.shopAdWatchCooldownInHours);
        return ( tempTime < JalvovikTime.Get ());
    }

    void MainMenuSetup() { }

    public bool IsInMainMenu()
    {
		// A disabled network client also counts as the main menu. With no network client at all,
		// this is false.
		return ControllerHelper.networkClient ? (!ControllerHelper.networkClient.enabled || ControllerHelper.networkClient.playerConnectionStatus == PlayerConnectionStatus.InMenus) : false;
    }


    /// <summary>
    /// The click sound plays even when the click is ignored during a category change.
    /// </summary>
    public void ShopButtonClicked(int nodeId, Button button)
    {
        ControllerHelper.audioManager.PlayButtonClick();

        if (shopAnimEnumerator != null)
        {
            return;
        }

        ShopNode n = FindShopNodeById(shopDataRootNode, nodeId);
        if (n != null)
        {
            List<ShopNode> childs = n.GetChildren();
            // Nodes with children open as categories. Leaves are bought.
            if (childs != null && childs.Count > 0) {
                shopAnimEnumerator = StartCoroutine( AnimateShopCategoryChange( nodeId ));
            }
            else {
                // Item packs are recorded as seen and lose their NEW label before the buy window
                // opens.
                if (n.IsAd() == false && n.isIAP() == false)
                {
                    ItemPacks.SaveItemPackInfoSeen(n.GetProductID());
                    n.MarkAsNew(false);
                    MainMenuShopButtonScript msbs = button.GetComponent<MainMenuShopButtonScript>();
                    msbs.RemoveNewLabel();
                }
                BuyItem(n, button);
            }
        }
    }
    /// <summary>
    /// Buys the node remembered by ShowBuyVIP. The memory is not cleared here, so
    /// OpenParentCategory later returns to that node's parent.
    /// </summary>
    public void BuyVIPPack() {
        ShopNode n = FindShopNodeById(shopDataRootNode, shopItemUserWasBuying);
        if (n != null) {
            store.BuyProductID(n.GetProductID(), "VIP Packs");
        }
        buyVIPPackWindow.HideMenu(false);
    }

    // categoryId picks the in-app category to open (1 gems, 2 VIP packs); 0 opens the default one
    public void LoadInAppPurchaseCategory(int nodeId = 0, int categoryId = 0)
    {
        // A categoryId of 0 or less falls back to inAppPurchaseCategory. A non-zero nodeId is
        // remembered so the back navigation returns to that item.
        int categoryToLoad = categoryId > 0 ? categoryId : inAppPurchaseCategory;

        if (categoryToLoad > 0)
        {
            if (nodeId != 0)
            {
                shopItemUserWasBuying = nodeId;
            }
            ShopNode n = FindShopNodeById(shopDataRootNode, categoryToLoad);
            if (n != null)
            {
                List<ShopNode> childs = n.GetChildren();
                if (childs != null && childs.Count > 0)
                {
                    // This path does not set shopAnimEnumerator, so it is not blocked by a running
                    // change and does not block other navigation.
                    StartCoroutine(AnimateShopCategoryChange(categoryToLoad));
                }
            }
        }
    }

    /// <summary>
    /// IAP nodes in category 2 (VIP Packs) ask for confirmation first, while other IAP nodes are
    /// bought straight away. Ad nodes start an ad only after the cooldown. Everything else opens
    /// the item pack buy window.
    /// </summary>
    public void BuyItem(ShopNode node, Button button) {
        if (node != null) {
            
            if (node.isIAP()) {
                // Gems && vip packs
                if (category == 2) {
                    ShowBuyVIP( node );
                }
                else {
                    store.BuyProductID(node.GetProductID(), "Gems");
                }
            }
            else if (node.IsAd()) {
                //show ads
                ControllerHelper.audioManager.PlayButtonClick();
                if (CanWatchAnAd())
                {
                    // Removing before adding keeps exactly one RewardReceived subscription,
                    // however many times the button is pressed.
                    DeltaDNAHelper.Instance.OnGemReward -= RewardReceived;
                    DeltaDNAHelper.Instance.OnGemReward += RewardReceived;
                    DeltaDNAHelper.Instance.ShowEngagement("InGameShop");
                    if(button ) {
                        adShowButton = button.GetComponent<MainMenuShopButtonScript>();
                    }
                }
            }
            else {
                ShowItemPackBuyWindow(node);
            }
        }
    }

    private void OnDestroy()
    {
        // Drops the reward subscription if the helper still exists.
        if (DeltaDNAHelper.Instance!=null) DeltaDNAHelper.Instance.OnGemReward -= RewardReceived;
    }

    /// <summary>
    /// Unity stops coroutines when the object is deactivated, so a change cut short this way would
    /// otherwise leave input blocked for good.
    /// </summary>
    void OnEnable(){
        if( shopAnimEnumerator != null ) {
            shopAnimEnumerator = null;
        }
    }

    public void ShowBuyVIP(ShopNode shopNode) {
        // Remembered for BuyVIPPack. CloseBuyVIPPack clears it again.
        shopItemUserWasBuying = shopNode.GetId();
        buyVIPPackWindow.SetOurMainMenuLogic(ourMainMenuLogic);
        buyVIPPackWindow.SetOurMainMenuShopLogic(this);
        buyVIPPackWindow.Setup(
            Popup.BuyVIP,
            0,
            0,
            null,
            null,
            shopNode,

            null,
            null,
            null,
            null,
            new MainMenuPopupEvent(BuyVIPPack),
            null,
            new MainMenuPopupEvent(CloseBuyVIPPack),
            null,
            null,
            string.Empty,
            null
        );
        buyVIPPackWindow.ShowMenu(false);

        // REMARK [09-07-2016] Fixes for +30% increase in crash rate FB ticket ID 579831900
        //                     Does not work on iOS for some reason?
        SetSiblingIndex(true);
    }
    /// <summary>
    /// Cancelling forgets the pending VIP purchase.
    /// </summary>
    void CloseBuyVIPPack() {
        shopItemUserWasBuying = 0;
        buyVIPPackWindow.HideMenu(false);
    }

    /// <summary>
    /// Fills the pack content window with the pack's items and starts it, opening automatically if
    /// requested.
    /// </summary>
    public void ShowItemPackSelection( ShopNode shopNode, bool openPackAutomatic ) {
        itemPackContentWindow.ShowPrizeItemsAutomatic(openPackAutomatic);
        itemPackContentWindow.SetOurMainMenuLogic(ourMainMenuLogic);
        itemPackContentWindow.Setup(
            Popup.RandomPack,
            0,
            0,
            shopNode.GetPackItems(),
            shopNode.GetItemPackItemCount(),
            shopNode,
            "Tap the Boxes to see what you got!",
            string.Empty,
            string.Empty,
            string.Empty,
            null,
            string.Empty,
            null,
            string.Empty,
            null,
            string.Empty,
            null
        );
        // Moved to the shop's parent and made the last sibling, so it draws above the shop and its
        // siblings.
        itemPackContentWindow.transform.SetParent(this.transform.parent);

        //! TEST NOTE: Itempacks al go beneath the Background 
        itemPackContentWindow.transform.SetAsLastSibling();
        itemPackContentWindow.ShowMenu(false);
    }

    public void ShowNotEnoughInventorySpaceWindow(int slotsNeeded, ShopNode shopNode) {
        short       playerInventoryAmount           = StaticPlayer.playerData.GetCurrentSlotsCount();
        int         playerInventoryAmountFree       = StaticPlayer.playerData.GetCurrentFreeSlotsCount();
        // The upgrade price depends on the current total slot count, not on the number of slots
        // needed.
        int         price                           = InventorySlotUpgrades.GetUpgradePriceInGems(playerInventoryAmount);
        
        notEnoughInventorySpaceWindow.SetOurMainMenuLogic(ourMainMenuLogic);
        notEnoughInventorySpaceWindow.SetOurMainMenuShopLogic(this);
        notEnoughInventorySpaceWindow.Setup(
            Popup.NotEnoughSpace,
            price,
            0,
            null,
            null,
            shopNode,
            itemPackNoRoom,
            string.Format(itemPackNoRoomSlotsRequired, slotsNeeded, playerInventoryAmountFree),
            itemPackNoRoomQuestion,
            string.Empty,
            new MainMenuPopupEvent(notEnoughInventorySpaceWindow.GetMoreInventoryClicked),
            price.ToString(),
            null,
            string.Empty,
            null,
            string.Empty,
            spriteNotEnoughDiamonds
        );

        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PurchaseFail);

        notEnoughInventorySpaceWindow.ShowMenu(false);
        // REMARK: We need to wait one frame to check if the target window(s) exist(s), only then we can safely set our siblings!
        StartCoroutine( WaitOneFrame() );
    }

    private IEnumerator WaitOneFrame() {
        yield return new WaitForEndOfFrame();
        SetSiblingIndex (true);
    }

    /// <summary>
    /// Handles the server reply to an inventory-space purchase. Amount is the new total slot count.
    /// </summary>
    public void HandleInventorySpaceBuy(BSONObject message) {
        if (message.ContainsKey(NetStrings.Success)) {
            // Read as int, then narrowed to short.
            short updatedSlotCount = (short)(int)message[NetStrings.Amount];

            int oldSlotCount = StaticPlayer.playerData.GetCurrentSlotsCount ();
            StaticPlayer.playerData.UpdateSlotsCountTo(updatedSlotCount);

            //max - old = delta
            // Local player in game, otherwise ignore
            if (!IsInMainMenu()) {
                RootUI root = ControllerHelper.rootUI;
                if (root != null)
                {
                    GameplayUI gameplayUI = root.GetUIElementOfType<GameplayUI>();
                    if (gameplayUI != null)
                    {
                        gameplayUI.GetInventoryControl().StartCreateNewSlots(updatedSlotCount - oldSlotCount);
                    }
                }
            }
            // The gem cost from the message is deducted locally after the slot count is updated.
            var cost = (int) message["RemoveGems"];
            StaticPlayer.playerData.UseGemsIfPossible(cost);
            ControllerHelper.audioManager.PlaySFX ( AudioManager.SoundType.PurchaseSuccess, 0.0f, -1 );
            if (OnInventoryPurchaseSuccess != null) {
                OnInventoryPurchaseSuccess(this);
            }
        } else if (message.ContainsKey(NetStrings.ErrorReason)) {
            var reason = (string)message[NetStrings.ErrorReason];
            // Only NotEnoughMoney raises the event and the gems popup, using the node shown in the
            // inventory window. Other error reasons play no sound.
            if (reason.CompareTo(NetStrings.NotEnoughMoney) == 0) {
                if (OnInventoryPurchaseNotEnoughGems != null) {
                    OnInventoryPurchaseNotEnoughGems(this);
                }
                ShowNotEnoughGemsPopup (notEnoughInventorySpaceWindow.GetActiveShopNode ());
            } else if (reason.CompareTo(NetStrings.InvalidAmount) == 0) {
                ControllerHelper.audioManager.PlaySFX ( AudioManager.SoundType.PurchaseFail, 0.0f, -1 );
            }
        }
        // The handler is cleared after every reply, whether it succeeded, failed or matched
        // neither key.
        ControllerHelper.networkClient.actionBuyInventorySpace = null;
    }

    /// <summary>
    /// true makes the shop the last sibling, so it draws above the others. false passes the bottom
    /// bar's index minus one, and does nothing without a bar.
    /// </summary>
    public void SetSiblingIndex(bool bLast) {
        if (bLast) {
            transform.SetAsLastSibling();
        } else {
            MainMenuBottomBar mmbb = UnityEngine.Object.FindObjectOfType<MainMenuBottomBar>();
            if (mmbb != null) {
                transform.SetSiblingIndex( mmbb.transform.GetSiblingIndex() - 1 );
            }
        }
    }

    /// <summary>
    /// The confirm button, labelled "Get more", runs the window's GetMoreMoneyClicked.
    /// </summary>
    public void ShowNotEnoughGemsPopup(ShopNode shopNode) {

        notEnoughGemsWindow.SetOurMainMenuLogic(ourMainMenuLogic);
        notEnoughGemsWindow.SetOurMainMenuShopLogic(this);
        notEnoughGemsWindow.Setup(
            Popup.NotEnoughDiamonds,
            0,
            0,
            null,
            null,
            shopNode,
            "Not Enough Gems",
            "You don't have enough Gems to buy this Pack.",
            string.Empty,
            string.Empty,
            new MainMenuPopupEvent(notEnoughGemsWindow.GetMoreMoneyClicked),
            "Get more",
            null,
            string.Empty,
            null,
            string.Empty,
            spriteNotEnoughDiamonds
        );
        notEnoughGemsWindow.ShowMenu(false);

        // REMARK [09-07-2016] Fixes for +30% increase in crash rate FB #579831900
        SetSiblingIndex(true);

        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PurchaseFail);
    }

    /// <summary>
    /// Shows the pack's price, capacity and items. Confirm runs BuyItemClicked, and the "Back"
    /// button has no handler here.
    /// </summary>
    public void ShowItemPackBuyWindow(ShopNode shopNode) {
        itempackBuyWindow.SetOurMainMenuLogic(ourMainMenuLogic);
        itempackBuyWindow.Setup(
            Popup.BuyPack, 
            shopNode.GetPrice(), 
            shopNode.GetInventoryCapacity(),
            shopNode.GetPackItems(),
            null,
            shopNode,
            "Buy " + shopNode.GetName(),
            "Items included in this pack:",
            "Pack description",
            shopNode.GetDescription(),
            new MainMenuPopupEvent(itempackBuyWindow.BuyItemClicked),
            shopNode.GetPrice().ToString(),
            null,
            "Back",
            null,
            string.Empty,
            null
          );
        itempackBuyWindow.ShowMenu(false);

        // REMARK [09-07-2016] Fixes for +30% increase in crash rate FB #579831900
        SetSiblingIndex(true);
    }

    public Sprite GetItemSprite(string _id = "", string _type = "") {

        // Both strings must be non-empty. They are parsed case-insensitively, and Enum.Parse
        // throws on a name that is not in the enum.
        if (_id != string.Empty && _type != string.Empty) {

            World.BlockType blocktype = (World.BlockType)Enum.Parse(typeof(World.BlockType), _id, true);
            PlayerData.InventoryItemType inventoryitemtype = (PlayerData.InventoryItemType)Enum.Parse(typeof(PlayerData.InventoryItemType), _type, true);
            PlayerData.InventoryKey key = PlayerData.InventoryKey.IntToInventoryKey(PlayerData.InventoryKey.BlockTypeAndInventoryItemTypeToInt(blocktype, inventoryitemtype));
            
            Sprite sprite = mainMenuGenericStorage.GetSpriteForUI(key, BlockDirection.None);
            if (sprite != null) {
                return sprite;
            }
        }

        return null;
    }

    /// <summary>
    /// Plays the prize animation, adding the animator on first use. It then turns off the ad button
    /// and unsubscribes, so one ad gives one callback.
    /// </summary>
    void RewardReceived() {

        SimpleBluePopupPrizeAnimator anim = GetComponent<SimpleBluePopupPrizeAnimator>();
        if (anim == null) {
            anim = this.gameObject.AddComponent<SimpleBluePopupPrizeAnimator>();
        }
        anim.StartAnimator("Free Gems", string.Empty);

        if( adShowButton) {
            adShowButton.SetAdState(false);
        }
        DeltaDNAHelper.Instance.OnGemReward -= RewardReceived;

    }

    /// <summary>
    /// Only refreshes the account bar from MainMenuLogic.
    /// </summary>
    public void AddMoney(int _amount) {
        ourMainMenuLogic.UpdateAccountBar();
    }

    public void RemoveMoney(int _amount) {
        if (ourMainMenuLogic != null) {
            ourMainMenuLogic.UpdateAccountBar();
        }
    }

    public void FillInventorySlots(int _amount) {

    }

    public void ReleaseInventorySlots(int _amount) {

    }

    public void IncreaseMaxInventory(int _amount) {
    
    }

    /// <summary>
    /// Returns the first image with an exact name match, or null if there is none or the array is
    /// missing.
    /// </summary>
    public Sprite GetLocalShopImage( string imageName) {
        if( localShopImages != null) {
            for (int i = 0; i < localShopImages.Length; i++) {
                if( localShopImages[i].name == imageName) {
                    return localShopImages[i].image;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// The category is set before clearing. The wait matches the disappear tween, so outgoing
    /// buttons are back in their pool before LoadCategory takes new ones.
    /// </summary>
    IEnumerator AnimateShopCategoryChange( int _categoryToLoad ) {
        SetShopCategory( _categoryToLoad );
        ClearShopItems();
        yield return new WaitForSeconds( timeShopItemAppearDuration );
        LoadCategory( _categoryToLoad );
        shopAnimEnumerator = null;
        yield break;
    }

    /// <summary>
    /// Tweens every shown button to hiddenScale and returns it to its pool. With closeShop set, the
    /// shop is removed once the last tween completes, or at once if there was nothing to clear.
    /// </summary>
    public void ClearShopItems(bool closeShop = false) {
        if (itemPackContentWindow != null) {
            itemPackContentWindow.HideMenu(true);
        }
        if (itempackBuyWindow != null) {
            itempackBuyWindow.HideMenu(true);
        }

        // Captured now, because LoadCategory may change buttonPool before the tweens complete.
        int poolToUse = buttonPool;
        // Shared by all completion closures. With 3 buttons it reaches 3, then each completion
        // drops it to 2, 1 and 0, and the removal happens on the third.
        int pendingTweens = 0;

        if( shopItemGameObjects != null && shopItemGameObjects.Length > 0 ) {
            for (int i = 0; i < shopItemGameObjects.Length; i++) {
                if( shopItemGameObjects[i] != null ) {
                    Button b = shopItemGameObjects[i].GetComponent<Button>();
                    if( b != null ) {
                        // Pooled buttons get a fresh listener in LoadCategory, so an old one left
                        // here would also fire.
                        b.onClick.RemoveAllListeners();
                    }
                    pendingTweens++;
                    shopItemGameObjects[i].transform
                    .ZKlocalScaleTo(hiddenScale, timeShopItemAppearDuration)
                    .setEaseType(animCurveShopItemAppear)
                    .setContext(shopItemGameObjects[i])
                    .setCompletionHandler((tween) => {
                        // The tween context carries the button. Its transform is reset before it
                        // goes back to the pool.
                        GameObject g = (GameObject)tween.context;
                        if (g != null) {
                            g.SetActive(false);
                            g.transform.SetParent( null );
                            g.transform.localPosition = Vector3.zero;
                            g.transform.localScale = Vector3.one;
                            if (poolToUse == 1) {
                                MainMenuPoolManager.ReturnButtonShopMainCategory( g );
                            }
                            else if( poolToUse == 2 ){
                                MainMenuPoolManager.ReturnButtonShopItem( g );
                            }
                            else {
                                MainMenuPoolManager.ReturnButtonShopSubItem( g );
                            }
                        }
                        pendingTweens--;
                        if( closeShop && pendingTweens == 0 ) {
                            ControllerHelper.rootUI.RemoveElement( typeof( MainMenuShop ) );
                        }
                    })
                    .start();
                }
            }
            // Cleared at once. The tweens keep their own reference through their context.
            shopItemGameObjects = null;
        }
        if( closeShop && pendingTweens == 0 ) {
            ControllerHelper.rootUI.RemoveElement( typeof( MainMenuShop ) );
        }
    }
}
