/*
 * Wraps in-app billing as a persistent singleton. Awake connects the billing client; once the
 * connection succeeds it looks up the five products and caches their prices and a currency code.
 * BuyProduct subscribes a one-shot handler for the chosen product and starts the purchase. Each
 * handler removes itself when the result arrives, stores receipt data in PersistentDataObject when
 * Google purchase info is present, and tells the shop panel on success. Purchases are only
 * attempted while the client is connected.
 */
using UnityEngine;

public class PurchasesManager : MonoBehaviour 
{
	public static PurchasesManager instance;

	/// <summary>
	/// Selects which product id and result handler BuyProduct uses.
	/// </summary>
	public enum PURCHASES_TYPES
	{
		STARTER_PACK, GEMS1, GEMS2, GEMS3, GEMS4
	}

	/// <summary>
	/// Store product ids; as public serialized fields, inspector values replace these defaults.
	/// </summary>
	public string starterPackId = "com.cg.starterpack";
	public string gems1Id = "com.cg.gems1";
	public string gems2Id = "com.cg.gems2";
	public string gems3Id = "com.cg.gems3";
	public string gems4Id = "com.cg.gems4";


	/// <summary>
	/// Filled only by GetProducts after billing connects.
	/// </summary>
	[HideInInspector] public UM_InAppProduct starterPackProduct;
	[HideInInspector] public UM_InAppProduct gems1Product;
	[HideInInspector] public UM_InAppProduct gems2Product;
	[HideInInspector] public UM_InAppProduct gems3Product;
	[HideInInspector] public UM_InAppProduct gems4Product;
	
	[HideInInspector] public float starterPackCost;
	[HideInInspector] public float gems1Cost;
	[HideInInspector] public float gems2Cost;
	[HideInInspector] public float gems3Cost;
	[HideInInspector] public float gems4Cost;

	public string currencyCode;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);

			Init();
		}
		else
			Destroy(gameObject);
	}

	private void Init() 
	{
		Utils.Log("Initializing Billing 1");

		// The handler is attached before Connect so the connection result reaches it. It is never
		// removed, so reconnects from BuyProduct also refresh the products.
		UM_InAppPurchaseManager.Client.OnServiceConnected += OnConnectFinished;
		UM_InAppPurchaseManager.Client.Connect();

		Utils.Log("Initializing Billing 2");
	}

	private void GetProducts()
	{
		starterPackProduct = UM_InAppPurchaseManager.GetProductById(starterPackId);
		gems1Product       = UM_InAppPurchaseManager.GetProductById(gems1Id);
		gems2Product       = UM_InAppPurchaseManager.GetProductById(gems2Id);
		gems3Product 	   = UM_InAppPurchaseManager.GetProductById(gems3Id);
		gems4Product 	   = UM_InAppPurchaseManager.GetProductById(gems4Id);
		
		starterPackCost = starterPackProduct.ActualPriceValue;
		gems1Cost 		= gems1Product.ActualPriceValue;
		gems2Cost 		= gems2Product.ActualPriceValue;
		gems3Cost 		= gems3Product.ActualPriceValue;
		gems4Cost 		= gems4Product.ActualPriceValue;

		// The first gems product's currency is used for all prices; an empty code falls back to
		// USD.
		currencyCode = gems1Product.CurrencyCode;
		if(currencyCode.Length == 0)
			currencyCode = "USD";
	}

	
	private void OnConnectFinished(UM_BillingConnectionResult result) 
	{
		Utils.Log("Billing Connection Finished:" + result.message); 

		// Products and costs are fetched only on success; after a failure they stay unset until a
		// later connection succeeds.
		if(result.isSuccess) 
		{
			Utils.Log("Billing Connected");
			GetProducts();
		} 
		else 
		{
			Utils.Log("Billing Not Connected");
		}
	}

	private void OnStartedPackPurchased (UM_PurchaseResult result)
	{
		// Unsubscribing first makes the handler one-shot, so each BuyProduct call handles one
		// purchase result.
		UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnStartedPackPurchased;
		if(result.isSuccess) 
		{
			// Receipt data is stored only when Google purchase info exists; the shop panel is told
			// of success either way.
			if(result.Google_PurchaseInfo != null)
			{
				Utils.Log("Product " + result.product.id + " purchase Success");

				PersistentDataObject.instance.SetString(STRING_PARAMS.transactionReceiptSignature, result.Google_PurchaseInfo.Signature);
				PersistentDataObject.instance.SetString(STRING_PARAMS.transactionID, result.Google_PurchaseInfo.OrderId);
				PersistentDataObject.instance.SetString(STRING_PARAMS.productID, result.product.id);
				PersistentDataObject.instance.SetString(STRING_PARAMS.transactionReceipt, result.Google_PurchaseInfo.OriginalJson);
			}

			GUIManagerMenu.instance.shopPanelScript.OnStarterPackBought();
		} 
		else 
		{
			Utils.Log("Product " + result.product.id + " purchase Failed");
		}
	}

	private void OnFirstGemsPurchased (UM_PurchaseResult result)
	{
		// Same flow as the starter pack handler, ending in OnFirstGemsBought.
		UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnFirstGemsPurchased;
		if(result.isSuccess) 
		{
			if(result.Google_PurchaseInfo != null)
			{
				Utils.Log("Product " + result.product.id + " purchase Success");

				Utils.Log("ReceiptSignature: " + result.Google_PurchaseInfo.Signature);
				Utils.Log("TransactionID: " + result.Google_PurchaseInfo.OrderId);

				Utils.Log("ProductID: " + result.product.id);

				PersistentDataObject.instance.SetString(STRING_PARAMS.transactionReceiptSignature, result.Google_PurchaseInfo.Signature);
				PersistentDataObject.instance.SetString(STRING_PARAMS.transactionID, result.Google_PurchaseInfo.OrderId);
				PersistentDataObject.instance.SetString(STRING_PARAMS.productID, result.product.id);
				PersistentDataObject.instance.SetString(STRING_PARAMS.transactionReceipt, result.Google_PurchaseInfo.OriginalJson);
			}

			GUIManagerMenu.instance.shopPanelScript.OnFirstGemsBought();
		} 
		else 
		{
			Utils.Log("Product " + result.product.id + " purchase Failed");
		}
	}

	private void OnSecondGemsPurchased (UM_PurchaseResult result)
	{
		UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnSecondGemsPurchased;
		if(result.isSuccess) 
		{
			Utils.Log("Product " + result.product.id + " purchase Success");

			if(result.Google_PurchaseInfo != null)
			{
				PersistentDataObject.instance.SetString(STRING_PARAMS.transactionReceiptSignature, result.Google_PurchaseInfo.Signature);
				PersistentDataObject.instance.SetString(STRING_PARAMS.transactionID, result.Google_PurchaseInfo.OrderId);
				PersistentDataObject.instance.SetString(STRING_PARAMS.productID, result.product.id);
				PersistentDataObject.instance.SetString(STRING_PARAMS.transactionReceipt, result.Google_PurchaseInfo.OriginalJson);
			}
		
			GUIManagerMenu.instance.shopPanelScript.OnSecondGemsBought();
		} 
		else 
		{
			Utils.Log("Product " + result.product.id + " purchase Failed");
		}
	}

	private void OnThirdGemsPurchased (UM_PurchaseResult result)
	{
		UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnThirdGemsPurchased;
		if(result.isSuccess) 
		{
			if(result.Google_PurchaseInfo != null)
			{
				Utils.Log("Product " + result.product.id + " purchase Success");

				PersistentDataObject.instance.SetString(STRING_PARAMS.transactionReceiptSignature, result.Google_PurchaseInfo.Signature);
				PersistentDataObject.instance.SetString(STRING_PARAMS.transactionID, result.Google_PurchaseInfo.OrderId);
				PersistentDataObject.instance.SetString(STRING_PARAMS.productID, result.product.id);
				PersistentDataObject.instance.SetString(STRING_PARAMS.transactionReceipt, result.Google_PurchaseInfo.OriginalJson);
			}
			
			GUIManagerMenu.instance.shopPanelScript.OnThirdGemsBought();
		} 
		else 
		{
			Utils.Log("Product " + result.product.id + " purchase Failed");
		}
	}

	private void OnFourthGemsPurchased (UM_PurchaseResult result)
	{
		UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnFourthGemsPurchased;
		if(result.isSuccess) 
		{
			if(result.Google_PurchaseInfo != null)
			{
				Utils.Log("Product " + result.product.id + " purchase Success");

				PersistentDataObject.instance.SetString(STRING_PARAMS.transactionReceiptSignature, result.Google_PurchaseInfo.Signature);
				PersistentDataObject.instance.SetString(STRING_PARAMS.transactionID, result.Google_PurchaseInfo.OrderId);
				PersistentDataObject.instance.SetString(STRING_PARAMS.productID, result.product.id);
				PersistentDataObject.instance.SetString(STRING_PARAMS.transactionReceipt, result.Google_PurchaseInfo.OriginalJson);
			}
			
			GUIManagerMenu.instance.shopPanelScript.OnFourthGemsBought();
		} 
		else 
		{
			Utils.Log("Product " + result.product.id + " purchase Failed");
		}
	}
	
	/// <summary>
	/// Each product type subscribes its own handler before Purchase so the result reaches the
	/// matching shop callback.
	/// </summary>
	public void BuyProduct(PURCHASES_TYPES type)
	{
		if(UM_InAppPurchaseManager.Client.IsConnected)
		{
			switch(type){
			case PURCHASES_TYPES.STARTER_PACK:
				UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnStartedPackPurchased;
				Utils.Log("Trying to buy product: " + starterPackId);
				UM_InAppPurchaseManager.Client.Purchase(starterPackId);
				break;
			case PURCHASES_TYPES.GEMS1:
				UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnFirstGemsPurchased;
				Utils.Log("Trying to buy product: " + gems1Id);
				UM_InAppPurchaseManager.Client.Purchase(gems1Id);
				break;
			case PURCHASES_TYPES.GEMS2:
				UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnSecondGemsPurchased;
				Utils.Log("Trying to buy product: " + gems2Id);
				UM_InAppPurchaseManager.Client.Purchase(gems2Id);
				break;
			case PURCHASES_TYPES.GEMS3:
				UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnThirdGemsPurchased;
				Utils.Log("Trying to buy product: " + gems3Id);
				UM_InAppPurchaseManager.Client.Purchase(gems3Id);
				break;
			case PURCHASES_TYPES.GEMS4:
				UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnFourthGemsPurchased;
				Utils.Log("Trying to buy product: " + gems4Id);
				UM_InAppPurchaseManager.Client.Purchase(gems4Id);
				break;
			}

		}
		else
		{
			// Nothing is bought here; the call only retries the connection, and the player must
			// buy again once it succeeds.
			Utils.Log("User Not Conected (Not Bought)");
			Utils.Log("Trying to Conect Billing");

			UM_InAppPurchaseManager.Client.Connect();
		}
	}
	

	public bool IsProductPurchased(string productId) 
	{
		// Relies on the billing client's own record of purchased products.
		return UM_InAppPurchaseManager.Client.IsProductPurchased(productId);
	}

	public void RestorePurchases()
	{
		// Restoring is skipped without notice while disconnected.
		if(UM_InAppPurchaseManager.Client.IsConnected)
		{
			UM_InAppPurchaseManager.Client.RestorePurchases();
		}
	}

	/// <summary>
	/// Reserved Google Play test product ids that return fixed purchase results.
	/// </summary>
	public const string testPurchased = "android.test.purchased";
	public const string testCanceled = "android.test.canceled";
	public const string testRefunded = "android.test.refunded";
	public const string testUnavailable = "android.test.item_unavailable";
}
