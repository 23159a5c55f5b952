/*
 * Runs the Google Play in-app purchase flow for wool packs as a persistent singleton. Start
 * initialises billing. A billing-supported event enables purchases and queries the store for the
 * product IDs in m_ProductDetails; the results are added to ShopData and used to consume any
 * purchase still owned. PurchaseProduct sends a store purchase and sets _isProcessingPurchase. A
 * successful purchase is consumed, the consume callback sends the purchase token to ServerMan, and
 * the server reply (followed by a balance refresh on status 200) clears the flag and sets the
 * result code. Callers poll IsProcessingPurchase and GetPurchaseResultCode to follow a purchase.
 */
#define ENABLE_LOGGING	// comment in or out to enable trace output.

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IAPMan : MonoBehaviour
{

	/// <summary>
	/// Set by the first instance to run Awake; any later copy destroys its own GameObject, so
	/// Instance is null until some IAPMan has woken.
	/// </summary>
	private static IAPMan m_Instance = null;
	public static IAPMan Instance
	{
		get 
		{
			return m_Instance;
		}
	}

	/// <summary>
	/// Set only by the billing supported and not supported events. While it is false,
	/// RetrieveProducts queries nothing, so the product list stays null and every product lookup
	/// fails.
	/// </summary>
	private bool _bCanMakePurchases = false;

	/// <summary>
	/// Both lists are replaced whole by each successful inventory query. _purchaseList is then
	/// consumed from the front, one entry per consume round trip.
	/// </summary>
	private List<GoogleSkuInfo> _productList = null;
	private List<GooglePurchase> _purchaseList = null;

	private bool _isProcessingPurchase = false;		// TRUE == sent PURCHASE_REQUEST to native store. This is set false in OnInGamePurchaseCompleted callback (when we get response from our server)
	
	/// <summary>
	/// Holds 0 while a purchase or consume is pending, the server's status code once
	/// OnInGamePurchaseCompleted runs, or ResultCode.PurchaseFailed after a store failure.
	/// </summary>
	private int _PurchaseResultCode = 0;

	/// <summary>
	/// Realtime deadline after which a purchase still marked as processing is treated as failed; 0
	/// means no deadline is armed.
	/// </summary>
	private float _cancelPurchaseTime = 0.0f;

	/// <summary>
	/// Pairs a store product ID with the shop prefab path and the default wool amount passed to
	/// ShopData when the product is added.
	/// </summary>
	private struct ProductDetails
	{
		public string m_ID;
		public string m_PrefabName;
		public int m_DefaultWool;

		public ProductDetails( string ID, string prefabName, int defaultWool )
		{
			m_ID = ID;
			m_PrefabName = prefabName;
			m_DefaultWool = defaultWool;
		}
	}
	
	// these have to match what's in the defaultshop.json settings file
	private ProductDetails[] m_ProductDetails = new ProductDetails[]
	{
		new ProductDetails("fm_bagowool1", "Prefabs/Shop/BagOfWool", 10000),
		new ProductDetails("fm_sackowool1", "Prefabs/Shop/SackOfWool", 25000),
		new ProductDetails("fm_casketowool1", "Prefabs/Shop/BaleOfWool", 65000),
	};

	public class ResultCode
	{
		/// <summary>
		/// Reported through GetPurchaseResultCode after a store-side failure, including the timed
		/// cancel in Update.
		/// </summary>
		public const int PurchaseFailed = 10000;
	}
	
	private void Awake()
	{
		if (m_Instance == null)
		{
			m_Instance = this;
			GameObject.DontDestroyOnLoad(this.gameObject);
		}
		else 
		{
			GameObject.Destroy(this.gameObject);
			return;
		}
	}

	void Start ()
	{
		//
		// This inits the store code.
		//
		// test API key. Replace this with your actual store key, or read it from a secure place
		string androidKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
		// Support is reported later through billingSupportedEvent or billingNotSupportedEvent. The
		// handlers are already attached, because OnEnable runs before Start.
		GoogleIAB.init( androidKey );	
	}
	
	
	void OnEnable()
	{
		//
		// This sets up the callback functions that handle the products coming back from the store code.
		//
		// Listens to all the IAB events
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	}
	
	void OnDisable()
	{
		// Remove all event handlers
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
	}
	
	public void Update()
	{
		// Runs the cancel timer armed by OnApplicationPause. Example: a resume at realtime 50.0
		// sets the deadline to 51.0. If the purchase is still processing on the first frame after
		// 51.0, it is failed through purchaseFailedEvent, which also clears the deadline.
		if (_cancelPurchaseTime != 0.0f)
		{
			// A purchase that ended before the deadline just disarms the timer.
			if (!_isProcessingPurchase)
			{
				_cancelPurchaseTime = 0.0f;
			}
			else
			{
				if (Time.realtimeSinceStartup > _cancelPurchaseTime)
				{
					_cancelPurchaseTime = 0.0f;

					// user can not possibly be purchasing at the moment, so cancel
					purchaseFailedEvent("CANCELLED", 200);
					Log.DebugLorveza("IAPMan: Cancelled purchase");
				}
			}
		}
	}
	
	public void OnApplicationPause( bool pauseStatus )
	{
		// Only a resume (pauseStatus false) during an outstanding purchase arms the one-second
		// timeout. purchaseSucceededEvent clears it if the store reports success in time.
		if ( pauseStatus == false && _isProcessingPurchase==true )
		{
			_cancelPurchaseTime = Time.realtimeSinceStartup+1.0f;

			Log.DebugLorveza ("IAPMan:: OnApplicationPause - restore activity whilst processing a purchase");
			// perhaps the user has gone into the native store purchase app, and just returned to the game.
			//    We need to assume they've failed the purchase, as they are now able to submit another purchase without the game knowing
		}
	}
	
	public bool CanMakePayments()
	{
		return _bCanMakePurchases;
	}
	
	public bool IsProductValid( string productID )
	{
		if (GetStoreProduct (productID) != null)
			return true;
		return false;
	}

	/// <summary>
	/// Returns the store's price string, or an empty string before the inventory query has
	/// succeeded or for an unknown ID.
	/// </summary>
	public string GetLocalizedProductCost( string productID )
	{
		GoogleSkuInfo storeProduct = GetStoreProduct (productID);
		if (storeProduct != null)
			return storeProduct.price;
		return string.Empty;
	}

	/// <summary>
	/// Starts a store purchase only when none is in progress and the product came back from the
	/// inventory query; otherwise returns false. Before sending the request it resets the result
	/// code to 0 and disarms any cancel timer.
	/// </summary>
	public bool PurchaseProduct( string productID )
	{
		if (!_isProcessingPurchase)
		{
			GoogleSkuInfo storeProduct = GetStoreProduct (productID);
			if (storeProduct != null)
			{
				DebugOut ("IAPMan::PurchaseProduct: " + storeProduct.productId + " started" );
				_isProcessingPurchase = true;
				_PurchaseResultCode = 0;
				_cancelPurchaseTime = 0;
				GoogleIAB.purchaseProduct (storeProduct.productId);
				return true;
			}
		}
		return false;
	}
	
	public bool IsProcessingPurchase()
	{
		return _isProcessingPurchase;
	}
	
	public int GetPurchaseResultCode()
	{
		return _PurchaseResultCode;
	}
	
	/// <summary>
	/// Queries the store inventory after an optional delay, but first waits frame by frame until
	/// FrontendMan reports the player is no longer in game. Does nothing when billing is
	/// unsupported.
	/// </summary>
	private IEnumerator RetrieveProducts(float delay)
	{
		if (_bCanMakePurchases)
		{
			if (delay > float.Epsilon)
			{
				yield return new WaitForSeconds(delay);
			}
			
			while (FrontendMan.Instance.AreWeInGame() == true)
			{
				yield return null;
			}
			
			// Retrieve the store product details.
			DebugOut ("IAPMan::RetrieveProducts instigating query of products");

			// The query sends the IDs from m_ProductDetails in array order.
			string[] productIDs = new string[m_ProductDetails.Length];
			for (int i = 0; i < m_ProductDetails.Length; i++)
			{
				productIDs[i] = m_ProductDetails[i].m_ID;
			}
			GoogleIAB.queryInventory( productIDs );
		}
	}
	
	/// <summary>
	/// Linear search of the last queried SKU list. Returns null for a null or empty ID, or before
	/// any query has succeeded.
	/// </summary>
	private GoogleSkuInfo GetStoreProduct( string productID )
	{
		if (!string.IsNullOrEmpty (productID) && _productList != null && _productList.Count > 0)
		{
			foreach (var product in _productList)
			{
				if (product.productId == productID)
				{
					return product;
				} 
			}
		}

		return null;
	}

	/// <summary>
	/// Each configured product the store returned becomes a real-currency ShopData item, using the
	/// store's title and description and the configured prefab and default wool. Products missing
	/// from the store are only logged.
	/// </summary>
	private void AddProductsToShop()
	{
		foreach( ProductDetails details in m_ProductDetails )
		{
			GoogleSkuInfo storeProduct = GetStoreProduct( details.m_ID );
			if (storeProduct != null)
			{
				DebugOut( storeProduct.ToString() + "\n");
				string productID = storeProduct.productId;
				string productTitle = storeProduct.title;
				string productDetails = storeProduct.description;

				// check if the item is already added. Do not add multiple times.
				if (ShopData.GetShopItemIndex(productID) == -1)
				{
					ShopData.AddItem(new ShopData.ShopItemInformation(productID, productTitle, productDetails, string.Empty, details.m_PrefabName, ShopData.ShopItemInformation.ShopItemCurrency.kSIC_Real, details.m_DefaultWool, string.Empty, string.Empty));
				}
				else
				{
					DebugOut("IAPMan::AddProductsToShop. Item " + productID + " already added to ShopData. Not re-adding product");
				}
			}
			else
			{
				DebugOut("IAPMan::AddProductsToShop. Item " + details.m_ID + " does not exist on the Store.");
			}
		}
	}

	/// <summary>
	/// Handles the server reply for a purchase token. A non-200 status ends the purchase at once. A
	/// 200 keeps _isProcessingPurchase true until the follow-up GetBalance call answers, so the
	/// balance is refreshed before callers see the purchase finish. The status code is stored
	/// immediately either way.
	/// </summary>
	void OnInGamePurchaseCompleted( int statusCode, string message, LitJson.JsonData data )
	{
		DebugOut ("IAPMan::OnInGamePurchaseCompleted.  " + statusCode + "   " + message );
		if (statusCode != 200)
		{
			_isProcessingPurchase = false;
		}
		else
		{
			ServerMan.instance.GetBalance((opStatusCode, hopMessage, opData) => 
			{
				_isProcessingPurchase = false;
			});
		}
		
		_PurchaseResultCode = statusCode;
	}

	///////////////// ANDROID //////////////
		void ConsumeExistingPurchase()
		{
			// Handles at most one owned purchase per call and removes it from the front of the
			// list. consumePurchaseSucceededEvent calls this again, so owned purchases are worked
			// through one consume at a time. Entries not in the Purchased state are dropped
			// without a consume.
			if (_purchaseList != null && _purchaseList.Count>0)
			{
				GooglePurchase purchase = _purchaseList[0];
				if (!string.IsNullOrEmpty (purchase.productId) && purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
				{
					DebugOut ("IAPMan::ConsumeExistingPurchase - sending consume product request for existing owned purchase "+purchase.productId);
					_isProcessingPurchase = true;
					_PurchaseResultCode = 0;
					GoogleIAB.consumeProduct( purchase.productId ); 
				}
				_purchaseList.RemoveAt(0);
			}
		}

	
		void billingSupportedEvent()
		{
			DebugOut( "IAPMan::billingSupportedEvent" );
			_bCanMakePurchases = true;
			
			// The first query runs with no delay.
			StartCoroutine(RetrieveProducts(0.0f));
		}
		
		void billingNotSupportedEvent( string error )
		{
			DebugOut( "IAPMan::billingNotSupportedEvent: " + error );
			_bCanMakePurchases = false;
		}
		
		void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
		{
			DebugOut( string.Format( "IAPMan::queryInventorySucceededEvent. Total purchases: {0}, total skus: {1}", purchases.Count, skus.Count ) );

			// The lists are stored before AddProductsToShop and ConsumeExistingPurchase, because
			// both read them.
			_purchaseList = purchases;
			_productList = skus;
			
			AddProductsToShop();

			ConsumeExistingPurchase();
		}
		
	
		/// <summary>
		/// Each failure schedules another query 30 seconds later through RetrieveProducts, which
		/// still waits until the player leaves the game.
		/// </summary>
		void queryInventoryFailedEvent( string error )
		{
			DebugOut( "IAPMan::queryInventoryFailedEvent: " + error );
			
			// Try once more
			StartCoroutine(RetrieveProducts(30.0f));
		}
		

		void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
		{
			DebugOut( "IAPMan::purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature );
		}
		
		/// <summary>
		/// On success the cancel timer is disarmed, but _isProcessingPurchase stays true until
		/// consumePurchaseFailedEvent or the server reply after the consume clears it. An empty
		/// product ID ends the purchase here and leaves the result code at 0. Analytics gets the
		/// store price when the product is known, otherwise an empty price.
		/// </summary>
		void purchaseSucceededEvent( GooglePurchase purchase )
		{
			DebugOut( "IAPMan::purchaseSucceededEvent" );
			_cancelPurchaseTime = 0;
			if (!string.IsNullOrEmpty(purchase.productId))
			{
				DebugOut ("IAPMan::purchaseSucceededEvent - product " + purchase.productId + " successfully purchased from Store");

				// As consumable, we MUST consume the item NOW. Otherwise next time round we'll be told we've already purchased this
				//   On later versions of Android you can retrieve the old receipt from a received purchase and use that to
				//   build up products from purchase history, but that ain't gonna happen now.

				DebugOut ("IAPMan::purchaseSucceededEvent - sending consume product request for product " + purchase.productId);
        		GoogleIAB.consumeProduct( purchase.productId ); 

				if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
				{
					GoogleSkuInfo product = GetStoreProduct(purchase.productId);
					if (product != null)
					{
						AnalyticsHelper.RegisterPurchaseIAP(purchase.productId, product.price);
					}
					else
					{
						AnalyticsHelper.RegisterPurchaseIAP(purchase.productId, string.Empty);
					}
				}
			}
			else
			{
				_isProcessingPurchase = false;
			}
		}

		/// <summary>
		/// Ends any pending purchase and marks it failed. Update's timeout also calls this, with
		/// its own error text.
		/// </summary>
		void purchaseFailedEvent( string error, int errorCode )
		{
			DebugOut( "IAPMan::purchaseFailedEvent: " + error + "   code:" + errorCode );
			_isProcessingPurchase = false;
			_cancelPurchaseTime = 0;
			_PurchaseResultCode = ResultCode.PurchaseFailed;
		}

		/// <summary>
		/// After the store consumes the item, its purchase token goes to the server, whose reply
		/// drives OnInGamePurchaseCompleted. The next owned purchase, if any, is then consumed.
		/// </summary>
		void consumePurchaseSucceededEvent( GooglePurchase purchase )
		{
			DebugOut( "IAPMan::consumePurchaseSucceededEvent - product: " + purchase.productId );
			
			// send receipt to our own server, to record it and give the player the unlock.
			string receipt = purchase.purchaseToken;
			DebugOut( "IAPMan::consumePurchaseSucceededEvent - receipt: " + receipt );
			
				DebugOut( "IAPMan::consumePurchaseSucceededEvent - calling ServerMan::MakePurchase... " );
				ServerMan.instance.MakeHardPurchase( purchase.productId, receipt, true, (int statusCode, string message, LitJson.JsonData data) => 
				                                    {
					                                      OnInGamePurchaseCompleted(statusCode, message, data);
				                                    });
			
			ConsumeExistingPurchase();
		}
		
		/// <summary>
		/// A failed consume ends the purchase and leaves the result code unchanged.
		/// </summary>
		void consumePurchaseFailedEvent( string error )
		{
			DebugOut( "IAPMan::consumePurchaseFailedEvent: " + error );
			_isProcessingPurchase = false;
			_cancelPurchaseTime = 0;
		}


	private static void DebugOut(string str)
	{
		Log.DebugOut(str);
	}
	
}
