/*
 * Implicit values: None 0, Normal 1, Story 2.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum

    public enum BobblesType
    {
        None,
        Normal,
        Story
    }

    #endregion
}
