/// <summary>
/// Three values; an unassigned CoinStatus reads as Random, the zero member.
/// </summary>
public enum CoinStatus
{
	Random, Player, Opponent
}
