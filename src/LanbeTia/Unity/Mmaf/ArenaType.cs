/*
 * Names arenas with no explicit values, so they number 0 to 14 in declaration order, with None as
 * 0.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public enum ArenaType
    {
        None,
        Alienware,
        BadBoy,
        Bamma,
        Cellucor,
        FusionFc,
        Hayabusa,
        ImmafLarge,
        ImmafMedium,
        NorthAmericanFc,
        Pancrase,
        Resurrection,
        Superior,
        UltimateChallenge,
        Wsof
    }
}
