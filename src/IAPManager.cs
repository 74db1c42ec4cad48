/*
 * Connects the game to Google Play billing through OpenIAB. Start maps the internal SKU names to
 * store IDs from GameConfigs where those are set, then initialises OpenIAB. A coroutine waits for
 * the billing-supported event before it asks for inventory. The inventory handler caches the
 * result on the instance and in a static field, calls AccountManager, and consumes the one-game ad
 * removal when the player ID saved in PlayerPrefs differs from the signed-in Play Games user. Each
 * purchase call stores one pair of callbacks, which the OpenIAB purchase events invoke later. The
 * event handlers are attached in OnEnable and detached in OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using OnePF;
using UnityEngine;

public class IAPManager : MonoBehaviour
{
    /// <summary>
    /// Only billingSupportedEvent sets this. getProductList waits on it before it sends any
    /// inventory query.
    /// </summary>
    private bool _isInitialized = false;
    /// <summary>
    /// Stays null until an inventory query succeeds. Until then the lookups below return null, or
    /// "InvalidValue" for the price.
    /// </summary>
    private Inventory _inventory;
    /// <summary>
    /// Static copy of the same inventory, assigned together with _inventory and read through
    /// getInventoryInstance.
    /// </summary>
    public static Inventory inventoryInstance = null;
    
    /// <summary>
    /// Internal SKU names. Start maps them to the store's product IDs, so the rest of the class
    /// uses only these names.
    /// </summary>
    public const string SKU_REMOVE_ADS_THIS_GAME = "RemoveAdsThisGame";
    public const string SKU_REMOVE_ADS_ALL_GAMES = "RemoveAdsAllGames";

    /// <summary>
    /// Only one pair of callbacks is held. A second purchase call made before the first one
    /// finishes replaces them, so the store's answer reaches the latest caller.
    /// </summary>
    private PurchaseSuccessed purchaseSuccessedCallback;
    private PurchaseFailed purchaseFailedCallback;

    private TransactionRestoreFailed restoreTransactionFailedCallback;
    private TransactionRestoreSucceed restoreTransactionSucceedCallback;

    public SkuDetails selectedSku;

    /// <summary>
    /// When the cached inventory already holds a purchase for this SKU, the success callback runs
    /// at once with that purchase and the store is not contacted. Otherwise the result comes later
    /// through purchaseSucceededEvent or purchaseFailedEvent.
    /// </summary>
    public void purchaseProduct(string productID, PurchaseSuccessed successedCB, PurchaseFailed failedCB)
    {
        purchaseSuccessedCallback = successedCB;
        purchaseFailedCallback = failedCB;

        selectedSku = GetCurrentPurchasingSkuDetails(productID);

        PhoenixDebug.Log( "curency Code: " + selectedSku.CurrencyCode );

        Purchase purchase = GetPurchase(productID);
        if (purchase != null)
        {
            PhoenixDebug.Log( "Already bought " + productID );
            purchaseSuccessedCallback(purchase);
            return;
        }

        OpenIAB.purchaseProduct(productID);
    }
    
    /// <summary>
    /// Unlike purchaseProduct, this does not check for an existing purchase, so it always starts
    /// the store flow.
    /// </summary>
    public void purchaseSubscription(string productID, PurchaseSuccessed successedCB, PurchaseFailed failedCB)
    {
        purchaseSuccessedCallback = successedCB;
        purchaseFailedCallback = failedCB;

        selectedSku = GetCurrentPurchasingSkuDetails(productID);

        PhoenixDebug.Log( "curency Code: " + selectedSku.CurrencyCode );
        
        OpenIAB.purchaseProduct(productID);
    }
    

    /// <summary>
    /// Returns null before any inventory is cached. After that it returns whatever the cached
    /// inventory gives for the SKU.
    /// </summary>
    public Purchase GetPurchase(string sku)
    {
        if (_inventory != null)
        {
            return _inventory.GetPurchase(sku);
        }
        return null;
    }
    
    public SkuDetails GetCurrentPurchasingSkuDetails(string sku)
    {
        if (_inventory != null)
        {
            return _inventory.GetSkuDetails(sku);
        }
        return null;
    }

    /// <summary>
    /// Before any inventory is cached, this returns the literal text "InvalidValue" rather than
    /// null.
    /// </summary>
    public string GetPriceFromSKUDetails(string sku)
    {
        if ( _inventory != null )
        {
            return _inventory.GetSkuDetails( sku ).Price;
        }
        return "InvalidValue";
    }


    /// <summary>
    /// Subscribes to OpenIAB's static events. OnDisable removes the same handlers, so a disabled
    /// object stops receiving billing callbacks.
    /// </summary>
    private void OnEnable()
    {
        OpenIABEventManager.billingSupportedEvent += billingSupportedEvent;
        OpenIABEventManager.billingNotSupportedEvent += billingNotSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        OpenIABEventManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent += purchaseFailedEvent;
        OpenIABEventManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        OpenIABEventManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }

    private void OnDisable()
    {
        // Remove all event handlers
        OpenIABEventManager.billingSupportedEvent -= billingSupportedEvent;
        OpenIABEventManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        OpenIABEventManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent -= purchaseFailedEvent;
        OpenIABEventManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        OpenIABEventManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }

    private void billingSupportedEvent()
    {
        _isInitialized = true;
        PhoenixDebug.Log("billingSupportedEvent");
    }

    private void billingNotSupportedEvent(string error)
    {
        PhoenixDebug.Log("billingNotSupportedEvent: " + error);
    }

    /// <summary>
    /// A null inventory leaves both caches unchanged. AccountManager.SetSKUDetails is called only
    /// after both caches have been assigned.
    /// </summary>
    private void queryInventorySucceededEvent(Inventory inventory)
    {
        PhoenixDebug.Log("Dorbetor4EverDebug - queryInventorySucceededEvent: " + inventory);
        
        if ( inventory != null )
        {
            _inventory = inventory;
            inventoryInstance = inventory;
            AccountManager.Instance.SetSKUDetails();
            
            // remove ads this game
            Purchase purchase = GetPurchase(SKU_REMOVE_ADS_THIS_GAME);

            if (purchase != null)
            {
                // The one-game purchase is kept only for the player ID saved under
                // "previously_clamped_user". For any other signed-in user it is consumed, and the
                // outcome is only logged by the consume handlers.
                if (!PlayerPrefs.GetString("previously_clamped_user").Equals(PlayGamesPlatform.Instance.localUser.id))
                {
                    PhoenixDebug.Log("#IAP - " +
                        "\nPreviously claimed: " + PlayerPrefs.GetString("previously_clamped_user") +
                        "\nCurrent user: " + PlayGamesPlatform.Instance.localUser.id + 
                        "\nDifferent user logged in, comsuming old item RemoveAdsThisGame"
                    );
                    
                    OpenIAB.consumeProduct(purchase);
                }
            }
            else
            {
                PhoenixDebug.Log("#IAP - SKU_REMOVE_ADS_THIS_GAME not found");
            }

            // remove ads on all games
            Purchase removeAdsP = GetPurchase(SKU_REMOVE_ADS_ALL_GAMES);

            // The all-games SKU is only looked up and logged here. No state changes in either
            // branch.
            if (removeAdsP != null)
            {
                PhoenixDebug.Log("#IAP - SKU_REMOVE_ADS_ALL_GAMES found");
            }
            else
            {
                PhoenixDebug.Log("#IAP - SKU_REMOVE_ADS_ALL_GAMES not found");
            }
        }
        else
        {
            PhoenixDebug.Log("#IAP - Inventory is null");
        }
    }

    private void queryInventoryFailedEvent(string error)
    {
        PhoenixDebug.Log("queryInventoryFailedEvent: " + error);
    }
    
    /// <summary>
    /// Invokes whichever success callback the most recent purchaseProduct or purchaseSubscription
    /// call stored.
    /// </summary>
    private void purchaseSucceededEvent(Purchase purchase)
    {
        purchaseSuccessedCallback(purchase);
        PhoenixDebug.Log("purchaseSucceededEvent: " + purchase);
    }

    private void purchaseFailedEvent(int errorCode, string errorMessage)
    {
        purchaseFailedCallback(errorCode, errorMessage);
        PhoenixDebug.Log("purchaseFailedEvent: " + errorMessage);
    }

    private void consumePurchaseSucceededEvent(Purchase purchase)
    {
        PhoenixDebug.Log("consumePurchaseSucceededEvent: " + purchase);
    }

    private void consumePurchaseFailedEvent(string error)
    {
        PhoenixDebug.Log("consumePurchaseFailedEvent: " + error);
    }

    // Use this for initialization
    void Start () 
    {
        // A SKU whose configured ID is empty is left unmapped.
        if (!string.IsNullOrEmpty(GameConfigs.Android_NoAdsItem))
        {
            OpenIAB.mapSku(SKU_REMOVE_ADS_THIS_GAME, OpenIAB_Android.STORE_GOOGLE, GameConfigs.Android_NoAdsItem);
        }

        if ( !string.IsNullOrEmpty(GameConfigs.Android_SubscriptionItem) )
        {
            OpenIAB.mapSku(
                SKU_REMOVE_ADS_ALL_GAMES, 
                OpenIAB_Android.STORE_GOOGLE, 
                GameConfigs.Android_SubscriptionItem
            );
        }
        
        init();
    }

    /// <summary>
    /// Google is the only allowed and preferred store, and every purchase is verified with the
    /// configured public key. checkInventory is false because the coroutine queries inventory
    /// itself once billing is ready. The timeouts are 20 s for the inventory check and 10 s for
    /// store discovery.
    /// </summary>
    void init(){
		
        Options options = new Options();
        options.checkInventoryTimeoutMs = 20000;
        options.discoveryTimeoutMs = 10000;
        options.checkInventory = false;
        options.verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
        options.prefferedStoreNames = new string[] {OpenIAB_Android.STORE_GOOGLE};
        options.availableStoreNames = new string[] {OpenIAB_Android.STORE_GOOGLE};
        options.storeKeys = new Dictionary<string, string>{{OpenIAB_Android.STORE_GOOGLE, GameConfigs.googlePublicKey}};
        options.storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;
        
        OpenIAB.init(options);   
        // Started right after init. The coroutine keeps polling until billingSupportedEvent fires.
        StartCoroutine(getProductList());
    }

    /// <summary>
    /// Polls every 0.5 s until billing is reported as supported. If it never is, the loop keeps
    /// waiting and no query is sent. Both SKUs are requested, since purchaseSubscription reads the
    /// all-games SKU details.
    /// </summary>
    IEnumerator getProductList(){
        while( !_isInitialized ){
            yield return new WaitForSeconds(0.5f);
        }
        OpenIAB.queryInventory( new string[]{SKU_REMOVE_ADS_THIS_GAME, SKU_REMOVE_ADS_ALL_GAMES} );
    }
    
    #region Public Static Methods

    /// <summary>
    /// Returns null until the first successful inventory query.
    /// </summary>
    public static Inventory getInventoryInstance()
    {
        return inventoryInstance;
    }

    #endregion
    
    /// <summary>
    /// Callback signatures that callers pass to purchaseProduct and purchaseSubscription.
    /// </summary>
    public delegate void PurchaseFailed(int error, string message);

    public delegate void PurchaseSuccessed(Purchase purchaseInfo);


    public delegate void TransactionRestoreFailed(string purchaseInfo);

    public delegate void TransactionRestoreSucceed();
}
