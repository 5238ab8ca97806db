/// <summary>
/// None is zero and the default; All, Cards, Options and Lock follow.
/// </summary>
public enum TutorialButton
{
	None, All, Cards, Options, Lock
}
