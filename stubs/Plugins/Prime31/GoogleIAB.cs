// Stand-in for Prime31's Google billing calls (Prime31.GoogleIAB). Billing is there but nothing is
// paid: the store lists no product, a purchase is cancelled and a query finds no purchase. Only a
// test's own call lists a product (TestListProduct) or lets one purchase of it go through
// (TestSetPurchase). Answers come through GoogleIABManager's events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prime31
{
    public static class GoogleIAB
    {
        #region Fields

        /// <summary>
        /// The store's response codes that the stand-in answers with.
        /// </summary>
        private const int UserCancelled = 1;
        private const int ItemUnavailable = 4;

        private static readonly List<GoogleSkuInfo> s_Products = new List<GoogleSkuInfo>();
        private static readonly Dictionary<string, GooglePurchase> s_Allowed = new Dictionary<string, GooglePurchase>();
        private static readonly List<GooglePurchase> s_Owned = new List<GooglePurchase>();

        #endregion Fields

        #region Public Methods

        public static void init(string publicKey)
        {
            GoogleIABManager.BillingSupported();
        }

        public static void setAutoVerifySignatures(bool shouldVerify)
        {
        }

        public static void queryInventory(string[] skus)
        {
            GoogleIABManager.QueryInventorySucceeded(s_Owned.Where(p => skus.Contains(p.productId)).ToList(),
                                                     s_Products.Where(p => skus.Contains(p.productId)).ToList());
        }

        public static void purchaseProduct(string sku, string developerPayload)
        {
            if (!s_Products.Exists(p => p.productId == sku))
            {
                GoogleIABManager.PurchaseFailed("Item unavailable: " + sku, ItemUnavailable);
            }
            else if (!s_Allowed.TryGetValue(sku, out GooglePurchase purchase))
            {
                GoogleIABManager.PurchaseFailed("Purchase cancelled, nothing was paid: " + sku, UserCancelled);
            }
            else
            {
                s_Allowed.Remove(sku);
                purchase.developerPayload = developerPayload;
                purchase.originalJson = System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, object>
                {
                    { "orderId", purchase.orderId },
                    { "productId", purchase.productId },
                    { "purchaseState", (int)purchase.purchaseState },
                    { "developerPayload", developerPayload }
                });
                s_Owned.Add(purchase);
                GoogleIABManager.PurchaseSucceeded(purchase);
            }
        }

        public static void consumeProduct(string sku)
        {
            GooglePurchase purchase = s_Owned.Find(p => p.productId == sku);
            if (purchase != null)
            {
                s_Owned.Remove(purchase);
                GoogleIABManager.ConsumePurchaseSucceeded(purchase);
            }
            else
            {
                GoogleIABManager.ConsumePurchaseFailed("Not owned: " + sku);
            }
        }

        public static void consumeProducts(string[] skus)
        {
            foreach (string sku in skus)
            {
                consumeProduct(sku);
            }
        }

        #endregion Public Methods

        #region Test Methods

        /// <summary>
        /// Test only: the store lists this product.
        /// </summary>
        public static void TestListProduct(GoogleSkuInfo product)
        {
            s_Products.RemoveAll(p => p.productId == product.productId);
            s_Products.Add(product);
        }

        /// <summary>
        /// Test only: the next purchase of this listed product goes through, with this order id and
        /// signature.
        /// </summary>
        public static void TestSetPurchase(string productId, string orderId, string signature)
        {
            s_Allowed[productId] = new GooglePurchase
            {
                productId = productId,
                orderId = orderId,
                signature = signature,
                purchaseState = GooglePurchase.GooglePurchaseState.Purchased
            };
        }

        #endregion Test Methods
    }
}
