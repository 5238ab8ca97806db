/*
 * Wraps a Google purchase, copies its fields and decides in the constructor whether the game
 * accepts it, by checking the purchase data and the user id stored in the developer payload.
 */
using Prime31;
using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
    public class InAppPurchase
    {
        public InAppPurchase(GooglePurchase google)
        {
            // Finds the Stock product whose IapId matches; when none matches, Product is null and
            // the purchase cannot be Successful.
            Product = Singleton<Data>.Instance.Stock.GetRealProducts().Find(p => p.IapId == google.productId);
            OrderId = google.orderId;
            State = google.purchaseState.ToString();
            Purchased = google.purchaseState == GooglePurchase.GooglePurchaseState.Purchased;
            ProductId = google.productId;
            Receipt = google.originalJson;
            Signature = google.signature;
            Payload = google.developerPayload;

            Successful = false;

            // Successful requires a signature, a receipt, an order id starting with "GPA.", a
            // matching product linked to its store listing, and a payload whose "u" field equals
            // the current user id. Purchased, derived from the purchase state, plays no part in
            // this check.
            if (Signature != null && Receipt != null && OrderId != null && OrderId.StartsWith("GPA.") && Product != null && Product.Iap != null)
            {
                string userId = null;
                JsonObject payload = Payload.ParseJson();
                payload.Try("u", obj => userId = obj.String);

                if (GameState.User.Id == userId) 
                {
                    Successful = true;                    
                }
            }
        }

        public CurrencyProduct Product { get; private set; }
        public bool Successful { get; private set; }
        public bool Purchased { get; private set; }
        public string State { get; private set; }
        public string ProductId { get; private set; }
        public string Receipt { get; private set; }
        public string Signature { get; private set; }
        public string OrderId { get; private set; }
        public string Payload { get; private set; }
    }
}
