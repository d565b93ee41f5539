/*
 * Shows the window that reveals an item pack's contents as a grid of pooled item buttons and
 * offers rebuy, watch-an-ad-for-extra-items and close actions. Content arrives through
 * SetupItemPackContent (shop node plus item keys and amounts), SetupItemPackContentForPresent (one
 * collectable) or HandleExtraItems. HandleExtraItems turns a server message of roll indices into
 * item keys, adds them to the local inventory and then calls SetupItemPackContent. The
 * targetItemPack, shopNode and OpenItemPackAutomatic fields set during setup steer later presses:
 * ReBuy and PlayTheAd check free inventory slots against the pack, and the button group appears
 * once every box is tapped, or straight away for automatic packs. One scale tween grows and
 * shrinks the whole window, while a second scales only the content area so new items can pop in
 * without closing it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Kernys.Bson;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class OpenItemPackUI : BaseMenuUI
{
	/// <summary>
	/// Label format for the rebuy button; {0} receives shopNode.GetPrice(), so a price of 500 reads
	/// "New for 500".
	/// </summary>
	const string defaultRebuyText = "New for {0}";
	const int rebuyPriceLimit = 10000;
	/// <summary>
	/// Holds the first three item buttons; lowerList holds the fourth onward when a pack has more
	/// than three.
	/// </summary>
	public HorizontalLayoutGroup upperList;
	
	public HorizontalLayoutGroup lowerList;

	
	/// <summary>
	/// Container for the close, rebuy and ad buttons; DoClose acts only while it is active, so it
	/// also gates closing until the items are revealed.
	/// </summary>
	public GameObject buttonGroup;
	
	public Button closeButton;
	
	public Button rebuyButton;
	
	public TMPro.TextMeshProUGUI rebuyButtonLabel;
	
	public Button adButton;

	
	public RectTransform content;

	public RectTransform backgroundRect;

	public RectTransform bgStarsRect;
	
	public MainMenuBackgroundClouds clouds;
	
	public TMPro.TextMeshProUGUI headerLabel;

	/// <summary>
	/// Box count from the latest setup; it picks the one- or two-row layout and is compared with
	/// openedRandomItems.Count to detect that all boxes are open.
	/// </summary>
	private int itemCount;
	
	/// <summary>
	/// Pooled buttons currently parented under the two lists, indexed like the items list;
	/// ClearItems hands them back to the pool.
	/// </summary>
	private GameObject[] itemObjects;
	
	/// <summary>
	/// String indices of boxes already tapped, recreated on each setup so each box counts once.
	/// </summary>
	private List<string> openedRandomItems = new List<string>();
	
	/// <summary>
	/// Scale tween for the whole window; contentTween below drives only the content rect.
	/// </summary>
	ITween<Vector3> tween;
	
	ITween<Vector3> contentTween;
	
	/// <summary>
	/// True when the pack has sure drops: items are shown already revealed and the buttons appear
	/// without tapping. The present path always sets it false.
	/// </summary>
	private bool OpenItemPackAutomatic;
	
	/// <summary>
	/// Set only when content does not come from an ad; ReBuy and PlayTheAd read its drop counts to
	/// check free slots.
	/// </summary>
	private ItemPacks.ItemPack targetItemPack;
	
	private ShopNode shopNode;

	/// <summary>
	/// Target scale of the shown state: Vector3.one from SetupForMainMenu, Vector3.one times
	/// globalScaleFactor from SetupMenu.
	/// </summary>
	private Vector3 visibleScale = Vector3.one;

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
	/// Puts the window in its hidden state at unit scale: inactive, with root scale zero so the
	/// show tween grows it from nothing. Unlike SetupMenu it adds no close listener.
	/// </summary>
	public void SetupForMainMenu()
	{
		visibleScale = Vector3.one;

		gameObject.SetActive(false);

		clouds.transform.localScale = Vector3.one;
		transform.localScale = Vector3.zero;

		content.localScale = visibleScale;
		backgroundRect.sizeDelta = Vector3.zero;
		bgStarsRect.sizeDelta = Vector3.zero;
		backgroundRect.localScale = Vector3.one;
		bgStarsRect.localScale = Vector3.one;

		GetComponent<RectTransform>().sizeDelta = Vector3.zero;

		clouds.Start();
	}
	
	/// <summary>
	/// The instant path stops any running window tween and deactivates at once; otherwise the
	/// window shrinks to globalHiddenScaleVector3 and HideCompleted runs when the tween ends.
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
			gameObject.SetActive(false);
		}
		if (!doInstant)
		{
			// The handler gets the window from tween.context, which PopupAnimation sets with
			// setContext(this).
			Action<ITween<Vector3>> a = delegate(ITween<Vector3> tween)
			{
				OpenItemPackUI openItemPackUI = (OpenItemPackUI)tween.context;
				openItemPackUI.HideCompleted();
				openItemPackUI.tweenState = MenuTweenState.Hidden;
			};
			PopupAnimation(globalHiddenScaleVector3, MenuTweenState.Hidden, false, a);
		}
		yield break;
	}
	
	/// <summary>
	/// Besides deactivating, hides the main menu's black veil when a MainMenuLogic instance exists.
	/// </summary>
	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		MainMenuLogic instance = MainMenuLogic.GetInstance();
		if (instance != null)
		{
			instance.HideBlackVeil();
		}
		gameObject.SetActive(false);
	}
	
	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		// Activated before the tween starts, so the grow animation is visible.
		gameObject.SetActive(true);
		if (doInstant)
		{
			transform.localScale = visibleScale;
			tweenState = MenuTweenState.Visible;
		}
		if (!doInstant)
		{
			Action<ITween<Vector3>> a = delegate(ITween<Vector3> tween)
			{
				OpenItemPackUI openItemPackUI = (OpenItemPackUI)tween.context;
				openItemPackUI.ShowCompleted();
			};
			PopupAnimation(visibleScale, MenuTweenState.Visible, false, a);
		}
		yield break;
	}
	
	/// <summary>
	/// Automatic packs never fill openedRandomItems through taps, so their buttons are positioned
	/// and shown here once the window has finished growing.
	/// </summary>
	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
		if (OpenItemPackAutomatic)
		{
			AdjustButtonPositions();
			buttonGroup.SetActive(true);
		}
		// Moving the account label to last sibling draws it above this window.
		if (ControllerHelper.rootUI != null && AccountInfoLabel.Instance != null)
		{
			AccountInfoLabel.Instance.transform.SetAsLastSibling();
		}
	}
	
	/// <summary>
	/// The root starts at scale zero, while content and clouds take the global scale factor.
	/// </summary>
	protected override void SetupMenu(int width, int height)
	{
		transform.localScale = Vector3.zero;
		visibleScale = Vector3.one * globalScaleFactor;
		content.localScale = visibleScale;
		backgroundRect.sizeDelta = Vector3.zero;
		bgStarsRect.sizeDelta = Vector3.zero;
		clouds.transform.localScale = visibleScale;
		// Background and star rects get the reciprocal scale, so a factor of 2 gives them 0.5.
		Vector3 localScale = new Vector3(1f / visibleScale.x, 1f / visibleScale.y);
		backgroundRect.localScale = localScale;
		bgStarsRect.localScale = localScale;
		GetComponent<RectTransform>().sizeDelta = Vector3.zero;
		Button button = closeButton.GetComponent<Button>();
		clouds.Start();
		button.onClick.AddListener(DoClose);
	}
	
	/// <summary>
	/// Four outcomes: too few free slots opens the space window and re-opens this one after a
	/// purchase; a pack that does not fit existing stacks opens the stack-full window and hides
	/// rebuy; enough gems shrinks the content and sends the buy request; otherwise the
	/// not-enough-gems popup opens.
	/// </summary>
	public void ReBuy()
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}
		ControllerHelper.audioManager.PlayButtonClick();
		// Free slots needed equal the bucket 1 random drop count, e.g. 3 drops with 2 free slots
		// sends the player to the space window.
		int howManyWeGive = targetItemPack.numberOfRandomDropsBucket1;
		int currentFreeSlotsCount = StaticPlayer.playerData.GetCurrentFreeSlotsCount();
		if (currentFreeSlotsCount < howManyWeGive)
		{
			MainMenuShopLogic.GetInstance().OnInventoryPurchaseSuccess += ReOpenMySelf;
			MainMenuShopLogic.GetInstance().ShowNotEnoughInventorySpaceWindow(howManyWeGive, shopNode);
		}
		else
		{
			PlayerData.InventoryKey targetKey;
			if (!ItemPacks.DoesItemPackFitInExistingStacks(targetItemPack.id, out targetKey))
			{
				MainMenuShopLogic.GetInstance().ShowNotEnoughInventorySpaceStackFullWindow(shopNode, targetKey);
				rebuyButton.gameObject.SetActive(false);
			}
			else if (StaticPlayer.playerData.GetGemAmount() >= shopNode.GetPrice())
			{
				HideContentAnimation(null);
				LoadingScreenController.ShowLoading("Requesting Pack contents");
				OutgoingMessages.BuyItemPack(shopNode.GetProductID());
				// The reply comes through actionOnItemPackBought; HandleExtraItems removes this
				// handler, so each rebuy handles one reply.
				ControllerHelper.networkClient.actionOnItemPackBought += HandleExtraItemsFromRebuy;
			}
			else
			{
				MainMenuShopLogic instance = MainMenuShopLogic.GetInstance();
				if (instance != null)
				{
					PopupBuyMoreGems.SetupInformation("Not Enough Gems!", "You don't have enough Gems to buy this Pack.", string.Empty, "Get more!", null);
					MainMenuShopLogic.GetInstance().ShowNotEnoughGemsPopup(shopNode);
				}
			}
		}
	}
	
	private void DoClose()
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}
		ControllerHelper.audioManager.PlayButtonClick();
		// While the button group is hidden, both the close button and the hardware back button do
		// nothing.
		if (buttonGroup != null && buttonGroup.activeSelf)
		{
			if (ControllerHelper.rootUI != null)
			{
				ControllerHelper.rootUI.OnOrOffMenu(typeof(OpenItemPackUI));
			}
			else
			{
				HideMenu();
			}
		}
	}
	
	/// <summary>
	/// Forced sets state and scale at once; otherwise the state becomes Tweening and a non-recycled
	/// tween carrying this window as context is built. Show tweens start from zero, hide tweens
	/// from the current scale.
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
			transform.localScale = newLocalScale;
		}
		else
		{
			tweenState = MenuTweenState.Tweening;
			tween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setRecycleTween(false).setCompletionHandler(doAfterTween);
			if (newState != MenuTweenState.Hidden)
			{
				tween.setFrom(Vector3.zero);
			}
			tween.start();
		}
	}
	
	public override void HardwareBackButtonPressed()
	{
		DoClose();
	}
	
	private void ShowContentAnimation()
	{
		// A running content tween is stopped first so only one tween drives the content scale.
		if (contentTween != null && contentTween.isRunning())
		{
			contentTween.stop(false, false);
		}
		contentTween = content.ZKlocalScaleTo(visibleScale, tweenTimeForElements);
		contentTween.setCompletionHandler(ContentShowComplete);
		contentTween.start();
	}
	
	/// <summary>
	/// Waits a frame at a time until a running content tween, such as ReBuy's shrink, has finished,
	/// then grows the content, so new items appear only after the old ones are gone.
	/// </summary>
	private IEnumerator ShowContentAnimationWhenReady()
	{
		while (contentTween != null && contentTween.isRunning())
		{
			yield return null;
		}
		contentTween = content.ZKlocalScaleTo(visibleScale, tweenTimeForElements);
		contentTween.setCompletionHandler(ContentShowComplete);
		contentTween.start();
	}
	
	private void ContentShowComplete(ITween<Vector3> tween)
	{
	}
	
	/// <summary>
	/// cb runs once the content has shrunk to zero; ReBuy passes null and PlayTheAd passes
	/// StartTheAdAfterContentHide.
	/// </summary>
	private void HideContentAnimation(Action<ITween<Vector3>> cb)
	{
		if (contentTween != null && contentTween.isRunning())
		{
			contentTween.stop(false, false);
		}
		contentTween = content.ZKlocalScaleTo(Vector3.zero, tweenTimeForElements);
		contentTween.setCompletionHandler(cb);
		contentTween.start();
	}
	
	/// <summary>
	/// The ad starts only after the content has shrunk, then the buttons go back to the pool.
	/// </summary>
	private void StartTheAdAfterContentHide(ITween<Vector3> tween)
	{
		UnityAdsManager.Instance.ShowRewardedAd(UnityAdsManager.AdType.CLOTHES_EXTRAPACK);
		ClearItems();
	}
	
	public void ClearItems()
	{
		// Null slots, left where the pool returned nothing, are skipped; setting the array to null
		// makes a second call do nothing.
		if (itemObjects != null && itemObjects.Length > 0)
		{
			for (int i = 0; i < itemObjects.Length; i++)
			{
				if (itemObjects[i] != null)
				{
					itemObjects[i].transform.SetParent(null);
					MainMenuPoolManager.ReturnButtonShopRandomItem(itemObjects[i]);
				}
			}
			itemObjects = null;
		}
	}
	
	private void CheckAdPrize(bool b)
	{
		if (b)
		{
			LoadingScreenController.ShowLoading("Loading");
			// Assigned with =, so this replaces any handler already set on the action rather than
			// adding one.
			ControllerHelper.networkClient.actionGiveExtraItemsComplete = HandleExtraItemsFromAd;
			OutgoingMessages.GiveItemPackExtraItems();
		}
		else
		{
			DoClose();
		}
	}
	
	public void HandleExtraItemsFromAd(BSONObject currentMessage)
	{
		HandleExtraItems(currentMessage);
	}
	
	public void HandleExtraItemsFromRebuy(BSONObject currentMessage)
	{
		HandleExtraItems(currentMessage, false);
	}
	
	/// <summary>
	/// comingFromAd is passed on to SetupItemPackContent; when true, targetItemPack and the
	/// automatic flag keep their earlier values and the ad button stays hidden.
	/// </summary>
	public void HandleExtraItems(BSONObject currentMessage, bool comingFromAd = true)
	{
		LoadingScreenController.HideLoading();
		if (ControllerHelper.audioManager != null)
		{
			ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PurchaseSuccess);
		}
		if (ControllerHelper.networkClient != null)
		{
			ControllerHelper.networkClient.actionOnItemPackBought -= HandleExtraItemsFromRebuy;
		}
		// A message with rolls is handled as success; without rolls only a message holding
		// ErrorReason shows a popup, and any other message does nothing beyond hiding the loading
		// screen.
		if (currentMessage.ContainsKey(NetStrings.ItemPackRolls))
		{
			string itemPackId = (string)currentMessage[NetStrings.ItemPackId];
			List<PlayerData.InventoryKey> items = new List<PlayerData.InventoryKey>();
			List<byte> amounts = new List<byte>();
			List<int> rolls = (List<int>)currentMessage[NetStrings.ItemPackRolls];
			List<ItemRollValuation> rarities = new List<ItemRollValuation>();
			ItemPacks.ItemPack itemPack = ItemPacks.GetItemPack(itemPackId);
			PlayerData.InventoryKey[] drops = itemPack.randomDropsBucket1;
			byte[] dropAmounts = itemPack.randomDropAmountsBucket1;
			ItemRollValuation[] dropRarities = itemPack.randomDropValuationsBucket1;
			// Drop table choice: bucket 1 if not empty, else bucket 2, else the sure drops. For a
			// pack with empty bucket 1 and three bucket 2 entries, rolls [2, 0] pick bucket 2
			// entries 2 and 0.
			if (drops == null || drops.Length < 1)
			{
				drops = itemPack.randomDropsBucket2;
				dropAmounts = itemPack.randomDropAmountsBucket2;
				dropRarities = itemPack.randomDropValuationsBucket2;
			}
			if (drops == null || drops.Length < 1)
			{
				drops = itemPack.sureDrops;
				dropAmounts = itemPack.sureDropAmounts;
				// Sure drops carry no valuations, so each entry is rated Common.
				dropRarities = new ItemRollValuation[drops.Length];
				for (int i = 0; i < dropRarities.Length; i++)
				{
					dropRarities[i] = ItemRollValuation.Common;
				}
			}
			// With all three tables empty nothing is shown, but the account label is still
			// refreshed.
			if (drops.Length > 0)
			{
				// Sure drops go first: with 2 sure drops and 3 rolls, items 0–1 are sure and 2–4
				// rolled. The rarities list only gets entries for rolled items.
				if (itemPack.sureDrops.Length > 0)
				{
					items.AddRange(itemPack.sureDrops);
					amounts.AddRange(itemPack.sureDropAmounts);
				}
				PlayerData.InventoryKey[] rollDrops = drops;
				if (rollDrops.Length < 1)
				{
					rollDrops = ItemPacks.GetRandomDropsOfBucket2(itemPackId);
				}
				for (int j = 0; j < rolls.Count; j++)
				{
					items.Add(rollDrops[rolls[j]]);
					amounts.Add(dropAmounts[rolls[j]]);
					rarities.Add(dropRarities[rolls[j]]);
				}
				if (StaticPlayer.playerData != null)
				{
					// Each added amount is capped by HowMuchCanPlayerPick: 5 in the pack with 3
					// pickable adds 3, while the button still shows 5.
					for (int k = 0; k < items.Count; k++)
					{
						short pickableAmount = StaticPlayer.playerData.HowMuchCanPlayerPick(items[k]);
						short amount = (short)Mathf.Min(pickableAmount, amounts[k]);
						// Seeds get no data object; other types get one from the factory, and
						// types that need data also request it from the server.
						StaticPlayer.playerData.AddItemToInventory(items[k], amount, (items[k].itemType == PlayerData.InventoryItemType.Seed) ? null : InventoryDataFactory.SpawnDataClassForEnum(items[k].blockType));
						if (items[k].itemType != PlayerData.InventoryItemType.Seed && InventoryDataFactory.DoesEnumNeedDataClass(items[k].blockType))
						{
							OutgoingMessages.SendGetInventoryDataMessage(items[k]);
						}
					}
				}
				// A local ShopNode carries items, amounts, rarities, price and product id into
				// SetupItemPackContent, which stores it in the shopNode field, so a later rebuy
				// uses this node.
				ShopNode shopNode = new ShopNode();
				shopNode.SetID(9999);
				shopNode.SetPrice(itemPack.priceInGems);
				shopNode.SetProductID(itemPack.id);
				shopNode.AddPackItems(items.ToArray());
				shopNode.SetItemPackCount(amounts);
				shopNode.AddBucket1PackRarityList(rarities.ToArray());
				SetupItemPackContent(items, amounts, shopNode, comingFromAd);
				StartCoroutine(ShowContentAnimationWhenReady());
			}
			if (AccountInfoLabel.Instance != null)
			{
				AccountInfoLabel.Instance.SetInfo();
			}
		}
		else
		{
			if (currentMessage.ContainsKey(NetStrings.ErrorReason))
			{
				if (ControllerHelper.rootUI != null)
				{
					BluePopupUI.SetPopupValue(PopupMode.GemShopAndAction, "Error!", "Something went wrong", "Ok", "Cancel", delegate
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
					BluePopupUI.SetPopupValue(PopupMode.JustAction, "Error!", "Something went wrong", "Ok", "Cancel", delegate
					{
						MainMenuLogic.GetInstance().RemoveAllPopups();
						HideMenu();
						// Without a root UI, OK returns to the in-app purchase category of the
						// current shopNode field.
						MainMenuShopLogic.GetInstance().LoadInAppPurchaseCategory(shopNode.GetId(), 2);
					}, delegate
					{
						MainMenuLogic.GetInstance().RemoveAllPopups();
						HideMenu();
					});
				}
			}
		}
	}
	
	/// <summary>
	/// Needs targetItemPack.howManyWeGive free slots; if short, the window closes and re-opens
	/// after an inventory purchase, otherwise the content shrinks and the ad starts.
	/// </summary>
	private void PlayTheAd()
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}
		ControllerHelper.audioManager.PlayButtonClick();
		int howManyWeGive = targetItemPack.howManyWeGive;
		int currentFreeSlotsCount = StaticPlayer.playerData.GetCurrentFreeSlotsCount();
		if (currentFreeSlotsCount < howManyWeGive)
		{
			if (ControllerHelper.rootUI != null)
			{
				ControllerHelper.rootUI.OnOrOffMenu(typeof(OpenItemPackUI));
			}
			else
			{
				HideMenu();
			}
			MainMenuShopLogic.GetInstance().OnInventoryPurchaseSuccess += ReOpenMySelf;
			MainMenuShopLogic.GetInstance().ShowNotEnoughInventorySpaceWindow(howManyWeGive, shopNode);
		}
		else
		{
			HideContentAnimation(StartTheAdAfterContentHide);
		}
	}
	
	private void ClearAllCallBacks()
	{
		MainMenuShopLogic instance = MainMenuShopLogic.GetInstance();
		if (instance != null)
		{
			// Removing a handler that was never added is a no-op for C# events, so this can run
			// more than once.
			MainMenuShopLogic.GetInstance().OnInventoryPurchaseSuccess -= ReOpenMySelf;
		}
	}
	
	/// <summary>
	/// Unsubscribes first so a later purchase does not reopen the window again, then toggles the
	/// window through the root UI or asks the main menu to show it.
	/// </summary>
	private void ReOpenMySelf(MainMenuShopLogic logic)
	{
		ClearAllCallBacks();
		if (ControllerHelper.rootUI != null)
		{
			ControllerHelper.rootUI.OnOrOffMenu(typeof(OpenItemPackUI));
		}
		else if (logic != null)
		{
			MainMenuLogic.GetInstance().ShowOpenItemPackWindow(null);
		}
	}
	
	/// <summary>
	/// items, itemsCountData and shopNode are dereferenced, so despite the null defaults all three
	/// must be passed; itemsCountData is indexed in step with items.
	/// </summary>
	public void SetupItemPackContent(List<PlayerData.InventoryKey> items = null, List<byte> itemsCountData = null, ShopNode shopNode = null, bool comingFromAd = false)
	{
		adButton.gameObject.SetActive(false);
		ClearItems();
		buttonGroup.gameObject.SetActive(false);
		itemCount = items.Count;
		itemObjects = new GameObject[itemCount];
		this.shopNode = shopNode;
		openedRandomItems = new List<string>(itemCount);
		rebuyButton.gameObject.SetActive(false);
		// Rebuy is hidden for one-time packs already bought or prices above 10000: 12000 hides it,
		// 500 shows "New for 500".
		if ((shopNode.IsOneTimeOnly() && StaticPlayer.playerData.HasPlayerAlreadyBoughtOneTimeItem(shopNode.GetProductID())) || shopNode.GetPrice() > 10000f)
		{
			rebuyButton.gameObject.SetActive(false);
		}
		else
		{
			rebuyButton.gameObject.SetActive(true);
			rebuyButtonLabel.text = string.Format(defaultRebuyText, shopNode.GetPrice());
		}
		if (!comingFromAd)
		{
			ItemPacks.ItemPack itemPack = ItemPacks.GetItemPack(shopNode.GetProductID());
			targetItemPack = itemPack;
			OpenItemPackAutomatic = itemPack.sureDrops.Length > 0;
			if (itemPack.adSupportType == ItemPacks.AdSupportType.EXTRA_ITEMS)
			{
				// Shown only for packs offering extra items when Unity Ads reports ready; clearing
				// listeners first keeps PlayTheAd registered once.
				if (UnityEngine.Advertisements.Advertisement.IsReady())
				{
					Debug.Log("UnityAds ready, show button");
					adButton.onClick.RemoveAllListeners();
					adButton.gameObject.SetActive(true);
					adButton.onClick.AddListener(PlayTheAd);
				}
				else
				{
					adButton.gameObject.SetActive(false);
				}
			}
		}
		List<ItemRollValuation> bucket1PackRarityList = shopNode.GetBucket1PackRarityList();
		// Up to three items use one row at the origin; more lift the upper row by a fixed offset
		// and put items from the fourth onward in lowerList, so 5 items give 3 above and 2 below.
		if (itemCount <= 3)
		{
			upperList.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
		}
		else
		{
			upperList.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 187.49f, 0f);
		}
		for (int i = 0; i < itemCount; i++)
		{
			GameObject buttonShopRandomItem = MainMenuPoolManager.GetButtonShopRandomItem();
			if (buttonShopRandomItem != null)
			{
				if (itemCount <= 3 || i < 3)
				{
					buttonShopRandomItem.transform.SetParent(upperList.transform);
				}
				else
				{
					buttonShopRandomItem.transform.SetParent(lowerList.transform);
				}
				buttonShopRandomItem.GetComponent<Image>().SetNativeSize();
				buttonShopRandomItem.transform.localScale = Vector3.one;
				buttonShopRandomItem.transform.localPosition = Vector3.zero;
				Button button = buttonShopRandomItem.GetComponent<Button>();
				MainMenuRandomItemScript randomItemScript = buttonShopRandomItem.GetComponent<MainMenuRandomItemScript>();
				if (button != null && randomItemScript != null)
				{
					// The C# for-loop variable is shared by all closures, so the index string and
					// key are copied per iteration for the click listener.
					string itemId = i.ToString();
					Sprite icon = MainMenuShopLogic.GetInstance().GetItemSprite(items[i].blockType.ToString(), items[i].itemType.ToString());
					bool itemAtMax = StaticPlayer.playerData.GetCount(items[i]) >= ConfigData.maxItemsPerSlot;
					randomItemScript.Init(icon, itemsCountData[i], TextManager.GetBlockTypeOrSeedName(items[i]));
					// A rarity is applied only where the list has an entry at this index.
					if (bucket1PackRarityList != null && i < bucket1PackRarityList.Count)
					{
						randomItemScript.SetRarity(bucket1PackRarityList[i]);
					}
					Functions.SetImageHSL(PlayerData.InventoryItemType.Block, World.BlockType.END_OF_THE_ENUM, randomItemScript.GetIcon().GetComponent<Image>());
					button.onClick.RemoveAllListeners();
					PlayerData.InventoryKey ik = items[i];
					if (!OpenItemPackAutomatic)
					{
						button.onClick.AddListener(delegate
						{
							RandomItemButtonClicked(itemId, buttonShopRandomItem, ik);
						});
					}
					else
					{
						randomItemScript.SetRarity(ItemRollValuation.Common);
						randomItemScript.ShowPrize(ik);
					}
				}
				itemObjects[i] = buttonShopRandomItem;
			}
		}
		if (OpenItemPackAutomatic)
		{
			headerLabel.text = TextManager.GetText("You got:");
			buttonGroup.gameObject.SetActive(true);
		}
		else
		{
			headerLabel.text = TextManager.GetText("Tap the Boxes to see what you got!");
		}
	}
	
	/// <summary>
	/// Single-box variant: no shop node, rebuy hidden, tap-to-reveal, rarity taken from the item's
	/// generic rarity.
	/// </summary>
	public void SetupItemPackContentForPresent(CollectableData item)
	{
		adButton.gameObject.SetActive(false);
		ClearItems();
		buttonGroup.gameObject.SetActive(false);
		itemCount = 1;
		itemObjects = new GameObject[itemCount];
		shopNode = null;
		openedRandomItems = new List<string>(itemCount);
		rebuyButton.gameObject.SetActive(false);
		OpenItemPackAutomatic = false;
		ItemRollValuation genericItemRarity = TextManager.GetGenericItemRarity(item.GetInventoryKey());
		upperList.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
		GameObject buttonShopRandomItem = MainMenuPoolManager.GetButtonShopRandomItem();
		int i = 0;
		if (buttonShopRandomItem != null)
		{
			buttonShopRandomItem.transform.SetParent(upperList.transform);
			buttonShopRandomItem.GetComponent<Image>().SetNativeSize();
			buttonShopRandomItem.transform.localScale = Vector3.one;
			buttonShopRandomItem.transform.localPosition = Vector3.zero;
			Button button = buttonShopRandomItem.GetComponent<Button>();
			MainMenuRandomItemScript randomItemScript = buttonShopRandomItem.GetComponent<MainMenuRandomItemScript>();
			if (button != null && randomItemScript != null)
			{
				PlayerData.InventoryKey ik = item.GetInventoryKey();
				string itemId = i.ToString();
				Sprite icon = ControllerHelper.genericStorage.GetSpriteForUI(ik);
				bool itemAtMax = StaticPlayer.playerData.GetCount(ik) >= ConfigData.maxItemsPerSlot;
				randomItemScript.Init(icon, item.amount, TextManager.GetBlockTypeOrSeedName(ik));
				randomItemScript.SetRarity(genericItemRarity);
				Functions.SetImageHSL(PlayerData.InventoryItemType.Block, World.BlockType.END_OF_THE_ENUM, randomItemScript.GetIcon().GetComponent<Image>());
				button.onClick.RemoveAllListeners();
				if (!OpenItemPackAutomatic)
				{
					button.onClick.AddListener(delegate
					{
						RandomItemButtonClicked(itemId, buttonShopRandomItem, ik);
					});
				}
				else
				{
					randomItemScript.SetRarity(ItemRollValuation.Common);
					randomItemScript.ShowPrize(ik);
				}
			}
			itemObjects[i] = buttonShopRandomItem;
		}
		headerLabel.text = TextManager.GetText("Tap the Box to see what you got!");
	}
	
	/// <summary>
	/// Puts the button group below the last row: 100 below the upper row's bottom for three items
	/// or fewer, otherwise 50 below the lower row. An upper row at y 0 with height 200 gives y
	/// −300.
	/// </summary>
	private void AdjustButtonPositions()
	{
		RectTransform rectTransform = upperList.GetComponent<RectTransform>();
		RectTransform buttonGroupRect = buttonGroup.GetComponent<RectTransform>();
		if (itemCount <= 3)
		{
			rectTransform = upperList.GetComponent<RectTransform>();
			buttonGroupRect.anchoredPosition = new Vector3(0f, rectTransform.anchoredPosition.y - rectTransform.sizeDelta.y - 100f, 0f);
		}
		else
		{
			rectTransform = lowerList.GetComponent<RectTransform>();
			buttonGroupRect.anchoredPosition = new Vector3(0f, rectTransform.anchoredPosition.y - rectTransform.sizeDelta.y - 50f, 0f);
		}
	}
	
	/// <summary>
	/// Repeat taps on an opened box are ignored; each new tap reveals its item and plays its sound.
	/// </summary>
	public void RandomItemButtonClicked(string itemId, GameObject buttonObject, PlayerData.InventoryKey ik)
	{
		if (openedRandomItems == null)
		{
			return;
		}
		bool alreadyOpened = false;
		for (int i = 0; i < openedRandomItems.Count; i++)
		{
			if (openedRandomItems[i] == itemId)
			{
				alreadyOpened = true;
				break;
			}
		}
		if (!alreadyOpened)
		{
			openedRandomItems.Add(itemId);
			MainMenuRandomItemScript randomItemScript = buttonObject.GetComponent<MainMenuRandomItemScript>();
			if (randomItemScript != null)
			{
				randomItemScript.Hide(ik);
			}
			// With 4 boxes, the fourth distinct tap positions and shows the button group.
			if (openedRandomItems.Count == itemCount && closeButton != null)
			{
				AdjustButtonPositions();
				buttonGroup.SetActive(true);
				closeButton.transform.localScale = Vector3.one;
			}
			randomItemScript.PlaySFX();
		}
	}
}
