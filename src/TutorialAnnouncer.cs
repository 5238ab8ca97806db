/// <summary>
/// None is zero; the five announcer values follow as 1 to 5.
/// </summary>
public enum TutorialAnnouncer
{
	None, TJ1, Bas1, Bas2, Bas3, Bas4
}
