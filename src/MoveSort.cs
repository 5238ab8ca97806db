/// <summary>
/// Six sort orders; Newest is zero and therefore the default order.
/// </summary>
public enum MoveSort
{
	Newest,
	StaminaAscending, StaminaDescending,
	ValueAscending, ValueDescending,
	Rarity
}
