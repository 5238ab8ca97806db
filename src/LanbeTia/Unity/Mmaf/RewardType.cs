/*
 * Names reward kinds with explicit values 0 to 10. The three Max members sit together at 3 to 5,
 * right after Energy at 2.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum

    public enum RewardType
    {
        Soft            = 0,
        Hard            = 1,
        Energy          = 2,
        MaxEnergy       = 3,
        MaxHealth       = 4,
        MaxStamina      = 5,
        Move            = 6,
        Nickname        = 7,
        Equipment       = 8,
        DisciplineRank  = 9,
        Bundle          = 10
    }

    #endregion
}
