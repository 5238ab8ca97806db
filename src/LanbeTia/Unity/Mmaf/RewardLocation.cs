/*
 * Explicit values 0 to 3 name the context that grants a reward.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum

    public enum RewardLocation
    {
        Level = 0,
        Fight = 1,
        Quest = 2,
        Misc  = 3
    }

    #endregion
}
