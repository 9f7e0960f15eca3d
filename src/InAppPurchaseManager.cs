// Missing game type, written from its callers: the game's wrapper of Unity IAP; ShopManager pushes the real-money products,
// initializes the store once, buys by product id and is told the results through its callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Lazily created singleton, not a MonoBehaviour, that wraps Unity IAP. Callers first register
/// product ids with PushProduct, then call ValidProductAndInit once to build the store
/// configuration, and then buy by id with PurchaseProduct. The store's results reach the caller
/// through the Func fields, whose char return values are ignored.
/// </summary>
public class InAppPurchaseManager : IStoreListener
{
	private static InAppPurchaseManager _instance;

	public Func<char> OnInitializedSuccess;
	public Func<char> OnInitializedFail;
	public Func<PurchaseEventArgs, char> OnPurchaseSuccess;
	public Func<Product, PurchaseFailureReason, char> OnPurchaseFail;

	/// <summary>
	/// Keyed by product id, so pushing the same id again replaces its type instead of adding a
	/// second entry.
	/// </summary>
	private readonly Dictionary<string, ProductType> _products = new Dictionary<string, ProductType>();
	private IStoreController _controller;

	public static InAppPurchaseManager GetInstance()
	{
		if (_instance == null)
			_instance = new InAppPurchaseManager();
		return _instance;
	}

	public void PushProduct(string productId, ProductType type)
	{
		_products[productId] = type;
	}

	/// Initializes the store with the pushed products; once initialized, answers at once.
	public void ValidProductAndInit()
	{
		// Once a controller exists the store is not configured again, so products pushed after the
		// first successful initialization never reach the store.
		if (_controller != null)
		{
			if (OnInitializedSuccess != null) OnInitializedSuccess();
			return;
		}

		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (KeyValuePair<string, ProductType> product in _products)
			builder.AddProduct(product.Key, product.Value);

		UnityPurchasing.Initialize(this, builder);
	}

	public Product GetProductByIndependentID(string productId)
	{
		// Null until OnInitialized has stored the controller.
		return _controller != null ? _controller.products.WithID(productId) : null;
	}

	public void PurchaseProduct(string productId)
	{
		Product product = GetProductByIndependentID(productId);
		// Before initialization, or for an unknown or unsellable id, the failure callback runs at
		// once, and OnPurchaseFail may then receive a null product.
		if (product == null || !product.availableToPurchase)
		{
			OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
			return;
		}
		_controller.InitiatePurchase(product);
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		_controller = controller;
		if (OnInitializedSuccess != null) OnInitializedSuccess();
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("InAppPurchaseManager: store initialization failed: " + error);
		if (OnInitializedFail != null) OnInitializedFail();
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		if (OnPurchaseSuccess != null) OnPurchaseSuccess(e);
		// Complete tells Unity IAP the purchase is finished as soon as the success callback
		// returns, so no purchase is left pending for a later confirmation.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		Debug.Log("InAppPurchaseManager: purchase failed: " + reason);
		if (OnPurchaseFail != null) OnPurchaseFail(product, reason);
	}
}
