/*
 * Drives an in-app purchase flow in two phases through abstract hooks that a store-specific
 * subclass implements, and the subclass answers by calling the protected On… handlers. Initialise
 * stores one pending callback and calls InitialiseBilling; a report that billing is supported
 * triggers an inventory query, and inventory success or any failure sets Enabled and fires the
 * init callback once. Purchase likewise stores one pending callback and calls PurchaseProduct; a
 * verified purchase is consumed first when Consumable is true and completed at once when it is
 * false. Every ending clears and fires the purchase callback, and while a callback is pending, new
 * requests of the same kind are ignored.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public abstract class Billing
    {
        /// <summary>
        /// Holds the pending purchase callback; while it is non-null a purchase is in flight and
        /// further Purchase calls are dropped.
        /// </summary>
        protected Action<bool> m_PurchaseCallback;
        protected Action m_InitCallback;

        public Billing()
        {
            m_PurchaseCallback = null;
            m_InitCallback = null;
        }

        /// <summary>
        /// Set by the subclass: true sends a verified purchase through ConsumeProduct before
        /// completion, false passes it straight to OnConsumeSuccessful.
        /// </summary>
        protected abstract bool Consumable { get; }

        public bool Enabled { get; protected set; }

        /// <summary>
        /// A second call while the first init is pending is dropped, and its callback never fires.
        /// A null callback leaves the field null, so it does not block a later call.
        /// </summary>
        public void Initialise(Action callback)
        {
            if (m_InitCallback == null)
            {
                m_InitCallback = callback;
                InitialiseBilling();
            }
        }

        /// <summary>
        /// Same guard as Initialise: a call made during a pending purchase is ignored and its
        /// callback is never invoked.
        /// </summary>
        public void Purchase(CurrencyProduct product, Action<bool> callback)
        {
            if (m_PurchaseCallback == null)
            {
                m_PurchaseCallback = callback;
                PurchaseProduct(product);
            }
        }

        protected abstract void InitialiseBilling();
        protected abstract void QueryInventory();
        protected abstract void PurchaseProduct(CurrencyProduct product);
        protected abstract void ConsumeProduct(string id);
        protected abstract void ConsumeProducts(List<string> ids);

        /// <summary>
        /// The field is cleared before the invoke so the callback can start a new purchase without
        /// being rejected by the guard in Purchase.
        /// </summary>
        protected void InvokePurchaseCallback(bool success)
        {
            Action<bool> callback = m_PurchaseCallback;
            m_PurchaseCallback = null;
            callback.AttemptInvoke(success);
        }

        protected void InvokeInitCallback()
        {
            Action callback = m_InitCallback;
            m_InitCallback = null;
            callback.AttemptInvoke();
        }

        protected void OnBillingSupported()
        {
            Debug.Log("Billing supported, querying inventory\n");
            QueryInventory();
        }

        protected void OnBillingUnsupported(string error)
        {
            Debug.LogWarning("Billing not supported: " + error + "\n");
            Enabled = false;
            InvokeInitCallback();
        }

        /// <summary>
        /// Leftover unconsumed ids are consumed in bulk with no purchase callback involved, and
        /// then each real product in Stock is linked to the returned listings. Enabled is true only
        /// when the store returned at least one product; for example, 0 skus leaves billing
        /// disabled even though the query succeeded.
        /// </summary>
        protected void OnInventorySuccessful(List<string> unconsumedIds, List<InAppProduct> iaps)
        {
            if (unconsumedIds.Count > 0)
            {
                Debug.LogError("Found: " + unconsumedIds.Count + ", auto consuming\n");
                ConsumeProducts(unconsumedIds);
            }

            Data data = Singleton<Data>.Instance;
            data.Stock.GetRealProducts().ForEach(p => p.LinkIap(iaps));

            Debug.Log("Received inventory. Skus: " + iaps.Count + "\n");
            Enabled = iaps.Count > 0;
            InvokeInitCallback();
        }

        protected void OnInventoryFailed(string error)
        {
            Debug.LogWarning("Inventory query failed: " + error + "\n");
            Enabled = false;
            InvokeInitCallback();
        }

        protected void OnPurchaseSuccessful(InAppPurchase purchase)
        {
            // Successful is computed by InAppPurchase from the signature, receipt, order id,
            // product and payload user id; only such purchases go on to be consumed.
            if (purchase.Successful)
            {
                if (Consumable)
                {
                    Debug.Log("Purchase successful, for: " + purchase.ProductId + " attempting consume\n");
                    ConsumeProduct(purchase.ProductId);
                }
                else
                {
                    OnConsumeSuccessful(purchase);
                }
            }
            else
            {
                Debug.LogError("Failed to consume product:" +
                               "\nId: " + purchase.ProductId +
                               "\nReceipt: " + purchase.Receipt +
                               "\nSignature: " + purchase.Signature);
                Debug.Log("Purchase failed, purchase state was: " + purchase.State + "\n");
                InvokePurchaseCallback(false);
            }
        }

        protected void OnPurchaseFailed(string result, int response)
        {
            Debug.Log("Purchase failed with: " + result + ": " + response + "\n");
            InvokePurchaseCallback(false);
        }

        protected void OnPurchaseFailed(string result)
        {
            Debug.Log("Purchase failed with: " + result + "\n");
            InvokePurchaseCallback(false);
        }

        protected void OnConsumeSuccessful(InAppPurchase purchase)
        {
            Debug.Log("Consume successful, for: " + purchase.ProductId + "state was: " + purchase.State + "\n");
            // The purchase callback fires before the analytics and logging below, with the
            // Successful value of the consumed purchase.
            InvokePurchaseCallback(purchase.Successful);

            if (purchase.Successful)
            {
                InAppProduct prod;
                // When Successful is true, Product and its Iap are non-null, because InAppPurchase
                // sets Successful only when both are present.
                prod = purchase.Product.Iap;

                MMAFAnalytics analytics = Singleton<MMAFAnalytics>.Instance;
                analytics.IapComplete(purchase);

                Debug.LogError (string.Format("Product ID: {0}\nMicro Price: {1}\nDisplay Price: {2}\nCurrency Code: {3}\nSignature: {4}\nReceipt{5}"
                    , purchase.ProductId 
                    , prod.MicroPrice
                    , prod.Price
                    , prod.CurrencyCode
                    , purchase.Signature
                    , purchase.Receipt
                    ));
            }
            else
            {
                Debug.LogError("Failed to consume product:" +
                               "\nId: " + purchase.ProductId +
                               "\nReceipt: " + purchase.Receipt +
                               "\nSignature: " + purchase.Signature);
            }
        }

        protected void OnConsumeFailed(string result)
        {
            Debug.Log("Consume failed with: " + result + "\n");
            InvokePurchaseCallback(false);
        }

        protected void OnPurchaseCancelled(string error)
        {
            Debug.Log("Purchase cancelled with: " + error + "\n");
            InvokePurchaseCallback(false);
        }
    }
}
