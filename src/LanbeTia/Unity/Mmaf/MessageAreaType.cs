/*
 * Message categories with implicit values from Accolade 0 to BrokenReward 12. Adding a member in
 * the middle shifts every later number.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum

    public enum MessageAreaType
    {
        Accolade,
        Challenge,
        Friend,
        Revenge,
        Tournament,
        League,
        TournamentOver,
        Welcome,
        Cheat,
        Info,
        Reward,
        Discipline,
        BrokenReward
    }

    #endregion
}
