/*
 * Wraps the Google billing plugin's product and purchase records in two read-only types. Each
 * constructor copies the fields once into private-setter properties, and InAppPurchase also
 * records whether the purchase completed.
 */
using UnityEngine;

public class InAppProduct
{
    public InAppProduct(GoogleSkuInfo prod)
    {
        ProductId = prod.productId;
        Name = prod.title;
        Price = prod.price;

        Description = prod.description;
        CurrencyCode = prod.priceCurrencyCode;
        // Google reports priceAmountMicros in millionths of the currency unit, so a price of 1.99
        // arrives as 1990000.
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
        return string.Format("[IAPProduct[: productId: {0}, title: {1}, price: {2}, description: {3}, priceCurrencyCode: {4}]",
            ProductId, Name, Price, Description, CurrencyCode);
    }
}

public class InAppPurchase
{
    public InAppPurchase(GooglePurchase google)
    {
        // Only the Purchased state counts as successful; any other state is kept solely as its
        // enum name in State.
        Successful = google.purchaseState == GooglePurchaseState.Purchased;

        State = google.purchaseState.ToString();
        ProductId = google.productId;

        Receipt = google.originalJson;
        Signature = google.signature;
    }

    public bool Successful { get; private set; }
    public string State { get; private set; }
    public string ProductId { get; private set; }

    public string Receipt { get; private set; }
    public string Signature { get; private set; }
}
