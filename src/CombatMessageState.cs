/// <summary>
/// Quit is zero and therefore the default; Taunt is one.
/// </summary>
public enum CombatMessageState
{
	Quit, Taunt
}
