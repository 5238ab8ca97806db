/*
 * Explicit values 0 to 3 name where a reward came from.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum

    public enum RewardFrom
    {
        League          = 0,
        Tournament      = 1,
        Minigame        = 2,
        Support         = 3
    }

    #endregion
}
