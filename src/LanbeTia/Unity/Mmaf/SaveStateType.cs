/*
 * Names each part of saved state with explicit values from 0 to 17. The trailing comma after Area
 * is allowed and adds no member.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum

    public enum SaveStateType
    {
        /// <summary>
        /// User is 0, so it is the value an unassigned field of this type holds.
        /// </summary>
        User             = 0,
        Energy           = 1,
        Soft             = 2,
        Inventory        = 3,
        State            = 4,
        Achievement      = 5,
        Sponsor          = 6,
        League           = 7,
        Leaderboard      = 8,
        Skill            = 9,
        Training         = 10,
        Deck             = 11,
        Customise        = 12,
        Nickname         = 13,
        History          = 14,
        Team             = 15,
        Messages         = 16,
        Area             = 17,
    }

    #endregion
}
