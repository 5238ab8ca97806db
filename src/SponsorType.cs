/// <summary>
/// Nine sponsor kinds numbered 0 to 8, Win being the default.
/// </summary>
public enum SponsorType
{
	Win,
	Damage,
	Block,
	Secondary,
	Discipline,
	Belt,
	TrainingSession,
	ItemsOwned,
	TrainingStars
}
