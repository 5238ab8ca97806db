/*
 * Explicit values 0 to 5 select friend lists, and All is 4, between Blocked and Npc.
 */
using System;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum

    public enum FriendList
    {
        Friend  = 0,
        Pending = 1,
        Requests= 2,
        Blocked = 3,
        All     = 4,
        Npc     = 5
    }

    #endregion
}
