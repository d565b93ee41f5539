/*
 * Holds plain data for the menus. MainMenuUser keeps account values and derives free inventory
 * space. ShopNode describes one shop entry that can nest child entries and carries pack contents,
 * counts and random-drop rarity lists. ShopPackItem is an id, type and amount fixed at
 * construction. None of these validate what they store, and list getters hand out the live list.
 * MainMenuIndicator shows its Positive child, its Negative child or neither.
 * MainMenuItemPackPlaceholder only holds references for an empty pack row.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Describes an individual user in the game.
/// </summary>
public class MainMenuUser
{
    /// <summary>
    /// Reference ID for the current user.
    /// </summary>
    private int id;

    /// <summary>
    /// The current user's name.
    /// </summary>
    private string name;

    /// <summary>
    /// The current user's e-mail address.
    /// </summary>
    private string email;

    /// <summary>
    /// The current user's used inventory capacity.
    /// </summary>
    private int usedInventoryCapacity;

    /// <summary>
    /// The current user's maximum inventory capacity.
    /// </summary>
    private int maxInventoryCapacity;

    /// <summary>
    /// The current user's amount of Money.
    /// </summary>
    private int money;

    /// <summary>
    /// Sets the initial value for all MainMenuUser parameters.
    /// </summary>
    /// <param name="_id"></param>
    /// <param name="_name"></param>
    /// <param name="_email"></param>
    /// <param name="_usedInventoryCapacity"></param>
    /// <param name="_maxInventoryCapacity"></param>
    /// <param name="_money"></param>
    public MainMenuUser(int _id, string _name, string _email,
                        int _usedInventoryCapacity, int _maxInventoryCapacity,
                        int _money)
    {
        // Values are stored as given with no range checks, so used capacity may exceed the maximum
        // and money may be negative.
        this.id = _id;
        this.name = _name;
        this.email = _email;
        this.usedInventoryCapacity = _usedInventoryCapacity;
        this.maxInventoryCapacity = _maxInventoryCapacity;
        this.money = _money;
    }

    /// <summary>
    /// Getter for <see cref="name"/>.
    /// </summary>
    /// <returns></returns>
    public string GetName()
    {
        return this.name;
    }

    /// <summary>
    /// Setter for <see cref="name"/>.
    /// </summary>
    /// <param name="_value"></param>
    public void SetName(string _value)
    {
        // Name and email can be changed later. The id has no setter, so it stays fixed after
        // construction.
        this.name = _value;
    }

    /// <summary>
    /// Getter for <see cref="email"/>.
    /// </summary>
    /// <returns></returns>
    public string GetEmail()
    {
        return this.email;
    }

    /// <summary>
    /// Setter for <see cref="email"/>.
    /// </summary>
    /// <param name="_value"></param>
    public void SetEmail(string _value)
    {
        this.email = _value;
    }

    /// <summary>
    /// Getter for <see cref="money"/>.
    /// </summary>
    /// <returns></returns>
    public int GetMoney()
    {
        // Money is returned as last set. Nothing here adds rewards or subtracts prices.
        return this.money;
    }

    /// <summary>
    /// Getter for <see cref="usedInventoryCapacity"/>.
    /// </summary>
    /// <returns></returns>
    public int GetUsedInventory()
    {
        return this.usedInventoryCapacity;
    }

    /// <summary>
    /// Generates the difference between
    /// <see cref="usedInventoryCapacity"/> and
    /// <see cref="maxInventoryCapacity"/>.
    /// </summary>
    /// <returns></returns>
    public int GetAvailableInventory()
    {
        // This is derived on every call rather than stored. For example, a maximum of 50 with 35
        // used gives 15, and 60 used against 50 gives minus 10, since nothing clamps the result.
        return maxInventoryCapacity - usedInventoryCapacity;
    }

    /// <summary>
    /// Get the maximum available inventory space.
    /// </summary>
    /// <returns></returns>
    public int GetMaxInventory()
    {
        return maxInventoryCapacity;
    }

    /// <summary>
    /// Setter for <see cref="money"/>.
    /// </summary>
    /// <param name="_money"></param>
    public void SetMoney(int _money)
    {
        // This overwrites the amount outright. Callers compute any sum or difference themselves.
        this.money = _money;
    }

    /// <summary>
    /// Setter for <see cref="usedInventoryCapacity"/>.
    /// </summary>
    /// <param name="_amount"></param>
    public void SetUsedInventory(int _amount)
    {
        // Changing used capacity immediately changes what GetAvailableInventory returns.
        this.usedInventoryCapacity = _amount;
    }

    /// <summary>
    /// Setter for <see cref="maxInventoryCapacity"/>.
    /// </summary>
    /// <param name="_amount"></param>
    public void SetMaxInventory(int _amount)
    {
        // Lowering the maximum below the used amount is accepted and makes the available space
        // negative.
        this.maxInventoryCapacity = _amount;
    }
}
/// <summary>
/// Describes a node in the <c>Shop</c>.
/// </summary>
public class ShopNode
{
    /// <summary>
    /// Unique ID to identify this <c>ShopNode</c>.
    /// </summary>
    private int id;

    /// <summary>
    /// Preview sprite for this <c>ShopNode</c>.
    /// </summary>
    private Sprite imageSprite;

    /// <summary>
    /// Whether or not this item is an In-App Purchase
    /// (<c>IAP</c>).
    /// </summary>
    private bool IAP;

    /// <summary>
    /// Whether or not to display a ribbon on top of this
    /// <c>ShopNode</c>.
    /// </summary>
    private bool showRibbon;

    /// <summary>
    /// Price for this <c>ShopNode</c>.
    /// </summary>
    private float price;

    /// <summary>
    /// Amount of User's Money that will be rewarded.
    /// </summary>
    private int reward;

    /// <summary>
    /// Amount of inventory that will be consumed.
    /// </summary>
    private int requiredSpace;

    /// <summary>
    /// Whether or not this <c>Item</c> must be randomly selected.
    /// </summary>
    private bool randomPack;

    /// <summary>
    /// Child nodes of this <c>ShopNode</c>.
    /// </summary>
    private List<ShopNode> children;

    /// <summary>
    /// How many items the screen says you get when purchased
    /// This obviously doesn't include upgrade item counts etc
    /// </summary>
    private int countItemsToBuy;

    /// <summary>
    /// Human-readable name for this <c>ShopNode</c>.
    /// </summary>
    private string name = string.Empty;

    /// <summary>
    /// Human-readable description for this <c>ShopNode</c>.
    /// </summary>
    private string description = string.Empty;

    /// <summary>
    /// The image URL for the content of this <c>ShopNode</c>.
    /// </summary>
    private string imageURL = string.Empty;

    /// <summary>
    /// The name of the content in its image form. Instead of just a
    /// ID, we need something a bit more descriptive.
    /// </summary>
    private string imageName = string.Empty;

    /// <summary>
    /// The displayed price of the SKU item from the App Store
    /// </summary>
    private string localizedPrice = string.Empty;

    /// <summary>
    /// Ribbon text for items requiring a ribbon.
    /// </summary>
    private string ribbonText = string.Empty;

    /// <summary>
    /// A list of item packs awarded by this <c>IAP</c> item.
    /// </summary>
    private List<PlayerData.InventoryKey> packItems = new List<PlayerData.InventoryKey>();

    /// <summary>
    /// Item counts for the items awarded by this <c>IAP</c> item.
    /// </summary>
    private List<byte> packItemsCount = new List<byte>();

    /// <summary>
    /// Product ID used to identify the requested item pack.
    /// </summary>
    private string productID = string.Empty;

    /// <summary>
    /// Image that is shown instead of the default pack image shown when
    /// opening the pack.
    /// </summary>
    private string coverImage = string.Empty;

    /// <summary>
    /// Whether this is an ad.
    /// </summary>
    private bool isAd;

    /// <summary>
    /// Whether this is new.
    /// </summary>
    private bool isNew;

    /// <summary>
    /// Text to overlay when displaying the new items
    /// </summary>
    private string newItemText = string.Empty;

    /// <summary>
    /// List of <see cref="ItemPack"/> valuations in the event this
    /// <c>IAP</c> item is marked as a "random pack".
    /// </summary>
    private List<ItemRollValuation> randomBucket1RarityList = new List<ItemRollValuation>();

    /// <summary>
    /// List of <see cref="ItemPack"/> valuations in the event this
    /// <c>IAP</c> item is marked as a "random pack".
    /// </summary>
    private List<ItemRollValuation> randomBucket2RarityList = new List<ItemRollValuation>();

    /// <summary>
    /// Who may buy the node: anyone, each player once, VIPs only, or only through Steam.
    /// </summary>
    public enum ShopNodeType
    {
        Normal,
        OneTime,
        VIPOnly,
        SteamOnly
    }

    private ShopNodeType nodeType = ShopNodeType.Normal;

    /// <summary>
    /// A node of the given type with the other values as for a bare call; the end time of a
    /// limited node is not kept.
    /// </summary>
    public ShopNode(ShopNodeType _nodeType, System.DateTime _endTime) : this()
    {
        nodeType = _nodeType;
    }

    public bool IsOneTimeOnly()
    {
        return nodeType == ShopNodeType.OneTime;
    }

    public bool IsVIPOnly()
    {
        return nodeType == ShopNodeType.VIPOnly;
    }

    public bool IsSteamOnly()
    {
        return nodeType == ShopNodeType.SteamOnly;
    }

    public void SetID(int _id)
    {
        id = _id;
    }

    public void SetProductID(string _productID)
    {
        productID = _productID;
    }

    /// <summary>
    /// Every argument has a default, so a bare call gives id 1, no price or reward, no pack items
    /// and no children.
    /// </summary>
    public ShopNode(int _id = 1, string _name = "", string _description = "", string _productID = "", string _imageUrl = "", string _imageName = "",
            Sprite _imageSprite = null, bool _iap = false, float _price = 0, int _reward = 0, int _requiredSpace = 0,
            bool _randomPack = false, PlayerData.InventoryKey[] _packItems = null, List<ShopNode> _children = null)
    {
        id = _id;
        name = _name;
        description = _description;
        imageURL = _imageUrl;
        imageName = _imageName;
        imageSprite = _imageSprite;
        IAP = _iap;
        price = _price;
        reward = _reward;
        requiredSpace = _requiredSpace;
        randomPack = _randomPack;
        // A null array leaves packItems as the empty list from its initializer.
        if (_packItems != null)
        {
            // The array's elements are copied into the list, so later changes to the caller's
            // array do not reach this node.
            packItems.AddRange(_packItems);
        }
        // Children are kept by reference and may be null. AddChild creates the list on demand.
        children = _children;
        productID = _productID;
        isAd = false;

        // This replaces the list from the field initializer with a fresh empty one, and the
        // following lines reset the ribbon, new and ad flags to their defaults.
        packItemsCount = new List<byte>();
        ribbonText = string.Empty;
        showRibbon = false;
        isNew = false;
        newItemText = string.Empty;
    }

    /// <summary>
    /// Whether or not this is a new item that has just arrived.
    /// </summary>
    /// <param name="b"></param>
    public void MarkAsNew(bool b)
    {
        // The flag and the overlay text are independent. Setting one does not change the other.
        isNew = b;
    }

    /// <summary>
    /// Setter for <see cref="newItemText"/>.
    /// </summary>
    /// <param name="text"></param>
    public void SetNewItemText(string text)
    {
        newItemText = text;
    }

    /// <summary>
    /// Getter for <see cref="newItemText"/>.
    /// </summary>
    /// <returns></returns>
    public string GetNewItemText()
    {
        return newItemText;
    }

    /// <summary>
    /// Determine if the Item is newly arrived or not.
    /// </summary>
    /// <returns></returns>
    public bool IsNew()
    {
        return isNew;
    }

    /// <summary>
    /// Setter for <see cref="coverImage"/>.
    /// </summary>
    /// <param name="cover"></param>
    public void SetCoverImageString(string cover)
    {
        // The cover string is stored as given. Nothing here checks that it names an image.
        coverImage = cover;
    }

    /// <summary>
    /// Get the coverImage string.
    /// </summary>
    /// <returns></returns>
    public string GetCoverImageString()
    {
        return coverImage;
    }

    /// <summary>
    /// Getter for <see cref="ribbonText"/>.
    /// </summary>
    /// <returns></returns>
    public string RibbonText()
    {
        return ribbonText;
    }

    /// <summary>
    /// Setter for <see cref="ribbonText"/>.
    /// </summary>
    /// <param name="_text"></param>
    public void SetRibbonText(string _text)
    {
        // Setting ribbon text does not turn on showRibbon, which the constructor sets to false.
        ribbonText = _text;
    }

    /// <summary>
    /// Add child <paramref name="_packOfItems">ItemPacks</paramref> to
    /// the <c>packItems</c> field.
    /// </summary>
    /// <param name="_packOfItems"></param>
    public void AddPackItems(PlayerData.InventoryKey[] _packOfItems)
    {
        // Items are appended to the existing ones. Unlike the bucket methods, there is no null
        // check, so a null array makes List.AddRange throw ArgumentNullException.
        packItems.AddRange(_packOfItems);
    }

    /// <summary>
    /// Add rarity list for Bucket 1 to this <c>ShopNode</c>.
    /// </summary>
    /// <param name="valuations"></param>
    public void AddBucket1PackRarityList(ItemRollValuation[] valuations)
    {
        // A null array is ignored. Otherwise the entries are appended, so repeated calls
        // accumulate.
        if (valuations == null)
        {
            return;
        }
        randomBucket1RarityList.AddRange(valuations);
    }

    /// <summary>
    /// Add rarity list for Bucket 2 to this <c>ShopNode</c>.
    /// </summary>
    /// <param name="valuations"></param>
    public void AddBucket2RarityList(ItemRollValuation[] valuations)
    {
        if (valuations == null)
        {
            return;
        }
        // Bucket 2 follows the same rules as bucket 1: null is ignored and entries accumulate.
        randomBucket2RarityList.AddRange(valuations);
    }

    /// <summary>
    /// Getter for Bucket 1's rarity list.
    /// </summary>
    /// <returns></returns>
    public List<ItemRollValuation> GetBucket1PackRarityList()
    {
        // The live list is returned, so changes by the caller alter this node's stored rarities.
        return randomBucket1RarityList;
    }

    /// <summary>
    /// Getter for Bucket 2's rarity list.
    /// </summary>
    /// <returns></returns>
    public List<ItemRollValuation> GetBucket2PackRarityList()
    {
        return randomBucket2RarityList;
    }

    /// <summary>
    /// Setter for <see cref="IAP"/> isIAP field.
    /// </summary>
    /// <param name="b"></param>
    public void SetIsIAP(bool b)
    {
        // The IAP flag can be changed after construction, independently of price.
        IAP = b;
    }

    /// <summary>
    /// Getter for <see cref="isAd"/>.
    /// </summary>
    /// <returns></returns>
    public bool IsAd()
    {
        return isAd;
    }

    /// <summary>
    /// Setter for <see cref="isAd"/>.
    /// </summary>
    /// <param name="b"></param>
    public void SetIsAd(bool b)
    {
        // The constructor always starts this at false, so ads must be marked with this setter.
        isAd = b;
    }

    /// <summary>
    /// Getter for <see cref="id"/>.
    /// </summary>
    /// <returns></returns>
    public int GetId()
    {
        return id;
    }

    /// <summary>
    /// Getter for <see cref="name"/>.
    /// </summary>
    /// <returns></returns>
    public string GetName()
    {
        return name;
    }

    /// <summary>
    /// Getter for <see cref="description"/>.
    /// </summary>
    /// <returns></returns>
    public string GetDescription()
    {
        return description;
    }

    /// <summary>
    /// Getter for <see cref="imageURL"/>.
    /// </summary>
    /// <returns></returns>
    public string GetImageURL()
    {
        return imageURL;
    }

    /// <summary>
    /// Getter for <see cref="imageName"/>.
    /// </summary>
    /// <returns></returns>
    public string GetImageName()
    {
        return imageName;
    }

    /// <summary>
    /// Getter for <see cref="imageSprite"/>.
    /// </summary>
    /// <returns></returns>
    public Sprite GetImageSprite()
    {
        return imageSprite;
    }

    /// <summary>
    /// Setter for <see cref="imageSprite"/>.
    /// </summary>
    /// <param name="s"></param>
    public void SetLocalSprite(Sprite s)
    {
        // The sprite is replaced by reference, and imageURL and imageName are left unchanged.
        imageSprite = s;
    }

    /// <summary>
    /// Getter for <see cref="price"/>.
    /// </summary>
    /// <returns></returns>
    public float GetPrice()
    {
        return price;
    }

    /// <summary>
    /// Setter for <see cref="price"/>.
    /// </summary>
    /// <param name="price"></param>
    public void SetPrice(float price)
    {
        // The numeric price is separate from localizedPrice, and setting one does not update the
        // other.
        this.price = price;
    }

    /// <summary>
    /// Determine whether or not this is an In-App Purchase.
    /// </summary>
    /// <returns></returns>
    public bool isIAP()
    {
        return IAP;
    }

    /// <summary>
    /// Get the amount that will be awarded towards the player's
    /// userMoney.
    /// </summary>
    /// <returns></returns>
    public int GetReward()
    {
        return reward;
    }

    /// <summary>
    /// Get the amount of inventory that will be used.
    /// </summary>
    /// <returns></returns>
    public int GetInventoryCapacity()
    {
        return requiredSpace;
    }

    /// <summary>
    /// Determine whether or not this is a Random Pack,
    /// and as such should randomly select items (depending
    /// on rarity).
    /// </summary>
    /// <returns></returns>
    public bool hasRandomItems()
    {
        // This returns the flag given to the constructor. There is no setter, so it stays fixed.
        return randomPack;
    }

    /// <summary>
    /// If this is a Random Pack, this is an absolute list of all
    /// packs that can be collected.
    /// </summary>
    /// <returns></returns>
    public List<PlayerData.InventoryKey> GetPackItems()
    {
        // The live list is returned, and AddPackItems appends to the same list.
        return packItems;
    }

    /// <summary>
    /// How many items the screen says you get when purchased
    /// This obviously doesn't include upgrade item counts etc
    /// </summary>
    /// <param name="count"></param>
    public void SetCountItemsToBuy(int count)
    {
        countItemsToBuy = count;
    }

    /// <summary>
    /// Getter for <see cref="countItemsToBuy"/>. Number of items to buy.
    /// </summary>
    public int GetCountItemsToBuy()
    {
        return countItemsToBuy;
    }

    /// <summary>
    /// Get a list of <see cref="ItemRollValuation"/>, describing the
    /// rarity factors for the various "kinds" of item packs.
    /// </summary>
    /// <returns></returns>
    public ItemRollValuation[] GetPackItemRarityFactors()
    {
        // These factors do not come from randomBucket1RarityList. They are fetched from ItemPacks
        // using productID alone, so nodes with the same product id get the same factors.
        return ItemPacks.GetRandomDropRollValuationsOfBucket1(GetProductID());
    }

    /// <summary>
    /// Return the array so we can modify it freely.
    /// </summary>
    /// <returns>List of item count</returns>
    public List<byte> GetItemPackItemCount()
    {
        // Callers may edit the returned list in place, and those edits are what this node holds.
        return packItemsCount;
    }

    /// <summary>
    /// Setter for <see cref="packItemsCount"/>.
    /// </summary>
    /// <param name="itemPackCounts"></param>
    public void SetItemPackCount(List<byte> itemPackCounts)
    {
        // The list is stored by reference, so later changes made through the caller's list show up
        // here.
        packItemsCount = itemPackCounts;
    }

    /// <summary>
    /// Add an child of this node.
    /// </summary>
    /// <param name="child"></param>
    public void AddChild(ShopNode child)
    {
        // The children list is created lazily, so adding works even after a null was passed to the
        // constructor or to SetChildren.
        if (children == null)
        {
            this.children = new List<ShopNode>();
        }
        children.Add(child);
    }

    /// <summary>
    /// Returns the children of this node, or null if it has none.
    /// </summary>
    /// <returns></returns>
    public List<ShopNode> GetChildren()
    {
        // Both a missing list and an empty one give null, so callers need to check for null rather
        // than for an empty list.
        if (children != null && children.Count > 0)
        {
            return children;
        }
        return null;
    }

    /// <summary>
    /// Setter for <see cref="localizedPrice"/>.
    /// </summary>
    /// <param name="_price"></param>
    public void SetLocalizedPrice(string _price)
    {
        localizedPrice = _price;
    }

    /// <summary>
    /// Getter for <see cref="localizedPrice"/>.
    /// </summary>
    /// <returns></returns>
    public string GetLocalizedPrice()
    {
        return localizedPrice;
    }

    /// <summary>
    /// Mutator for <see cref="children"/>.
    /// </summary>
    /// <param name="children"></param>
    public void SetChildren(List<ShopNode> children)
    {
        // The list is stored by reference and may be null. GetChildren then returns null.
        this.children = children;
    }

    /// <summary>
    /// Getter for <see cref="productID"/>.
    /// </summary>
    /// <returns></returns>
    public string GetProductID()
    {
        return this.productID;
    }

    /// <summary>
    /// This replaces the name given to the constructor.
    /// </summary>
    public void SetName(string name)
    {
        this.name = name;
    }

    /// <summary>
    /// This replaces the description given to the constructor.
    /// </summary>
    public void SetDesc(string desc)
    {
        this.description = desc;
    }
}
/// <summary>
/// Describe what an <c>ShopPackItem</c> entails.
/// </summary>
public class ShopPackItem
{
    /// <summary>
    /// The amount retrieved for the current <see cref="id"/>.
    /// </summary>
    private int amount;

    /// <summary>
    /// ID of the item in the pack.
    /// </summary>
    private string id = string.Empty;

    /// <summary>
    /// The type of item (weapon, enhancement, gear) that the current
    /// <see cref="id"/> is.
    /// </summary>
    private string type = string.Empty;

    /// <summary>
    /// Declare a new <c>ShopPackItem</c>.
    /// </summary>
    /// <param name="id"></param>
    /// <param name="type"></param>
    /// <param name="amount"></param>
    public ShopPackItem(string id,
                        string type,
                        int amount)
    {
        // No setters exist, so these three values are fixed for the lifetime of the item.
        this.id = id;
        this.type = type;
        this.amount = amount;
    }

    /// <summary>
    /// Getter for <see cref="id"/>.
    /// </summary>
    /// <returns></returns>
    public string GetId()
    {
        return this.id;
    }

    /// <summary>
    /// Getter for <see cref="type"/>.
    /// </summary>
    /// <returns></returns>
    public string GetItemType()
    {
        return this.type;
    }

    /// <summary>
    /// Getter for <see cref="amount"/>.
    /// </summary>
    /// <returns></returns>
    public int GetAmount()
    {
        return this.amount;
    }
}
/// <summary>
/// Humble plug-and-play indicator for main menus.
/// The idea is to use this as a child to a button, so when all
/// the buttons with this are grouped together they form a checklist.
/// </summary>
public class MainMenuIndicator : MonoBehaviour
{
    /// <summary>
    /// Empty shows neither child, On shows only Positive, and Off shows only Negative.
    /// </summary>
    private enum IndicatorState { Empty, On, Off }
    private IndicatorState state;
    private GameObject indicatorPositive;
    private GameObject indicatorNegative;

    private void Awake()
    {
        // Both children must exist directly under this object by these names. Find returns null
        // for a missing one, and reading gameObject from null throws here.
        indicatorPositive = transform.Find("Positive").gameObject;
        indicatorNegative = transform.Find("Negative").gameObject;

        // Every indicator starts with neither child showing.
        SetAsEmpty();
    }

    /// <summary>
    /// Make no selection obvious.
    /// </summary>
    public void SetAsEmpty()
    {
        state = IndicatorState.Empty;
        // The null checks let these setters run before Awake has filled the fields, in which case
        // only the state changes.
        if (indicatorPositive != null)
        {
            indicatorPositive.SetActive(false);
        }
        if (indicatorNegative != null)
        {
            indicatorNegative.SetActive(false);
        }
    }

    /// <summary>
    /// Make the selected toggle obvious.
    /// </summary>
    public void SetAsPositive()
    {
        // Exactly one child is shown at a time, so a positive mark always hides the negative one.
        state = IndicatorState.On;
        if (indicatorPositive != null)
        {
            indicatorPositive.SetActive(true);
        }
        if (indicatorNegative != null)
        {
            indicatorNegative.SetActive(false);
        }
    }

    /// <summary>
    /// Make the unselected toggle obvious.
    /// </summary>
    public void SetAsNegative()
    {
        // This mirrors SetAsPositive, with the roles of the two children swapped.
        state = IndicatorState.Off;
        if (indicatorPositive != null)
        {
            indicatorPositive.SetActive(false);
        }
        if (indicatorNegative != null)
        {
            indicatorNegative.SetActive(true);
        }
    }
}
/// <summary>
/// References for the placeholder row shown when an item pack slot is empty.
/// </summary>
public class MainMenuItemPackPlaceholder : MonoBehaviour
{
    /// <summary>
    /// Icon of the placeholder.
    /// </summary>
    public GameObject icon;

    /// <summary>
    /// Shadow of the icon.
    /// </summary>
    public GameObject iconShadow;

    /// <summary>
    /// Text to show the empty count.
    /// </summary>
    public TextMeshProUGUI labelCount;

    /// <summary>
    /// Box to show if it's an Ultra Rare amount.
    /// </summary>
    public GameObject rarityBadge_UR;

    /// <summary>
    /// Box to show if it's a Rare amount.
    /// </summary>
    public GameObject rarityBadhe_R;

    /// <summary>
    /// Box to show if it's an Uncommon amount.
    /// </summary>
    public GameObject rarityBadge_Uncommon;

    /// <summary>
    /// Box to show if it's a Legendary amount.
    /// </summary>
    public GameObject rarityBadge_Legendary;

    /// <summary>
    /// Slot background behind the icon.
    /// </summary>
    public Image backgroundImage;
}
