/*
 * Identifies which animator setup a character or screen uses. Every member has an explicit value,
 * and the values run from 0 to 40 with no gaps. Each name therefore keeps its integer even if
 * lines are moved or regrouped.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum

    public enum AnimatorType
    {

        /// <summary>
        /// None is 0, which is the default value of an unassigned field of this enum type.
        /// </summary>
        None                       = 0,

        /* FIGHTER */

        Coach                      = 1,
        Combat                     = 2,
        Announcer                  = 3,

        RingGirl                   = 4,

        Referee                    = 5,

        ScreenIdle                 = 6,

        ShopIdle                   = 7,

        /// <summary>
        /// Values 8 to 22 pair a discipline with a minigame style. Where two sides need separate
        /// setups, consecutive Player and Opponent members split the pair, for example
        /// WrestlingGolfBarPlayer 15 and WrestlingGolfBarOpponent 16.
        /// </summary>
        MuayThaiTapToFill          = 8,
        MuayThaiGolfBar            = 9,
        KickboxingTapToFill        = 10,
        KickboxingSwingBarPlayer   = 11,
        KickboxingSwingBarOpponent = 12,
        BoxingTapToFill            = 13,
        BoxingMatchColours         = 14,
        WrestlingGolfBarPlayer     = 15,
        WrestlingGolfBarOpponent   = 16,
        WrestlingDotToDotPlayer    = 17,
        WrestlingDotToDotOpponent  = 18,
        JuJitsuDotToDotPlayer      = 19,
        JuJitsuDotToDotOpponent    = 20,
        JuJitsuMatchColoursPlayer  = 21,
        JuJitsuMatchColoursOpponent= 22,

        /* ENVIRONMENT */
        
        CommentatorTJ              = 23,
        CommentatorJavier          = 24,
        Rewards                    = 25,
        TaleofTapes                = 26,
        FighterCreationIdle        = 27,
        AchievementIdle            = 28,
        FighterPresetIdle          = 29,
        Cameraman                  = 30,
        Pleb                       = 31,
        GroundPleb                 = 32,
        EquipmentReward            = 33,
        /// <summary>
        /// Values 34 to 37 give each side of the training and combat pairings its own value.
        /// </summary>
        TrainVsCoach               = 34,
        TrainVsPlayer              = 35,
        CombatVsPlayer             = 36,
        CombatVsOpponent           = 37,
        Magazine                   = 38,
        Dancing                    = 39,
        VersusScreen               = 40,

    }

    #endregion

}
