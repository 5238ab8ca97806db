/// <summary>
/// Three values, World being zero and so the default.
/// </summary>
public enum MoveType
{
	World,
	Local,
	Anchor
}
