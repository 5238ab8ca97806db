/// <summary>
/// Sixteen values with None at zero, so an unset CommType reads as None.
/// </summary>
public enum CommType
{
	None,
	AnimationStarted,
	Impact,
	StartTurn,
	EndTurn,
	TurnTimer,
	MoveSelection,
	Lock,
	RingGirl,
	StartRound,
	EndRound,
	MatchEnd,
	General,
	RoundTimer,
	MinigameStart,
	MinigameEnd
}
