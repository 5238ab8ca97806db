/// <summary>
/// Four statuses; Offline is zero, so an unset status reads as Offline.
/// </summary>
public enum PlayerStatus
{
	Offline,
	InTraining,
	InCombat,
	InGym
}
