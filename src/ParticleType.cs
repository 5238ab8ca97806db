/// <summary>
/// Eight particle kinds with None at zero, so an unset value reads as None.
/// </summary>
public enum ParticleType
{
	None,
	Trail,
	Defense,
	Submission,
	Takedown,
	SuperMove,
	Basic,
    Evade
}
