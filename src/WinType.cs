/// <summary>
/// None is zero and Any is last, at 7; values follow declaration order.
/// </summary>
public enum WinType
{
	None, KO,TKO, TapOut, NoContest, Points, Submission, Any
}
