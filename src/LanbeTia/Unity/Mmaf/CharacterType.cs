/*
 * Explicit values 0 to 4 name character kinds for reward, versus, dancing and magazine uses.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum

    public enum CharacterType
    {
        RewardEquipment = 0,
        RewardMan       = 1,
        VersusMan       = 2,
        DancingMan      = 3,
        MagazineMan     = 4
    }

    #endregion
}
