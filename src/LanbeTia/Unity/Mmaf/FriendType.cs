using System;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// The friend type.
    /// </summary>
    public enum FriendType
    {
        /// <summary>
        /// Values are implicit, so None (0) is the default and Npc is 5.
        /// </summary>
        None,
        MMAF,
        Facebook,
        Platform,
        Random,
        Npc
    }
}
