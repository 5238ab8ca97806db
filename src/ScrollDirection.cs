/// <summary>
/// Explicit values -1 and 1; default(ScrollDirection) is 0, which names neither member.
/// </summary>
public enum ScrollDirection
{
	Vertical = -1,
	Horizontal = 1
}
