/*
 * Holds the store listing for one product, copied from a Google SKU record: the id, the display
 * texts, the formatted price, the currency code and the price in micro units. Billing links these
 * listings to real products, and purchase logging reads the prices from them.
 */
using Prime31;

namespace LanbeTia.Unity.Mmaf
{
    public class InAppProduct
    {
        public InAppProduct(GoogleSkuInfo prod)
        {
            ProductId = prod.productId;
            Name = prod.title;
            Price = prod.price;
            Description = prod.description;
            CurrencyCode = prod.priceCurrencyCode;
            MicroPrice = prod.priceAmountMicros;
        }

        public string ProductId { get; private set; }
        public string Name { get; private set; }
        public string Price { get; private set; }
        public string Description { get; private set; }
        public string CurrencyCode { get; private set; }
        public long MicroPrice { get; private set; }

        public override string ToString()
        {
            return
                string.Format(
                    "[IAPProduct[: productId: {0}, title: {1}, price: {2}, description: {3}, priceCurrencyCode: {4}]",
                    ProductId, Name, Price, Description, CurrencyCode);
        }
    }
}
