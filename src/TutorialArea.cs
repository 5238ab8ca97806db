/// <summary>
/// Eight tutorial areas numbered 0 to 7, DisciplineSelect being the default.
/// </summary>
public enum TutorialArea
{
	DisciplineSelect, SessionSelect, Achievements, Rankings, Store, Profile, QuickFight,
	TournamentFight
}
