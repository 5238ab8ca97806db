/// <summary>
/// Eight statistic kinds numbered 0 to 7, MovesUsed being the default.
/// </summary>
public enum SecondaryInfoType
{
	MovesUsed,
	DamageDefended,
	DamageBlocked,
	DamageDealt,
	Takens,
	OffenceHit,
	SecondaryValue,
	SecondaryTriggered
}
