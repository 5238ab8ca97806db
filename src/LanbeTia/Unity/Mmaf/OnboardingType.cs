/*
 * Onboarding steps numbered implicitly, from None 0 through Career 4.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum

    public enum OnboardingType
    {
        None,
        Nickname,
        Quest,
        Moves,
        Career
    }

    #endregion
}
