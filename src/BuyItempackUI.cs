/*
 * Runs a shop popup for buying an item pack. SetupItemPackContent fills it from a ShopNode, either
 * as a row of pooled item placeholders with rarity badges or as an animated cover image with
 * in-app-purchase variants. BuyItemClicked and FreeWithAdClicked check purchase rules and either
 * hand off to another popup or send a request. HandleItemPackBought turns the server reply into
 * inventory changes and a results screen. The static shopNode written during setup is read by the
 * click handlers and the reply handler, so setup must run before either button is used. Closing
 * and popups take one of two routes, through ControllerHelper.rootUI when it is set, or through
 * Hide and MainMenuLogic when it is null.
 */
using Kernys.Bson;
using Prime31.ZestKit;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static AudioManager;

/// <summary>
/// Popup menu built on BaseMenuUI. It replaces the show and hide coroutines with ZestKit scale
/// tweens that pop the panel in and out.
/// </summary>
public class BuyItempackUI : BaseMenuUI
{
	public Button buyButton;
	public Button closeButton;
	public Button adButton;
	public TextMeshProUGUI buyButtonText;
	public TextMeshProUGUI closeButtonText;
	public TextMeshProUGUI adButtonText;
	public TextMeshProUGUI itemPackDescription;
	public TextMeshProUGUI title;
	public GameObject scrollRect;
	public HorizontalLayoutGroup horizontalObject;
	public GameObject toolTipPrefab;
	public GameObject coverImageObj;
	public MaterialRequirementGridUI requirementGrid;
	public VerticalLayoutGroup descriptionGrid;
	public Image vipBadge;
	public Image limitedTimeOfferMark;
	public TextMeshProUGUI limitedTimeOfferLabel;
	public Image gemIcon;

	/// <summary>
	/// Pooled placeholders currently parented under horizontalObject, indexed by item position. An
	/// entry stays null when the pool had nothing to give, and ClearItems returns the rest to
	/// MainMenuPoolManager.
	/// </summary>
	private GameObject[] itemObjects;
	private int itemCount;
	/// <summary>
	/// Starts at zero and is set by SetupMenu or SetupForMainMenu. Showing before either has run
	/// would tween the panel to zero size.
	/// </summary>
	private Vector3 visibleScale = Vector3.zero;
	/// <summary>
	/// Last started scale tween, kept so an instant hide or a forced popup can stop it mid-flight.
	/// </summary>
	private ITween<Vector3> tween;
	/// <summary>
	/// Tooltip instantiated from toolTipPrefab only when there is no rootUI. When rootUI exists,
	/// the static ShowOverUI.Show and ShowOverUI.Hide are used instead.
	/// </summary>
	private ShowOverUI showOverUI;
	/// <summary>
	/// Blocks repeated ad requests from the moment an ad is requested until FinishedWatchingAd runs
	/// or the ad fails to start.
	/// </summary>
	private bool watchingAd = false;

	/// <summary>
	/// Close path for when ControllerHelper.rootUI is null. It lifts the main-menu black veil and
	/// hides the local tooltip before handing over to BaseMenuUI.HideMenu.
	/// </summary>
	private void Hide()
	{
		var mainMenuLogic = MainMenuLogic.GetInstance();
		if (mainMenuLogic != null)
		{
			mainMenuLogic.HideBlackVeil(false);
		}
		if (ControllerHelper.rootUI == null && showOverUI != null)
		{
			showOverUI.HideItemInfoShowOver();
		}
		base.HideMenu();
	}

	/// <summary>
	/// The instant path stops any running tween first, so a pending completion handler cannot later
	/// change the state after the panel is already at zero scale and inactive. The animated path
	/// leaves tweenState as Tweening until the handler sets Hidden. The handler's tween parameter
	/// hides the field, and its context is this instance.
	/// </summary>
	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		if (doInstant)
		{
			if (tween != null)
			{
				tween.stop();
			}
			tweenState = MenuTweenState.Hidden;
			base.transform.localScale = Vector3.zero;
			base.gameObject.SetActive(value: false);
			HideCompleted();
		}
		if (!doInstant)
		{
			Action<ITween<Vector3>> a = delegate (ITween<Vector3> tween)
			{
				// The context was set by setContext in PopupAnimation, so the handler reaches the
				// menu through the tween rather than through a captured variable.
				var newUi = (BuyItempackUI)tween.context;
				newUi.HideCompleted();
				newUi.tweenState = MenuTweenState.Hidden;
			};
			PopupAnimation(globalHiddenScaleVector3, MenuTweenState.Hidden, forced: false, a);
		}
		yield break;
	}

	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		base.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// The object is activated first because neither path can be seen or tweened while inactive.
	/// After an animated show, the ScrollRect is reset to normalizedPosition zero, which is its
	/// bottom-left corner, so a long item row starts from its left end.
	/// </summary>
	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		base.gameObject.SetActive(value: true);
		if (doInstant)
		{
			base.transform.localScale = visibleScale;
			tweenState = MenuTweenState.Visible;
			ShowCompleted();
		}
		if (!doInstant)
		{
			Action<ITween<Vector3>> a = delegate (ITween<Vector3> tween)
			{
				var newUi = (BuyItempackUI)tween.context;
				newUi.ShowCompleted();
				if (newUi.scrollRect != null)
				{
					var scroll = newUi.scrollRect.GetComponent<ScrollRect>();
					if (scroll != null)
					{
						scroll.normalizedPosition = Vector2.zero;
					}
				}
			};
			PopupAnimation(visibleScale, MenuTweenState.Visible, forced: false, a);
		}
		yield break;
	}

	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}

	/// <summary>
	/// A forced call jumps straight to the target scale and state and stops any running tween, and
	/// no completion handler runs. A non-forced call marks the state as Tweening and leaves the
	/// final state to doAfterTween. Every caller in this file passes forced false.
	/// </summary>
	private void PopupAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
	{
		if (forced)
		{
			tweenState = newState;
			if (tween != null)
			{
				tween.stop();
			}
			base.transform.localScale = newLocalScale;
		}
		else
		{
			tweenState = MenuTweenState.Tweening;
			// Recycling is turned off, so the instance stored in tween is not returned to
			// ZestKit's pool and reused after it completes.
			tween = base.transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setRecycleTween(recycleTween: false)
				.setCompletionHandler(doAfterTween);
			// For any newState other than the enum's zero member, the tween starts from
			// Vector3.zero instead of the current scale, which gives the pop-in look.
			if (newState != 0)
			{
				tween.setFrom(Vector3.zero);
			}
			tween.start();
		}
	}

	/// <summary>
	/// Behaves like the Cancel button: the remembered shop position is cleared, then the popup
	/// closes.
	/// </summary>
	public override void HardwareBackButtonPressed()
	{
		var shopLogic = MainMenuShopLogic.GetInstance();
		if (shopLogic != null)
		{
			shopLogic.ClearLastShopPosition();
		}
		DoClose();
	}

	/// <summary>
	/// Each call adds listeners rather than replacing them, so a second call would make one click
	/// run BuyItemClicked twice.
	/// </summary>
	protected override void SetupMenu(int width, int height)
	{
		this.buyButton.onClick.AddListener(() => this.BuyItemClicked());

		this.closeButton.onClick.AddListener(delegate
		{
			var mainMenuShopLogic = MainMenuShopLogic.GetInstance();
			if (mainMenuShopLogic != null)
			{
				mainMenuShopLogic.ClearLastShopPosition();
			}
			DoClose();
		});
		// Default visible scale; SetupForMainMenu may overwrite it.
		visibleScale = Vector3.one * BaseMenuUI.globalScaleFactor;
	}

	/// <summary>
	/// Plays the click sound, then closes through rootUI, also hiding the shared static tooltip, or
	/// through Hide. It finally strips every scroll listener, including OnScrollMove added by item
	/// clicks, so the next opening starts without one.
	/// </summary>
	private void DoClose()
	{
		ControllerHelper.audioManager.PlayButtonClick();
		if (ControllerHelper.rootUI != null)
		{
			ShowOverUI.Hide();
			ControllerHelper.rootUI.OnOrOffMenu(typeof(BuyItempackUI));
		}
		else
		{
			Hide();
		}
		// scrollRect must carry a ScrollRect component here, or the next line throws.
		var scroll = this.scrollRect.GetComponent<ScrollRect>();
		scroll.onValueChanged.RemoveAllListeners();
	}

	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}

	public override int GetBlackVeilLayer()
	{
		return 1;
	}

	public override void DoVisualRefresh()
	{
		base.DoVisualRefresh();
	}

	/// <summary>
	/// On small screens each axis takes the smaller of 1.3 and 1/globalScaleFactor. For example, a
	/// factor of 0.5 gives min(1.3, 2) = 1.3, and a factor of 1 gives min(1.3, 1) = 1. Other
	/// screens use plain scale 1. The popup stays inactive until it is shown.
	/// </summary>
	public void SetupForMainMenu()
	{
		if (IsSmallScreen())
		{
			visibleScale = Vector3.Min(Vector3.one * 1.3f, Vector3.one / BaseMenuUI.globalScaleFactor);
		}
		else
		{
			float scale = 1.0f;
			visibleScale = new Vector3(scale, scale, 1);
		}
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Static, so every instance shares it. The buy, ad and reply handlers all read whichever node
	/// was set last.
	/// </summary>
	public static ShopNode shopNode = null;

	/// <summary>
	/// Resets the popup to a default gem-price layout, then builds either the item row or the cover
	/// image. The cover branch can override the texts for in-app-purchase packs. items and
	/// _shopNode must be non-null, and itemsCountData is not read.
	/// </summary>
	public void SetupItemPackContent(List<PlayerData.InventoryKey> items = null, List<byte> itemsCountData = null, ShopNode _shopNode = null)
	{
		shopNode = _shopNode;
		// Old placeholders are returned before itemObjects is reallocated; otherwise they would
		// stay parented under horizontalObject.
		this.ClearItems();
		itemCount = items.Count;
		itemObjects = new GameObject[itemCount];
		// Rarities are matched to items by position. The list may be null or shorter than items,
		// and uncovered items get no badge.
		List<ItemRollValuation> rarityList = shopNode.GetBucket1PackRarityList();
		coverImageObj.SetActive(false);
		scrollRect.SetActive(true);

		buyButtonText.text = TextManager.SeparateThousandsWithSpaces(shopNode.GetPrice());
		gemIcon.gameObject.SetActive(true);

		closeButtonText.text = "Cancel";
		title.text = "Buy " + shopNode.GetName();
		itemPackDescription.text = shopNode.GetDescription();

		limitedTimeOfferMark.gameObject.SetActive(false);
		limitedTimeOfferLabel.gameObject.SetActive(false);
		vipBadge.gameObject.SetActive(false);

		// Clearing first means the ad handler is attached at most once per setup, and not at all
		// when the daily limit is reached.
		adButton.onClick.RemoveAllListeners();
		ItemPacks.ItemPack itemPack = ItemPacks.GetItemPack(shopNode.GetProductID());
		if (itemPack.adSupportType == ItemPacks.AdSupportType.FREE_WITH_AD)
		{
			OutgoingMessages.UpdateFreeItemPackAdTimer();
			adButton.gameObject.SetActive(true);
			// At the limit the Button component is disabled so clicks do nothing, and the text
			// shows the time remaining until nextDailyAdsRefreshTime.
			if (StaticPlayer.playerData.dailyAdsWatched >= ConfigData.maxDailyAds)
			{
				adButton.enabled = false;
				adButton.image.sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.InactiveButton);
				TimeSpan waitTime = StaticPlayer.playerData.nextDailyAdsRefreshTime - JalvovikTime.Get();
				adButtonText.text = "Available: " + Functions.GetStringFromTimeSpan(waitTime, 2);
			}
			else
			{
				adButton.enabled = true;
				adButton.image.sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.AcceptButton);
				adButton.onClick.AddListener(FreeWithAdClicked);
				adButtonText.text = TextManager.GetText("Free with ad!");
			}
		}
		else
		{
			adButton.gameObject.SetActive(false);
		}

		// Only a pack of exactly one blueprint shows the material requirement grid. The grid's
		// parent container is toggled, not the grid itself.
		if (items.Count == 1 && items[0].itemType == PlayerData.InventoryItemType.Blueprint)
		{
			requirementGrid.transform.parent.gameObject.SetActive(true);
			requirementGrid.UpdateInfo(Blueprints.GetBlueprint(items[0].blockType));
		}
		else
		{
			requirementGrid.transform.parent.gameObject.SetActive(false);
		}

		// The local tooltip is created once per instance and reused by later setups.
		if (ControllerHelper.rootUI == null && showOverUI == null)
		{
			showOverUI = GameObject.Instantiate(toolTipPrefab, this.transform).GetComponent<ShowOverUI>();
			showOverUI.gameObject.SetActive(value: false);

			int blockInventorySizeInPixels = BaseMenuUI.GetDefaultSizeOfSlotInPixels(Screen.height);

			showOverUI.SetupItemInfoShowOver(blockInventorySizeInPixels, 1f);
		}

		// An empty cover image string selects the item row layout; any other value selects the
		// cover image layout.
		if (shopNode.GetCoverImageString().CompareTo(string.Empty) == 0)
		{
			descriptionGrid.padding.top = 0;
			for (int i = 0; i < itemCount; i++)
			{
				// The pool may return null. That slot is then skipped and itemObjects[i] stays
				// null, which ClearItems tolerates.
				GameObject placeholder = MainMenuPoolManager.GetItemPackPlaceholder();
				if (placeholder != null)
				{
					MainMenuItemPackPlaceholder mmipp = placeholder.GetComponent<MainMenuItemPackPlaceholder>();
					placeholder.transform.SetParent(horizontalObject.transform);
					placeholder.transform.localScale = Vector3.one;
					placeholder.transform.localPosition = Vector3.zero;
					Image icon = mmipp.icon.GetComponent<Image>();
					Image shadowIcon = mmipp.iconShadow.GetComponent<Image>();

					// All four badges are reset because pooled placeholders may still show one
					// from earlier use. At most one is then switched on, and any other valuation
					// shows none.
					mmipp.rarityBadhe_R.gameObject.SetActive(false);
					mmipp.rarityBadge_UR.gameObject.SetActive(false);
					mmipp.rarityBadge_Legendary.SetActive(false);
					mmipp.rarityBadge_Uncommon.SetActive(false);
					if (rarityList != null && i < rarityList.Count)
					{
						if (rarityList[i] == ItemRollValuation.Rare)
						{
							mmipp.rarityBadhe_R.gameObject.SetActive(true);
						}
						else if (rarityList[i] == ItemRollValuation.UltraRare)
						{
							mmipp.rarityBadge_UR.gameObject.SetActive(true);
						}
						else if (rarityList[i] == ItemRollValuation.Uncommon)
						{
							mmipp.rarityBadge_Uncommon.SetActive(true);
						}
						else if (rarityList[i] == ItemRollValuation.Legendary)
						{
							mmipp.rarityBadge_Legendary.SetActive(true);
						}
					}

					// Rebuilds the key from its block type and item type through the int encoding,
					// and the icon, background and tooltip all use this key.
					PlayerData.InventoryKey inventoryKey = PlayerData.InventoryKey.IntToInventoryKey(PlayerData.InventoryKey.BlockTypeAndInventoryItemTypeToInt(items[i].blockType, items[i].itemType));

					Sprite background = ControllerHelper.uiSpriteStorage.GetInventoryButtonSpriteBasedOnBlockUsageType(inventoryKey);
					mmipp.backgroundImage.sprite = background;

					icon.sprite = ControllerHelper.genericStorage.GetSpriteForUI(inventoryKey, BlockDirection.None);
					icon.SetNativeSize();
					// Each icon is scaled by 5 after SetNativeSize, so it is drawn at five times
					// the sprite's native pixel size, and the shadow matches it.
					icon.transform.localScale = Vector3.one * 5;
					shadowIcon.sprite = icon.sprite;
					shadowIcon.SetNativeSize();
					shadowIcon.transform.localScale = Vector3.one * 5;

					Functions.SetImageHSL(items[i].itemType, items[i].blockType, icon);
					Button b = placeholder.GetComponent<Button>();
					// Pooled buttons may still hold listeners from earlier packs. placeholder and
					// inventoryKey are declared inside the loop, so each closure shows the tooltip
					// for its own item.
					b.onClick.RemoveAllListeners();
					b.onClick.AddListener(delegate
					{
						if (showOverUI != null)
						{
							ShowOverUI.Show(placeholder.transform.position, inventoryKey);
						}
						else
						{
							ShowOverUI.Show(placeholder.transform.position, inventoryKey);
						}
						// Once a tooltip is open, scrolling hides it. RemoveAllListeners keeps
						// repeated item clicks from stacking OnScrollMove.
						ScrollRect scroll = scrollRect.GetComponent<ScrollRect>();
						scroll.onValueChanged.RemoveAllListeners();
						scroll.onValueChanged.AddListener(OnScrollMove);
					});

					// Amounts are not shown in this preview, so the count label is blanked.
					mmipp.labelCount.text = string.Empty;

					itemObjects[i] = placeholder;
				}
			}
			// With four or fewer children, the fitter is switched off and the row is stretched to
			// its parent's width and centred, so three items sit in the middle. With five or more,
			// the row grows to its preferred width and aligns left, so six items can be scrolled.
			if (horizontalObject != null)
			{
				if (horizontalObject.transform.childCount <= 4)
				{
					horizontalObject.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
					RectTransform r = horizontalObject.GetComponent<RectTransform>();
					Vector2 v = r.sizeDelta;
					v.x = horizontalObject.transform.parent.GetComponent<RectTransform>().sizeDelta.x;
					r.sizeDelta = v;
					horizontalObject.childAlignment = TextAnchor.MiddleCenter;
				}
				else
				{
					horizontalObject.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
					horizontalObject.childAlignment = TextAnchor.MiddleLeft;
				}
			}
		}
		else if (coverImageObj != null)
		{
			// The cover layout pushes the description down 79 units and hides the item row.
			descriptionGrid.padding.top = 79;
			scrollRect.SetActive(false);
			Image image = coverImageObj.GetComponent<Image>();
			coverImageObj.SetActive(true);
			// The animation component is added only the first time and reused on later setups.
			MainMenuShopLogic.StoreImageAnimation itemImageAnim = base.gameObject.GetComponent<MainMenuShopLogic.StoreImageAnimation>();
			if (itemImageAnim == null)
			{
				itemImageAnim = base.gameObject.AddComponent<MainMenuShopLogic.StoreImageAnimation>();
			}
			itemImageAnim.SetConf(MainMenuShopLogic.GetInstance().FindLocalSprite(shopNode.GetCoverImageString()));
			itemImageAnim.useStretch = false;
			itemImageAnim.SetTargetImage(image);
			itemImageAnim.Init();
			// In-app-purchase nodes are priced in money, so the gem icon is hidden. The VIP check
			// relies on the iapId values from VipTime24hPack to VipTime1yearPack forming a
			// contiguous range.
			if (_shopNode.isIAP())
			{
				gemIcon.gameObject.SetActive(false);
				var iapItem = IapItems.GetIAPFromCategory("VIP Packs", _shopNode.GetProductID());
				if (iapItem.id >= iapId.VipTime24hPack && iapItem.id <= iapId.VipTime1yearPack)
				{
					MainMenuShopLogic.StoreImageAnimation itemIconAnim = base.GetComponent<MainMenuShopLogic.StoreImageAnimation>();
					if (itemIconAnim == null)
					{
						itemIconAnim = base.gameObject.AddComponent<MainMenuShopLogic.StoreImageAnimation>();
					}
					MainMenuShopLogic instance = MainMenuShopLogic.GetInstance();
					if (instance != null)
					{
						itemIconAnim.SetConf(instance.FindLocalSprite(shopNode.GetProductID() + ".animated"));
					}
					itemIconAnim.SetTargetImage(vipBadge);
					vipBadge.gameObject.SetActive(true);
					itemIconAnim.useStretch = false;
					itemIconAnim.Init();
					// VIP packs replace the gem-based texts with the localized store price, the
					// in-app-purchase description and a Back button.
					title.text = shopNode.GetName();
					itemPackDescription.text = TextManager.GetIAPDescription(shopNode.GetProductID());
					closeButtonText.text = TextManager.GetText("Back");
					buyButtonText.text = shopNode.GetLocalizedPrice();
				}
				else
				{
					iapItem = IapItems.GetIAPFromCategory("GemsAndVIP", _shopNode.GetProductID());
					// Only StarterPack gets the countdown and in-app-purchase texts. Other items
					// in this category keep the default texts, with the gem icon still hidden.
					if (iapItem.id == iapId.StarterPack)
					{
						limitedTimeOfferMark.gameObject.SetActive(true);
						limitedTimeOfferLabel.gameObject.SetActive(true);
						TimeSpan limitedTimeLeft = StaticPlayer.playerData.GetTimeLeftForLimitedOffer(LimitedOfferType.StarterPack);
						// The TextMeshPro rich-text tags make the heading smaller and set the line
						// height before the remaining time.
						limitedTimeOfferLabel.text = "<size=28>TIME LEFT:</size><line-height=40>\n" + TextManager.ParseTimespan(limitedTimeLeft, 2);
						title.text = shopNode.GetName();
						itemPackDescription.text = TextManager.GetIAPDescription(shopNode.GetProductID());
						closeButtonText.text = TextManager.GetText("Back");
						buyButtonText.text = shopNode.GetLocalizedPrice();
					}
				}
			}
		}
	}

	/// <summary>
	/// Hides the tooltip of whichever mode is active: the local instance without rootUI, the static
	/// one with it.
	/// </summary>
	private void OnScrollMove(Vector2 v)
	{
		if (ControllerHelper.rootUI == null)
		{
			if (showOverUI != null)
			{
				showOverUI.HideItemInfoShowOver();
			}
		}
		else
		{
			ShowOverUI.Hide();
		}
	}

	/// <summary>
	/// Guard order matters: the input check and the watchingAd flag come first, then the inventory
	/// fit check. A pack needing more slots than are free, for example 3 needed with 2 free, or any
	/// fit result other than FITS, opens the space window. watchingAd is set before the ad request.
	/// If ShowRewardedAd returns false, the popup and veil are hidden, an error is shown and the
	/// flag is released.
	/// </summary>
	public void FreeWithAdClicked()
	{
		if (!ShouldWeHandleButtonPress() || watchingAd)
		{
			return;
		}
		ControllerHelper.audioManager.PlayButtonClick();

		string itemPackId = shopNode.GetProductID();
		int slotsCount;
		PlayerData.InventoryKey firstEmptySlotKey;
		var fitResult = ItemPacks.CouldPackFitToInventory(itemPackId, StaticPlayer.playerData, out slotsCount, out firstEmptySlotKey, ItemPacks.AdSupportType.NONE);
		if ((slotsCount > 0 && slotsCount > StaticPlayer.playerData.GetCurrentFreeSlotsCount()) || fitResult != ItemPackFitResult.FITS)
		{
			MainMenuShopLogic mainMenu = MainMenuShopLogic.GetInstance();
			mainMenu.ShowNotEnoughInventorySpaceWindow(slotsCount, shopNode);
			return;
		}
		watchingAd = true;
		if (StaticPlayer.playerData.dailyAdsWatched < ConfigData.maxDailyAds)
		{
			if (!UnityAdsManager.Instance.ShowRewardedAd(UnityAdsManager.AdType.FREE_ITEMPACK))
			{
				var logic = MainMenuLogic.GetInstance();
				if (logic != null)
				{
					Hide();
					logic.HideBlackVeil(true);
				}
				DeltaDNAHelper.Instance.ShowAdErrorMessage(1);
				watchingAd = false;
			}
		}
	}

	/// <summary>
	/// Called when the ad flow ends, to allow another ad request.
	/// </summary>
	internal void FinishedWatchingAd()
	{
		watchingAd = false;
	}

	/// <summary>
	/// Runs before the reply is processed, so the check is against the count before this ad. With a
	/// limit of 5, a count of 4 hides the button. The reply then goes through the normal purchase
	/// handler, and the ad timer is refreshed.
	/// </summary>
	public void HandleFreeWithAdWatched(BSONObject currentMessage)
	{
		if (StaticPlayer.playerData.dailyAdsWatched == ConfigData.maxDailyAds - 1)
		{
			adButton.gameObject.SetActive(false);
		}
		HandleItemPackBought(currentMessage);
		OutgoingMessages.UpdateFreeItemPackAdTimer();
	}

	/// <summary>
	/// Checks run in order: in-app-purchase handoffs for VIP packs and StarterPack, then one-time,
	/// VIP-only, platform-only, gem balance and inventory space. Each blocking case shows a popup,
	/// through BluePopupUI swapped in by rootUI, or through MainMenuLogic popups whose buttons also
	/// hide this menu.
	/// </summary>
	public void BuyItemClicked()
	{
		if (!ShouldWeHandleButtonPress())
			return;

		ControllerHelper.audioManager.PlayButtonClick();
		if (shopNode != null)
		{
			if (shopNode.isIAP())
			{
				MainMenuShopLogic msl = MainMenuShopLogic.GetInstance();
				if (msl != null)
				{
					// In-app-purchase nodes that are neither a VIP pack nor StarterPack fall
					// through to the gem checks below.
					var iapItem = IapItems.GetIAPFromCategory("VIP Packs", shopNode.GetProductID());
					if (iapItem.id >= iapId.VipTime24hPack && iapItem.id <= iapId.VipTime1yearPack)
					{
						this.DoClose();
						msl.BuyVIPPack();
						msl.ClearLastShopPosition();
						return;
					}
					else
					{
						iapItem = IapItems.GetIAPFromCategory("GemsAndVIP", shopNode.GetProductID());
						if (iapItem.id == iapId.StarterPack)
						{
							this.DoClose();
							// StarterPack asks the server whether the offer can still be bought
							// instead of buying directly.
							if (StaticPlayer.playerData.IsLimitedTimeOfferAvailable(LimitedOfferType.StarterPack))
							{
								OutgoingMessages.SendCanBuyLimitedTimeOffer(LimitedOfferType.StarterPack);
							}
							else
							{
								msl.ShowAlreadyBoughtPopup();
								msl.ClearLastShopPosition();
							}
							return;
						}
					}
				}
			}
			if (shopNode.IsOneTimeOnly() && StaticPlayer.playerData.HasPlayerAlreadyBoughtOneTimeItem(shopNode.GetProductID()))
			{
				if (ControllerHelper.rootUI != null)
				{
					BluePopupUI.SetPopupValue(PopupMode.JustClose, "Already bought", "This item can only be bought once.", "Ok", "Cancel", delegate
					{
						ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
					}, delegate
					{
						ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
					});
					ControllerHelper.rootUI.SwapToMenu(typeof(BuyItempackUI), typeof(BluePopupUI));
				}
				else
				{
					MainMenuLogic.GetInstance().ShowGeneralPopup(null, "Already bought", "This item can only be bought once.", "Ok", "Cancel", PopupMode.JustClose, delegate
					{
						MainMenuLogic.GetInstance().RemoveAllPopups();
						Hide();
					}, delegate
					{
						MainMenuLogic.GetInstance().RemoveAllPopups();
						Hide();
					});
				}
			}
			else if (shopNode.IsVIPOnly() && !StaticPlayer.playerData.IsPlayerCurrentlyVIP())
			{
				// Choosing Ok opens an in-app purchase category through LoadInAppPurchaseCategory;
				// Cancel only closes the popup.
				if (ControllerHelper.rootUI != null)
				{
					BluePopupUI.SetPopupValue(PopupMode.OkAndCancel, "VIP Only!", "This Itempack is VIP only, do you want to be a VIP? You can buy Vip Time from the shop", "Ok", "Cancel", delegate
					{
						ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
						MainMenuShopLogic.GetInstance().LoadInAppPurchaseCategory(shopNode.GetId(), 2);
					}, delegate
					{
						ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
					});
					ControllerHelper.rootUI.SwapToMenu(typeof(BuyItempackUI), typeof(BluePopupUI));
				}
				else
				{
					MainMenuLogic.GetInstance().ShowGeneralPopup(null, "VIP Only!", "This Itempack is VIP only, do you want to be a VIP? You can buy Vip Time from the shop", "Ok", "Cancel", PopupMode.OkAndCancel, delegate
					{
						MainMenuLogic.GetInstance().RemoveAllPopups();
						Hide();
						MainMenuShopLogic.GetInstance().LoadInAppPurchaseCategory(shopNode.GetId(), 2);
					}, delegate
					{
						MainMenuLogic.GetInstance().RemoveAllPopups();
						Hide();
					});
				}
			}
			else if (!shopNode.IsVIPOnly() && shopNode.IsSteamOnly())
			{
				// VIP-only nodes never reach this check, so a VIP-only pack bought by a current
				// VIP skips the platform restriction.
				if (ControllerHelper.rootUI != null)
				{
					BluePopupUI.SetPopupValue(PopupMode.JustClose, "Steam only!", "This item is only available through Steam.", "Ok", "Cancel", delegate
					{
						ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
					}, delegate
					{
						ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
					});
					ControllerHelper.rootUI.SwapToMenu(typeof(BuyItempackUI), typeof(BluePopupUI));
				}
				else
				{
					MainMenuLogic.GetInstance().ShowGeneralPopup(null, "Steam only!", "This item is only available through Steam.", "Ok", "Cancel", PopupMode.JustClose, delegate
					{
						MainMenuLogic.GetInstance().RemoveAllPopups();
						this.HideMenu();
					}, delegate
					{
						MainMenuLogic.GetInstance().RemoveAllPopups();
						this.HideMenu();
					});
				}
			}
			else if (StaticPlayer.playerData.GetGemAmount() >= shopNode.GetPrice())
			{
				// Gems are only compared here; they are deducted after the server confirms, in
				// HandleItemPackBought.
				int slotsCount;
				PlayerData.InventoryKey firstEmptySlotKey;
				var fitResult = ItemPacks.CouldPackFitToInventory(shopNode.GetProductID(), StaticPlayer.playerData, out slotsCount, out firstEmptySlotKey, ItemPacks.AdSupportType.NONE);
				if (fitResult == ItemPackFitResult.FITS)
				{
					// Even when the pack fits, it must also fit into existing stacks. Otherwise
					// the stack-full window is shown with the firstEmptySlotKey from this call.
					if (ItemPacks.DoesItemPackFitInExistingStacks(shopNode.GetProductID(), out firstEmptySlotKey))
					{
						if (ControllerHelper.rootUI != null)
						{
							ControllerHelper.rootUI.OnOrOffMenu(typeof(BuyItempackUI));
						}
						// The loading screen stays up until HandleItemPackBought hides it.
						LoadingScreenController.ShowLoading("Requesting Pack contents");
						RequestItemPack();
					}
					else
					{
						MainMenuShopLogic mainMenu = MainMenuShopLogic.GetInstance();
						if (mainMenu != null)
						{
							mainMenu.ShowNotEnoughInventorySpaceStackFullWindow(shopNode, firstEmptySlotKey);
						}
						if (ControllerHelper.rootUI != null)
						{
							ControllerHelper.rootUI.OnOrOffMenu(typeof(BuyItempackUI));
						}
						else
						{
							Hide();
						}
					}
				}
				else
				{
					MainMenuShopLogic mainMenu = MainMenuShopLogic.GetInstance();
					if (mainMenu != null)
					{
						mainMenu.ShowNotEnoughInventorySpaceWindow(slotsCount, shopNode);
					}
					if (ControllerHelper.rootUI != null)
					{
						ControllerHelper.rootUI.OnOrOffMenu(typeof(BuyItempackUI));
					}
					else
					{
						Hide();
					}
				}
			}
			else // Not enough gems
			{
				// The gem popup's texts are set before it is shown.
				MainMenuShopLogic mainMenu = MainMenuShopLogic.GetInstance();
				if (mainMenu != null)
				{
					PopupBuyMoreGems.SetupInformation("Not Enough Gems!", "You don't have enough Gems to buy this Pack.", string.Empty, "Get more!", null);
					MainMenuShopLogic.GetInstance().ShowNotEnoughGemsPopup(shopNode);
				}
				if (ControllerHelper.rootUI != null)
				{
					ControllerHelper.rootUI.OnOrOffMenu(typeof(BuyItempackUI));
				}
				else
				{
					Hide();
				}
			}
		}
	}

	/// <summary>
	/// Subscribes after sending the request. The handler unsubscribes itself on every reply, so
	/// each request holds exactly one subscription.
	/// </summary>
	private void RequestItemPack()
	{
		if (shopNode != null)
		{
			OutgoingMessages.BuyItemPack(shopNode.GetProductID());
			ControllerHelper.networkClient.actionOnItemPackBought += HandleItemPackBought;
		}
	}

	/// <summary>
	/// Rebuilds the drops from the pack definition plus the server's roll indices: sure drops
	/// first, then bucket 1, then bucket 2. For example, bucket 1 rolls [2, 0] add randomDrops[2]
	/// and randomDrops[0] with their amounts. Rarities are recorded for bucket 1 only.
	/// </summary>
	private void HandleItemPackBought(BSONObject message)
	{
		LoadingScreenController.HideLoading();
		if (message.ContainsKey(NetStrings.Success))
		{
			ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PurchaseSuccess);
			List<PlayerData.InventoryKey> drops = new List<PlayerData.InventoryKey>();
			List<byte> counts = new List<byte>();
			List<ItemRollValuation> rarityList = new List<ItemRollValuation>();
			if (message.ContainsKey(NetStrings.ItemPackId))
			{
				string itemPackId = (string)message[NetStrings.ItemPackId];
				ItemPacks.ItemPack itemPack = ItemPacks.GetItemPack(itemPackId);
				if (message.ContainsKey(NetStrings.ItemPackRolls))
				{
					if (itemPack.sureDrops.Length > 0)
					{
						drops.AddRange(itemPack.sureDrops);
						counts.AddRange(itemPack.sureDropAmounts);
					}
					// The roll values must arrive as List<int>, or these casts throw.
					List<int> bucket1Channels = (List<int>)message[NetStrings.ItemPackRolls];
					if (itemPack.randomDropsBucket1.Length > 0)
					{
						var randomDrops = ItemPacks.GetRandomDropsOfBucket1(itemPackId);
						for (int i = 0; i < bucket1Channels.Count; i++)
						{
							drops.Add(randomDrops[bucket1Channels[i]]);
							counts.Add(itemPack.randomDropAmountsBucket1[bucket1Channels[i]]);
							rarityList.Add(itemPack.randomDropValuationsBucket1[bucket1Channels[i]]);
						}
					}
					if (message.ContainsKey(NetStrings.ItemPackRolls2))
					{
						List<int> bucket2Channels = (List<int>)message[NetStrings.ItemPackRolls2];
						if (bucket2Channels.Count > 0)
						{
							var randomDrops2 = ItemPacks.GetRandomDropsOfBucket2(itemPackId);
							for (int i = 0; i < bucket2Channels.Count; i++)
							{
								drops.Add(randomDrops2[bucket2Channels[i]]);
								counts.Add(itemPack.randomDropAmountsBucket2[bucket2Channels[i]]);
							}
						}
					}
				}
				List<string> itemNames = new List<string>();
				List<int> itemQuantities = new List<int>();
				if (StaticPlayer.playerData != null)
				{
					for (int i = 0; i < drops.Count; i++)
					{
						short howManySlotCanPlayerPick = StaticPlayer.playerData.HowMuchCanPlayerPick(drops[i]);
						// The amount added is capped by what the player can pick up. For example,
						// a count of 10 with room for 6 adds 6, and 6 is also reported to
						// analytics. Seeds get no data class.
						short amount = (short)Mathf.Min(howManySlotCanPlayerPick, counts[i]);
						StaticPlayer.playerData.AddItemToInventory(drops[i], amount, (drops[i].itemType != PlayerData.InventoryItemType.Seed) ? InventoryDataFactory.SpawnDataClassForEnum(drops[i].blockType) : null);

						itemNames.Add(drops[i].ToString());
						itemQuantities.Add((int)amount);

						// Items whose block type needs a data class request their inventory data
						// from the server.
						if (drops[i].itemType != PlayerData.InventoryItemType.Seed && InventoryDataFactory.DoesEnumNeedDataClass(drops[i].blockType))
						{
							OutgoingMessages.SendGetInventoryDataMessage(drops[i]);
						}
						if (itemPack.isOneTimeOnly)
						{
							StaticPlayer.playerData.AddAlreadyBoughtOneTimeItem(itemPack.id);
						}
					}
				}

				// shopNodeToUse used for itempack results
				ShopNode shopNodeToUse = new ShopNode(ShopNode.ShopNodeType.OneTime, default(DateTime));
				shopNodeToUse.SetID(9999);
				shopNodeToUse.SetPrice(itemPack.priceInGems);
				shopNodeToUse.SetProductID(itemPackId);
				shopNodeToUse.AddPackItems(drops.ToArray());
				shopNodeToUse.SetItemPackCount(counts);
				shopNodeToUse.AddBucket1PackRarityList(rarityList.ToArray());

				// The gem charge uses the static shopNode's price, not the pack's priceInGems
				// copied into the result node. The results screen's flag is true when the pack has
				// sure drops.
				MainMenuShopLogic mainMenu = MainMenuShopLogic.GetInstance();
				mainMenu.RemoveMoney((int)shopNode.GetPrice());
				mainMenu.FillInventorySlots(shopNode.GetInventoryCapacity());
				DeltaDNAHelper.Instance.RecordItemPackPayment(TextManager.GetItemPackTitle(itemPackId), itemNames.ToArray(), itemQuantities.ToArray(), (int)shopNode.GetPrice());
				mainMenu.ShowItemPackSelection(shopNodeToUse, itemPack.sureDropAmounts.Length > 0 ? true : false);
				LoadingScreenController.HideLoading();
				if (AccountInfoLabel.Instance != null)
				{
					AccountInfoLabel.Instance.SetInfo(0);
				}
			}
			// Achievement evaluation is requested only with a rootUI, and only while the recorded
			// amount is below the current slot count.
			if (ControllerHelper.rootUI != null)
			{
				int totalCapacity = StaticPlayer.playerData.GetCurrentSlotsCount();
				if (StaticPlayer.playerData.achievementState.GetAchievementAmount(PlayerData.Achievement.Fashionista) < totalCapacity)
				{
					OutgoingMessages.SendEvaluateAchievementState(PlayerData.Achievement.Fashionista);
				}
			}
		}
		else if (message.ContainsKey(NetStrings.ErrorReason))
		{
			// InventoryFULL reads the number of slots needed from the message and shows the space
			// window. NotAvailable shows a general message. Any other reason shows nothing.
			string errorMessage = (string)message[NetStrings.ErrorReason];
			if (errorMessage.CompareTo(NetStrings.InventoryFULL) == 0)
			{
				int howManySlotsNeeds = (int)message[NetStrings.Count];
				var mainMenu = MainMenuShopLogic.GetInstance();
				mainMenu.ShowNotEnoughInventorySpaceWindow(howManySlotsNeeds, shopNode);
			}
			else if (errorMessage.CompareTo(NetStrings.NotAvailable) == 0)
			{
				var mainMenu = MainMenuShopLogic.GetInstance();
				mainMenu.ShowGeneralMessage("Itempack Error", "Sorry the item pack is not available anymore.", null);
			}
		}

		// Unsubscribes on every reply, whether it succeeded or failed, so the next RequestItemPack
		// starts from a single subscription.
		ControllerHelper.networkClient.actionOnItemPackBought -= HandleItemPackBought;

		// Without rootUI the popup closes itself here. With rootUI, BuyItemClicked already toggled
		// it off before sending the request.
		if (ControllerHelper.rootUI == null)
		{
			DoClose();
		}
	}

	/// <summary>
	/// Each placeholder is detached before being returned to the pool, so it no longer sits in the
	/// row. The array is dropped and the row moved back to its origin, so new content starts
	/// unscrolled.
	/// </summary>
	public void ClearItems()
	{
		if (itemObjects != null && itemObjects.Length > 0)
		{
			for (int i = 0; i < itemObjects.Length; i++)
			{
				if (itemObjects[i] != null)
				{
					itemObjects[i].transform.SetParent(null);
					MainMenuPoolManager.ReturnItemPackPlaceholder(itemObjects[i]);
				}
			}
			itemObjects = null;
		}
		if (horizontalObject != null)
		{
			horizontalObject.GetComponent<RectTransform>().transform.localPosition = Vector3.zero;
		}
	}
}
