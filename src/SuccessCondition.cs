/// <summary>
/// Success is zero and so the default; None is the last value, 2.
/// </summary>
public enum SuccessCondition
{
	Success,
	Fail,
	None
}
