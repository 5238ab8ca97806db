/// <summary>
/// Declares two enums, a minigame result and a minigame kind, each defaulting to its first member.
/// </summary>
public enum MinigameSuccess
{
	Perfect, Success, Fail
}

public enum MinigameType
{
	TapToFill, DotToDot, SwingBar, GolfBar, MatchColours
}
