/*
 * Card effect kinds with explicit values 0 to 3: two for cards, two for perks.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum

    public enum CombatCardFx
    {
        CardSelection = 0,
        CardWeakness  = 1,
        PerkShort     = 2,
        PerkLong      = 3,
    }

    #endregion
}
