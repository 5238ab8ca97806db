namespace LanbeTia.Unity.Mmaf 
{
    /// <summary>
    /// The type of particles this game has.
    /// </summary>
    public enum ParticleType 
    {
        /// <summary>
        /// Values are explicit 0 to 12. None is 0 and the default, so a new member takes 13.
        /// </summary>
        None         = 0,
        ImpactTiny   = 1,
        ImpactSmall  = 2,
        ImpactLarge  = 3,
        DefenseSmall = 4,
        DefenseLarge = 5,
        Submission   = 6,
        Takedown     = 7,
        SuperMove    = 8,
        Evade        = 9,
        Stun         = 10,
        Hold         = 11,
        Stamina      = 12
    }
}
