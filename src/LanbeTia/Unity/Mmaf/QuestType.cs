using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum

    /// <summary>
    /// The quest type.
    /// </summary>
    public enum QuestType 
    {
        /// <summary>
        /// There is no None member, so the default is Career (0).
        /// </summary>
        Career,
        Training,
        Misc,
        Basic,
        Vip
    }

    #endregion
}
