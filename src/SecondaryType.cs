/// <summary>
/// None is zero; eighteen secondary kinds follow, numbered 1 to 18 in declaration order.
/// </summary>
public enum SecondaryType
{
	None,

	Critical, Evade, Overload, Stun, Combo, Feint, Counter, Harden, Stamina,
	Transition, Submission, Takedown,

    CleanHit, Sweep, DefenseTransition,

    Hold, Knockout, Standup
}
