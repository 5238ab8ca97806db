/*
 * Deck card effect kinds, pinned to explicit values 0 through 3.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum

    public enum DeckCardFx
    {
        CardNew     = 0,
        CardPickup  = 1,
        ClonePickup = 2,
        CloneDrop   = 3
    }

    #endregion
}
