// Stand-in for the Ultimate Mobile billing types (UM_InAppPurchaseManager, its client, UM_InAppProduct, UM_BillingConnectionResult, UM_PurchaseResult), written for this project.
using System;
using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

public class UM_InAppPurchaseManager : Singleton<UM_InAppPurchaseManager>
{
	// Not part of Ultimate Mobile: the stand-in's test hook. No store takes money here, so every
	// purchase ends unpaid unless a test sets this to true.
	public static bool TestAnswerPaid;

	// The store's catalogue: the game's products with their prices.
	static readonly UM_InAppProduct[] products =
	{
		new UM_InAppProduct("com.cg.starterpack", 2.99f, "EUR", "€2.99"),
		new UM_InAppProduct("com.cg.gems1", 0.99f, "EUR", "€0.99"),
		new UM_InAppProduct("com.cg.gems2", 4.99f, "EUR", "€4.99"),
		new UM_InAppProduct("com.cg.gems3", 9.99f, "EUR", "€9.99"),
		new UM_InAppProduct("com.cg.gems4", 19.99f, "EUR", "€19.99")
	};

	readonly UM_InAppClient client = new UM_InAppClient();

	public static UM_InAppClient Client
	{
		get { return Instance.client; }
	}

	public static UM_InAppProduct GetProductById(string id)
	{
		return Array.Find(products, p => p.id == id);
	}
}

public class UM_InAppClient
{
	public event Action<UM_BillingConnectionResult> OnServiceConnected;
	public event Action<UM_PurchaseResult> OnPurchaseFinished;

	public bool IsConnected { get; private set; }

	readonly HashSet<string> purchased = new HashSet<string>();
	int orders;

	public void Connect()
	{
		// Connection always succeeds at once and raises OnServiceConnected inside this call,
		// whereas the real client waits for the store's answer.
		IsConnected = true;
		OnServiceConnected?.Invoke(new UM_BillingConnectionResult { isSuccess = true, message = "Billing service connected" });
	}

	/// <summary>
	/// No store dialog is shown and the result is raised before Purchase returns; an unknown id
	/// gives a null product in the result.
	/// </summary>
	public void Purchase(string productId)
	{
		UM_InAppProduct product = UM_InAppPurchaseManager.GetProductById(productId);
		if (!UM_InAppPurchaseManager.TestAnswerPaid)
		{
			Debug.Log("Billing: purchase of " + productId + " not paid");
			OnPurchaseFinished?.Invoke(new UM_PurchaseResult(product, false, null));
			return;
		}
		purchased.Add(productId);
		orders++;
		OnPurchaseFinished?.Invoke(new UM_PurchaseResult(product, true, Receipt(productId)));
	}

	/// <summary>
	/// Only purchases made in this run count here, since the set lives in memory and no store is
	/// asked.
	/// </summary>
	public bool IsProductPurchased(string productId)
	{
		return purchased.Contains(productId);
	}

	// Every product bought so far is reported again through OnPurchaseFinished.
	public void RestorePurchases()
	{
		foreach (string productId in purchased)
			OnPurchaseFinished?.Invoke(new UM_PurchaseResult(UM_InAppPurchaseManager.GetProductById(productId), true, Receipt(productId)));
	}

	GooglePurchaseTemplate Receipt(string productId)
	{
		string orderId = "GPA.0000-0000-0000-" + orders.ToString("00000");
		return new GooglePurchaseTemplate
		{
			OrderId = orderId,
			Signature = "signature-" + orderId,
			OriginalJson = "{\"orderId\":\"" + orderId + "\",\"productId\":\"" + productId + "\",\"purchaseState\":0}"
		};
	}
}

public class UM_InAppProduct
{
	internal UM_InAppProduct(string id, float actualPriceValue, string currencyCode, string localizedPrice)
	{
		this.id = id;
		ActualPriceValue = actualPriceValue;
		CurrencyCode = currencyCode;
		LocalizedPrice = localizedPrice;
	}

	public string id { get; }
	public float ActualPriceValue { get; }
	public string CurrencyCode { get; }
	public string LocalizedPrice { get; }
}

public class UM_BillingConnectionResult
{
	public bool isSuccess;
	public string message;
}

public class GooglePurchaseTemplate
{
	public string OrderId;
	public string Signature;
	public string OriginalJson;
}

public class UM_PurchaseResult
{
	internal UM_PurchaseResult(UM_InAppProduct product, bool isSuccess, GooglePurchaseTemplate purchaseInfo)
	{
		this.product = product;
		this.isSuccess = isSuccess;
		Google_PurchaseInfo = purchaseInfo;
	}

	public UM_InAppProduct product { get; }
	public bool isSuccess { get; }
	public GooglePurchaseTemplate Google_PurchaseInfo { get; }
}
