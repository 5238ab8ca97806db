// Stand-in for Prime31's Google billing events (Prime31.GoogleIABManager): the answers of GoogleIAB
// arrive here, on the game's thread, a frame after the call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        /// <summary>
        /// Unlike the plugin, which raises it when the device reports no billing support, nothing
        /// in this stub raises this event or queryInventoryFailedEvent.
        /// </summary>
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void BillingSupported()
        {
            EngineLoop.Post(() => billingSupportedEvent?.Invoke());
        }

        internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            EngineLoop.Post(() => queryInventorySucceededEvent?.Invoke(purchases, skus));
        }

        internal static void PurchaseSucceeded(GooglePurchase purchase)
        {
            EngineLoop.Post(() => purchaseSucceededEvent?.Invoke(purchase));
        }

        internal static void PurchaseFailed(string error, int response)
        {
            EngineLoop.Post(() => purchaseFailedEvent?.Invoke(error, response));
        }

        internal static void ConsumePurchaseSucceeded(GooglePurchase purchase)
        {
            EngineLoop.Post(() => consumePurchaseSucceededEvent?.Invoke(purchase));
        }

        internal static void ConsumePurchaseFailed(string error)
        {
            EngineLoop.Post(() => consumePurchaseFailedEvent?.Invoke(error));
        }
    }
}
