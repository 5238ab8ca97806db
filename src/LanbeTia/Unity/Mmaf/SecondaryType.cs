/*
 * Lists secondary types; None is first, so it takes value zero and is what an unassigned field of
 * this type holds.
 */
namespace LanbeTia.Unity.Mmaf
{
    public enum SecondaryType
    {
        None,

        Combo,
        Counter,
        Critical,
        Evade,
        Hold,
        Knockout,
        Overload,
        Reinforce,
        Stamina,
        Standup,
        Stun,
        Submission,
        Takedown,
        CleanHit,
        DefenseTransition,
        Feint,
        Harden,
        Sweep,
        Transition
    }
}
