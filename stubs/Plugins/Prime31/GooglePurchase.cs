// Stand-in for Prime31's Google billing purchase (Prime31.GooglePurchase): one purchase as the
// store hands it back.
namespace Prime31
{
    public class GooglePurchase
    {
        public enum GooglePurchaseState
        {
            Purchased,
            Canceled,
            Refunded
        }

        public string productId { get; internal set; }
        public string orderId { get; internal set; }
        public GooglePurchaseState purchaseState { get; internal set; }
        public string originalJson { get; internal set; }
        public string signature { get; internal set; }
        public string developerPayload { get; internal set; }
    }
}
