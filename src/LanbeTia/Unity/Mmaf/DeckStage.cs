/*
 * Explicit values 0, 1 and 2 name the deck stages, and Complete is the highest.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum - DeckStage

    public enum DeckStage
    {
        AddingMove = 0,
        UpgradingMove = 1,
        Complete = 2
    }

    #endregion
}
