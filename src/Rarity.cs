/// <summary>
/// Five tiers whose values rise from Common at 0 to Legendary at 4.
/// </summary>
public enum Rarity
{
	Common,
	Uncommon,
	Rare,
	Epic,
	Legendary
}
