/// <summary>
/// Discipline is 0 and the default; Wins is value 4.
/// </summary>
public enum GateType
{
	// Requirement
	Discipline, Level, Stars,

	// Objective
	Fights, Wins
}
