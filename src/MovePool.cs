/// <summary>
/// None is zero; Standing and Ground follow as 1 and 2.
/// </summary>
public enum MovePool
{
	None,
	Standing, Ground
}
