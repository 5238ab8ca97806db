/// <summary>
/// Declares three sparring enums for area, objective and type; each defaults to its first member,
/// and objective values keep counting across its grouping comments.
/// </summary>
public enum SparringArea { Cage, Ring, Mat }

public enum SparringObjectiveType
{
	// Defense
	HealthValue, NoDamage, StaminaTotal, StaminaValue,
	
	// Offense
	MovesUsed, DamageDefended, DamageBlocked, DamageDealt, 
	OffenceHit, 
	SecondaryValue, SecondaryTriggered
}

public enum SparringType
{ 
	Offence,
	Defence,
	Discipline,
	GateKeeper
}
