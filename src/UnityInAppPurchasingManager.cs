/*
 * Wraps Unity IAP for the game's IAP object. It registers product ids as consumables for Google
 * Play or the Apple App Store, starts purchases, and restores purchases on Apple platforms. The
 * store controller and extension provider are static and are set only in OnInitialized, so
 * purchases fail until store initialization has finished. Purchase results are passed on to IAP: a
 * receipt goes to Confirm, a user cancel to Cancel, and other failures to Error.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Security;
using UnityEngine.Purchasing;
using UnityEngine;

public class UnityInAppPurchasingManager : MonoBehaviour, IStoreListener
{
    static IExtensionProvider extensionProvider;
    static UnityInAppPurchasingManager _instance;

    private static IStoreController storeController = null;
    static Action<bool> _PurchaseCallback;

    /// <summary>
    /// Marks the object with DontDestroyOnLoad only when it creates the object itself; an instance
    /// found in the scene is not marked.
    /// </summary>
    public static UnityInAppPurchasingManager Instance
    {
        get
        {
            if (null == (UnityEngine.Object)_instance)
            {
                _instance = GameObject.FindObjectOfType(typeof(UnityInAppPurchasingManager)) as UnityInAppPurchasingManager;

                if (null == (UnityEngine.Object)_instance)
                {
                    GameObject obj = new GameObject();
                    obj.name = "UnityInAppPurchasingManager";

                    _instance = obj.AddComponent(typeof(UnityInAppPurchasingManager)) as UnityInAppPurchasingManager;
                    DontDestroyOnLoad(obj);
                }
            }

            return _instance;
        }
    }

    void Start()
    {
    }
    
    public bool IsInitialized()
    {
        return storeController != null && extensionProvider != null;
    }

    /// <summary>
    /// Returns right away if already initialized. Initialization finishes asynchronously, and
    /// IsInitialized stays false until OnInitialized runs. Each product is registered with its own
    /// id for the chosen store.
    /// </summary>
    public void InitializePurchasing(List<string> productList, MARKET marketName)
    {
        if (IsInitialized())
        {
            return;
        }

        var module = StandardPurchasingModule.Instance();

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(module);

        string market = string.Empty;
        switch(marketName)
        {
        case MARKET.ANDROID:
            market = AppStore.GooglePlay.ToString();
            break;
        case MARKET.IOS:
            market = AppStore.AppleAppStore.ToString();
            break;
        }

        for (int i = 0; i < productList.Count; ++i)
        {
            builder.AddProduct(productList[i], ProductType.Consumable, new IDs
            {
                { productList[i], market },
            });
        }
        
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Every failure here reports IAP.Error with an empty message: not initialized, an unknown or
    /// unavailable product, or an exception. A started purchase gets its result later through
    /// ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    public void BuyProductID(string productId, string developerPayload = "")
    {
        try
        {
            if (IsInitialized())
            {
                Product product = storeController.products.WithID(productId);

                if (product != null && product.availableToPurchase)
                {
                    storeController.InitiatePurchase(product, developerPayload);
                }
                else
                {
                    IAP.GetPtr().Error(string.Empty);
                }
            }
            else
            {
                IAP.GetPtr().Error(string.Empty);
            }
        }
        catch (Exception)
        {
            IAP.GetPtr().Error(string.Empty);
        }
    }

    public void RestorePurchase()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... stop restoring.
            return;
        }
        
        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // Fetch the Apple store-specific subsystem.
            var apple = extensionProvider.GetExtension<IAppleExtensions>();

            // ... begin restoring purchases
			apple.RestoreTransactions(result => {
				// The first phase of restoration. If no more responses are received on ProcessPurchase then 
				// no purchases are available to be restored.
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
            
        }
        // Otherwise ...
        else
        {
            // ... We are not running on an Apple device. No work is necessary to restore purchases.
        }
    }

    //
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController sc, IExtensionProvider ep)
    {
        storeController = sc;
        extensionProvider = ep;
    }

    /// <summary>
    /// Nothing is stored on failure, so IsInitialized stays false and later BuyProductID calls
    /// report errors.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason reason)
    {
    }

    /// <summary>
    /// Returning Complete tells Unity IAP that the purchase is finished, so the store does not
    /// deliver it again. The receipt has already been passed to IAP.Confirm.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        IAP.GetPtr().Confirm(args.purchasedProduct.receipt);

        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// A user cancel is reported as Cancel; every other failure reason is reported as Error.
    /// </summary>
    public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, PurchaseFailureReason failureReason)
    {
        if(failureReason == PurchaseFailureReason.UserCancelled)
        {
            IAP.GetPtr().Cancel(string.Empty);
        }
        else
        {
            IAP.GetPtr().Error(string.Empty);
        }
    }
}
