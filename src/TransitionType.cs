/// <summary>
/// Enter is zero and so the default; Exit is one.
/// </summary>
public enum TransitionType
{
	Enter, Exit
}
