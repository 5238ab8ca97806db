/// <summary>
/// Three sort orders; Newest is zero and the default.
/// </summary>
public enum ShopSort
{
	Newest, PriceDescending, PriceAscending
}
