/*
 * Explicit values 0 to 8 name one-off flags, from ReviewEnjoyed at 0 to LeaguesSeen at 8.
 */
using System;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum

    public enum FirstTime
    {
        ReviewEnjoyed = 0,
        ReviewAsked = 1,
        ShareReward = 2,
        FreeEnergy = 3,
        IapBought = 4,
        MemphisShown = 5,
        DeckBasicLevel = 6,
        DeckFull = 7,
        LeaguesSeen = 8
    }

    #endregion
}
