public enum ProductViewMode { Both, Owned, Unowned }

public delegate void ProductHandler(BrowseableProduct p);
/// <summary>
/// These variants hand the handler an Action to invoke when it is done.
/// </summary>
public delegate void ProductCallbackHandler(BrowseableProduct p, System.Action callback);
public delegate void VariantHandler(BrowseableVariant v);
public delegate void VariantCallbackHandler(BrowseableVariant v, System.Action callback);
