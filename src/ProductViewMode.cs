using LanbeTia.Unity.Mmaf;

public enum ProductViewMode { Both, Owned, Unowned, Everything }

public delegate void ProductHandler(BrowseableProduct p);
/// <summary>
/// These variants hand the handler an Action to invoke when it is done.
/// </summary>
public delegate void ProductCallbackHandler(BrowseableProduct p, System.Action callback);
#if TWINS // from another version; the LanbeTia.Unity.Mmaf copy is built
public delegate void VariantHandler(BrowseableVariant v);
public delegate void VariantCallbackHandler(BrowseableVariant v, System.Action callback);
#endif
