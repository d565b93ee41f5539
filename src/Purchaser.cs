/*
 * The game's in-app purchases through Unity IAP, for the shop (MainMenuShopLogic). The shop adds its
 * products and initializes the store; once the store answers, OnStoreInitialized (when set) gets
 * this purchaser, and GetProductInfo gives each product's store title, description and price.
 * BuyProductID starts the store's purchase of a product for a shop category ("Gems", "VIP Packs").
 * A bought product is sent to the server with its receipt (OutgoingMessages.SendBuyProductID), which
 * grants it. A purchase that fails plays the purchase-fail sound and shows the shop's generic
 * payment-failed popup: on the root UI in a world, on the main menu's popup otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class Purchaser : IStoreListener
{
	private static Purchaser instance;

	public static Purchaser Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new Purchaser();
			}
			return instance;
		}
	}

	public Action<Purchaser> OnStoreInitialized;

	private readonly Dictionary<string, ProductType> products = new Dictionary<string, ProductType>();
	private IStoreController storeController;
	private IExtensionProvider storeExtensionProvider;
	private string purchaseCategory = string.Empty;

	public void AddProduct(string productId, string productType)
	{
		products[productId] = (ProductType)Enum.Parse(typeof(ProductType), productType);
	}

	public void InitializePurchasing()
	{
		if (IsInitialized())
		{
			return;
		}

		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (KeyValuePair<string, ProductType> product in products)
		{
			builder.AddProduct(product.Key, product.Value);
		}
		UnityPurchasing.Initialize(this, builder);
	}

	public bool IsInitialized()
	{
		return storeController != null && storeExtensionProvider != null;
	}

	public Product GetProductInfo(string productId)
	{
		if (!IsInitialized())
		{
			return null;
		}
		return storeController.products.WithID(productId);
	}

	public void BuyProductID(string productId, string category)
	{
		Product product = GetProductInfo(productId);
		if (product == null || !product.availableToPurchase)
		{
			Debug.Log("Purchaser: cannot buy " + productId + ", the store has no such product or is not initialized");
			OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
			return;
		}

		purchaseCategory = category;
		storeController.InitiatePurchase(product);
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		storeController = controller;
		storeExtensionProvider = extensions;

		if (OnStoreInitialized != null)
		{
			OnStoreInitialized(this);
		}
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("Purchaser: store initialization failed: " + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		OutgoingMessages.SendBuyProductID(e.purchasedProduct.definition.id, purchaseCategory, e.purchasedProduct.receipt, BuildHelper.GetOsName());
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		Debug.Log("Purchaser: purchase of " + (product != null ? product.definition.id : "unknown product") + " failed: " + reason);

		ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PurchaseFail);

		if (ControllerHelper.rootUI != null)
		{
			BluePopupUI.SetPopupValue(PopupMode.JustAction, MainMenuShopLogic.paymentFailedGenericTitle, MainMenuShopLogic.paymentFailedGenericBody, "Ok", "Cancel");
			ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
		}
		else
		{
			MainMenuLogic mainMenuLogic = UnityEngine.Object.FindObjectOfType<MainMenuLogic>();
			mainMenuLogic.ShowGeneralPopup(mainMenuLogic.transform, MainMenuShopLogic.paymentFailedGenericTitle, MainMenuShopLogic.paymentFailedGenericBody, "Ok", string.Empty, PopupMode.JustClose, null);
		}
	}
}
