// Stand-in for Prime31's Google billing product details (Prime31.GoogleSkuInfo): what the store
// lists for one product.
namespace Prime31
{
    public class GoogleSkuInfo
    {
        public string productId { get; set; }
        public string title { get; set; }
        public string price { get; set; }
        public string description { get; set; }
        public string priceCurrencyCode { get; set; }
        public long priceAmountMicros { get; set; }
    }
}
