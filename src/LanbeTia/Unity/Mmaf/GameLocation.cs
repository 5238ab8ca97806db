/*
 * Names game modes, with implicit values from None 0 to RankedQuick 9.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum

    public enum GameLocation
    {
        None,
        Tournament,
        Quick,
        Friend,
        Sparring,
        Minigame,
        Practice,
        Story,
        Ranked,
        RankedQuick
    }

    #endregion
}
