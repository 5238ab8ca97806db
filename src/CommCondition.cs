/// <summary>
/// Values run from zero in declaration order, with None as the default; the grouping comments do
/// not reset numbering, so inserting a member shifts every later value.
/// </summary>
public enum CommCondition
{
	// Default
	None,

	// Tag
	Tag,
	Secondary,
	CagePosition,
	Offense,
	
	// Actual checks
	SecondaryTriggered,
	DamageDone,
	DamageBlocked,
	DamageTaken,
	DamageDealt,
	StaminaUsed,
	DistanceMoved,
	TurnCount,
	PlayerStamina,
	OpponentStamina,
	PlayerHealth,
	OpponentHealth,
	MovesUsed,
	Remaining,
	Amount,
	Player,
	RoundCount,
	
	// Methods
	TKO,
	KO,
	Submission,
	
	Points,
	Weakness,
	
	IsSubmission,
	Success,
	LastRound
}
