/*
 * Implements Billing on the Prime31 Google in-app billing plugin. The constructor subscribes to
 * the plugin's static events: failures go straight to the base handlers, while Google purchase and
 * SKU objects are first converted into InAppPurchase and InAppProduct. After GoogleIAB.init, the
 * plugin reports whether billing is supported, and on support the base calls QueryInventory for
 * the IapIds of every real product in Stock. Each purchase carries a JSON payload with the user
 * id, which InAppPurchase reads back before accepting it.
 */
using System.Collections.Generic;
using System.Linq;
using Prime31;
using LanbeTia.Unity.Json;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class GoogleBilling : Billing
    {
        public GoogleBilling()
        {
            // Handlers are attached to static plugin events and never detached, so each
            // constructed instance reacts to every event.
            GoogleIABManager.queryInventoryFailedEvent += OnInventoryFailed;
            GoogleIABManager.billingNotSupportedEvent += OnBillingUnsupported;
            GoogleIABManager.billingSupportedEvent += OnBillingSupported;
            GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
            GoogleIABManager.consumePurchaseFailedEvent += OnConsumeFailed;

            GoogleIABManager.queryInventorySucceededEvent += OnGoogleInventorySuccessful;
            GoogleIABManager.purchaseSucceededEvent += OnGooglePurchaseSuccessful;
            GoogleIABManager.consumePurchaseSucceededEvent += OnGoogleConsumeSuccessful;
        }

        /// <summary>
        /// Every verified Google purchase is consumed, so the same product can be bought again.
        /// </summary>
        protected override bool Consumable
        {
            get { return true; }
        }

        protected override void InitialiseBilling()
        {
            GoogleIAB.init(GooglePlayDownloader.GetKey());
            GoogleIAB.setAutoVerifySignatures(true);
        }

        protected override void QueryInventory()
        {
            Data data = Singleton<Data>.Instance;
            List<CurrencyProduct> realProds = data.Stock.GetRealProducts();
            string[] skus = realProds.Extract(p => p.IapId).ToArray();
            Debug.Log("Querying for Skus: \n" + realProds.Stringify(p => "Id: " + p.Id + ". IapId: " + p.IapId, "\n"));
            GoogleIAB.queryInventory(skus);
        }

        protected override void PurchaseProduct(CurrencyProduct product)
        {
            // The payload is a JSON object with key "u" set to the user id; InAppPurchase marks a
            // purchase Successful only when this "u" equals the current user id.
            var Dict = new Dictionary<string, JsonObject>
                       {
                           {"u", GameState.User.Id.ToJson()}
                       };
            GoogleIAB.purchaseProduct(product.IapId, Dict.ToJson().ToString());
        }

        protected override void ConsumeProduct(string id)
        {
            GoogleIAB.consumeProduct(id);
        }

        protected override void ConsumeProducts(List<string> ids)
        {
            GoogleIAB.consumeProducts(ids.ToArray());
        }

        private void OnGoogleInventorySuccessful(List<GooglePurchase> unconsumed, List<GoogleSkuInfo> skus)
        {
            // Unconsumed purchases are reduced to their product ids, which the base consumes in
            // bulk.
            OnInventorySuccessful(unconsumed.Extract(p => p.productId), 
                                  skus.Extract(p => new InAppProduct(p)));
        }

        private void OnGooglePurchaseSuccessful(GooglePurchase google)
        {
            OnPurchaseSuccessful(new InAppPurchase(google));
        }

        private void OnGoogleConsumeSuccessful(GooglePurchase google)
        {
            OnConsumeSuccessful(new InAppPurchase(google));
        }
    }
}
