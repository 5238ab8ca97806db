/// <summary>
/// None is zero, so an unset location reads as None; seven locations follow.
/// </summary>
public enum GameLocation
{
	None,
	Tournament,
	Quick,
	Friend,
	Sparring,
	Practice,
	Story,
	Ranked
}
