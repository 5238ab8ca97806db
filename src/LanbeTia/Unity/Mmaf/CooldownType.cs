/*
 * Explicit values 0 to 6 name each cooldown kind, from League to SponsorDay.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum

    public enum CooldownType
    {
        League      = 0,
        RewardZone  = 1,
        Tournament  = 2,
        Conditioning= 3,
        Energy      = 4,
        Token       = 5,
        SponsorDay  = 6
    }

    #endregion
}
