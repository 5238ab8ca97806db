/*
 * Explicit values 0 to 4 name each VIP quest condition.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum

    public enum QuestVipType
    {
        Login       = 0,
        Facebook    = 1,
        Twitter     = 2,
        FighterLevel= 3,
        InviteFriend= 4
    }

    #endregion
}
