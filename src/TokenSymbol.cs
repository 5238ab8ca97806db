/// <summary>
/// Eight symbols numbered 0 to 7, Circle being the default.
/// </summary>
public enum TokenSymbol
{
	Circle,
	Triangle,
	Rectangle,
	Diamond,
	Pizza,
	Pentagon,
	Plus,
	Cross
}
