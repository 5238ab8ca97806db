/*
 * Sparring objective kinds; None is 0, the default value, and the others count up from 1 in
 * declared order.
 */
namespace LanbeTia.Unity.Mmaf
{
    public enum SparringObjectiveType
    {
        None = 0,
        HealthValue,
        NoDamage,
        StaminaTotal,
        StaminaValue,
        MovesUsed,
        DamageDefended,
        DamageBlocked,
        DamageDealt,
        OffenceHit,
        SecondaryValue,
        SecondaryTriggered
    }
}
