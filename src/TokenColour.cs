/// <summary>
/// Seven token colours numbered 0 to 6, Blue being the default.
/// </summary>
public enum TokenColour
{
	Blue,
	Purple,
	Red,
	Yellow,
	Green,
	LightGrey,
	DarkGrey
}
