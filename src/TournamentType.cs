/// <summary>
/// Knockout is the only member and therefore also the default value.
/// </summary>
public enum TournamentType { Knockout }
