/// <summary>
/// Six match kinds numbered 0 to 5, with PvE as the default.
/// </summary>
public enum MatchType
{
	PvE, PvP, EvE, Sparring, Spectate, Tutorial
}
