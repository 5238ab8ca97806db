using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Values are implicit: DailyChallenge is 0 and the default, and SessionOverview is 4.
    /// Inserting a member shifts every later value.
    /// </summary>
    public enum HelpshiftFaq
    {

        /// <summary>
        /// Daily challenge screen
        /// </summary>
        DailyChallenge,

        /// <summary>
        /// Stats from decks.
        /// </summary>
        DeckStats,

        /// <summary>
        /// In story watching stats.
        /// </summary>
        SkillPreview,

        /// <summary>
        /// Sponsors screen.
        /// </summary>
        Sponsor,

        /// <summary>
        /// Overview screen for the end of a battle.
        /// </summary>
        SessionOverview,
    }
}
