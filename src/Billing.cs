/*
 * Turns the Google in-app billing plugin's events into a callback flow for the game's currency
 * products. Initialise starts billing, and a supported result queries inventory for the real
 * products in stock. The inventory reply consumes leftover purchases, links SKU details onto
 * products, sets Enabled and fires the init callback. Purchase runs one purchase at a time: a
 * successful purchase is consumed, and the consume result completes the purchase callback and
 * reports the sale to analytics. Each pending callback lives in a single field that is cleared
 * before it is invoked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;

public class Billing : Singleton<Billing>
{

    /// <summary>
    /// Stays false until an inventory query succeeds with at least one SKU; any failure during
    /// setup sets it to false.
    /// </summary>
    public bool Enabled { get; private set; }

    //PLESE DO NOT COPY THIS INTO YOUR CODE, AND NEVER DISTRIBUTE IT.
    //ALWAYS ALTER AND OBSFUCATE IT AT RUNTIME
    //Read it from a file or type it in if you need it in here.
    public const string AndroidPublicKey = "YOUR_ANDROID_PUBLIC_KEY";

    /// <summary>
    /// Non-null while a purchase is in flight; Purchase refuses to start another until it is
    /// cleared.
    /// </summary>
    private Action<bool> m_PurchaseCallback;
    /// <summary>
    /// Non-null while initialisation is in flight; a second Initialise call during that time
    /// returns without storing its callback, so that callback never runs.
    /// </summary>
    private Action m_InitCallback;

    #region Construction/Destruction

    /// <summary>
    /// Subscribes to every plugin event; the handlers below are the only way results reach the
    /// stored callbacks.
    /// </summary>
    protected override void Construct()
    {
        GoogleIABManager.queryInventorySucceededEvent += OnInventorySucceeded;
        GoogleIABManager.queryInventoryFailedEvent += OnInventoryFailed;
        GoogleIABManager.billingNotSupportedEvent += OnBillingUnsupported;
        GoogleIABManager.billingSupportedEvent += OnBillingSupported;
        GoogleIABManager.purchaseSucceededEvent += OnPurchaseSuccessful;
        GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
        GoogleIABManager.consumePurchaseSucceededEvent += OnConsumeSuccessful;
        GoogleIABManager.consumePurchaseFailedEvent += OnConsumeFailed;

        m_PurchaseCallback = null;
        m_InitCallback = null;
    }

    #endregion

    #region Public Behaviours

    public void Initialise(Action callback)
    {
        if (m_InitCallback != null)
            return;

        GoogleIAB.init(AndroidPublicKey);
        m_InitCallback = callback;
    }

    public void Purchase(CurrencyProduct product, Action<bool> callback)
    {
        if (m_PurchaseCallback != null)
        {
            // The rejected caller hears false at once, and the purchase already in flight keeps
            // its callback.
            callback.AttemptInvoke(false);
            return;
        }

        GoogleIAB.purchaseProduct(product.Id);
        m_PurchaseCallback = callback;
    }

    private void InvokePurchaseCallback(bool success)
    {
        // The field is cleared before invoking so the callback may start a new purchase; when
        // nothing is waiting, the null field is what AttemptInvoke receives.
        var callback = m_PurchaseCallback;
        m_PurchaseCallback = null;
        callback.AttemptInvoke(success);
    }

    private void InvokeInitCallback()
    {
        var callback = m_InitCallback;
        m_InitCallback = null;
        callback.AttemptInvoke();
    }
    #endregion

    #region Event Handlers

    private void OnBillingUnsupported(string error)
    {
        Debug.LogWarning("Billing not supported: " + error + "\n");
        Enabled = false;
        // A failure still ends initialisation: the init callback fires with Enabled false.
        InvokeInitCallback();
    }

    private void OnInventoryFailed(string error)
    {
        Debug.LogWarning("Inventory query failed: " + error + "\n");
        Enabled = false;
        InvokeInitCallback();
    }

    private void OnPurchaseFailed(string result, int response)
    {
        Debug.Log("Purchase failed with: " + result + ": " + response + "\n");
        InvokePurchaseCallback(false);
    }

    private void OnPurchaseFailed(string result)
    {
        Debug.Log("Purchase failed with: " + result + "\n");
        InvokePurchaseCallback(false);
    }

    private void OnConsumeFailed(string result)
    {
        Debug.Log("Consume failed with: " + result + "\n");
        InvokePurchaseCallback(false);
    }

    private void OnBillingSupported()
    {
        Debug.Log("Billing supported, querying inventory\n");
        
        // Only real products are queried, and their ids become the SKU list sent to the store.
        var products = Data.Instance.Stock.GetRealProducts();
        var iaps = products.Extract(p => p.Id).ToArray();

        GoogleIAB.queryInventory(iaps);
    }

    private void OnInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        // Any purchase still held in the inventory is consumed; the resulting consume events reach
        // OnConsumeSuccessful or OnConsumeFailed, which call the purchase callback only if one is
        // set.
        var unconsumed = purchases.Extract(p => p.productId);
        if (unconsumed.Count > 0)
        {
            Debug.LogError("Found: " + unconsumed.Count + ", auto consuming\n");
            GoogleIAB.consumeProducts(unconsumed.ToArray());
        }

        var products = Data.Instance.Stock.GetRealProducts();
        foreach (var sku in skus)
        {
            var item = products.FindById(sku.productId);
            if (item != null)
            {
                // Linking stores the SKU details on the product, which OnConsumeSuccessful later
                // reads for price and currency.
                item.LinkIap(sku);
            }
            else
            {
                Debug.LogWarning("Couldn't find product in stock for sku: " + sku.productId + "\n");
            }
        }

        Debug.Log("Received inventory. Skus: " + skus.Count + "\n");
        // An empty SKU list, as when none of the queried ids are known to the store, leaves
        // billing disabled even though it is supported.
        Enabled = skus.Count > 0;
        InvokeInitCallback();
    }

    private void OnPurchaseSuccessful(GooglePurchase purchase)
    {
        // Only the purchased state moves on to consumption; any other state ends the purchase with
        // false.
        var successful = (purchase.purchaseState == GooglePurchaseState.Purchased);
        if (successful)
        {
            Debug.Log("Purchase successful, for: " + purchase.productId + " attempting consume\n");
            GoogleIAB.consumeProduct(purchase.productId);
        } 
        else
        {
            Debug.LogError("Failed to consume product:\nId: " + purchase.productId + "\nReceipt: " + purchase.originalJson + "\nSignature: " + purchase.signature);
            Debug.Log("Purchase failed, purchase state was: " + purchase.purchaseState + "\n");
            InvokePurchaseCallback(false);
        }
    }

    private void OnConsumeSuccessful(GooglePurchase purchase)
    {
        var successful = (purchase.purchaseState == GooglePurchaseState.Purchased);
        Debug.Log("Consume successful, for: " + purchase.productId + "state was: " + purchase.purchaseState + "\n");
        // The purchase callback fires first; the analytics report below then needs linked SKU
        // details plus both signature and receipt.
        InvokePurchaseCallback(successful);

        var catalogue = Data.Instance.Stock.GetRealProducts();
        var info = catalogue.FindById(purchase.productId);

        if (info != null && info.Iap != null)
        {
            if (purchase.signature != null && purchase.originalJson != null)
            {
                // microPrice is cast to int before it is reported.
                Singleton<MMAFAnalytics>.Instance.IAPComplete(purchase.productId, (int)info.Iap.microPrice, info.Iap.currencyCode, purchase.originalJson, purchase.signature, info.IsBundle);
                Debug.LogError("Product ID : " + purchase.productId + "\nMicro Price : " + (int)info.Iap.microPrice + "\nCurrency Code : " + info.Iap.currencyCode + "\nOriginal Json : " + purchase.originalJson + " \nSignature : " + purchase.signature);
            }
            else
            {
                Debug.LogError("Purchase contains no Signature:\nId: " + purchase.productId);
            }
        }

        if (successful)
            return;

        Debug.LogError("Failed to consume product:\nId: " + purchase.productId + "\nReceipt: " + purchase.originalJson + "\nSignature: " + purchase.signature);
    }
    #endregion
}
