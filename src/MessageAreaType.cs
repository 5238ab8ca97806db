/// <summary>
/// Twelve message areas numbered 0 to 11; Accolade is the default.
/// </summary>
public enum MessageAreaType
{
	Accolade, Challenge, Friend, Revenge, Tournament, League, TournamentOver, Welcome, Cheat, Info, Reward, Discipline
}
