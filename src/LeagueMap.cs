/// <summary>
/// Five league regions numbered 0 to 4, SouthAmerica being the default.
/// </summary>
public enum LeagueMap
{
	SouthAmerica, UnitedStates, Canada, Europe, Asia
}
