/// <summary>
/// Three tangent modes numbered 0 to 2, Free being the default.
/// </summary>
public enum TangentMode
{
	Free,
	Aligned,
	Mirrored
}
