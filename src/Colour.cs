/// <summary>
/// Nine values numbered from zero in declaration order, so Black is the default.
/// </summary>
public enum Colour
{
	Black, White, CornflowerBlue, Orange, Green, Red, Player, Danger, DarkGrey
}
