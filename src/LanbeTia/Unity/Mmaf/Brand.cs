/*
 * Lists brands, with a commented block of gyms. Values are implicit and run in declaration order
 * from None at 0 to the last member at 31.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum

    public enum Brand
    {
        None,
        MmaFederation,
        Alienware,
        Americana,
        BadBoy,
        Bamma,
        BattleBalm,
        BonyAcai,
        Cellucor,
        ClinchGear,
        EightLimbz,
        FightChix,
        Fuji,
        Hayabusa,
        Jaco,
        Kaobon,
        KoClothing,
        Legacy,
        Pancrase,
        Revgear,
        SafeJawz,
        Scramble,
        SmugglingDuds,
        Wsof,

        /* Gyms */
        AmericanTopTeam,         // American Top Team
        BasRutten,
        GrapplersQuest,          // Grapplers Quest
        LondonShootFighters,     // London Shoot Fighters
        StraightBlastGym,        // Straight Blast Gym
        Tristar,                 // Tristar

        /// <summary>
        /// The last two members come after the gym block and take 30 and 31. Inserting a member
        /// anywhere above them would renumber every later brand.
        /// </summary>
        Samurai,
        RoufusSport,
    }

    #endregion
}
