/// <summary>
/// None is zero and the default; Forward and Backward follow.
/// </summary>
public enum TransitionDirection
{
	None, Forward, Backward
}
