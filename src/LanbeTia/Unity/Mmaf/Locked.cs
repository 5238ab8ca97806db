/*
 * Unlocked is 0, so an unassigned value reads as unlocked; None is 2.
 */
using System;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum

    public enum Locked
    {
        Unlocked = 0,
        Locked   = 1,
        None     = 2
    }

    #endregion
}
