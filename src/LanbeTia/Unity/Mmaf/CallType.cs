using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum

    /// <summary>
    /// Values are implicit: None is 0 and the default, and Campaign is 8.
    /// </summary>
    public enum CallType
    {
        None,

        /// <summary>
        /// Full message retrieval, with possibility of new messages.
        /// </summary>
        Messages,

        /// <summary>
        /// Mainly used in the game, to get data that doesn't contain any new
        /// messages, and is engagement with the fight.
        /// </summary>
        Connection,

        /// <summary>
        /// Used when we need a Unix TimeStamp, only way to get it broken up.
        /// </summary>
        Date,

        /// <summary>
        /// Gets all the top users for leaderboards.
        /// </summary>
        Lobby,

        /// <summary>
        /// Get or create user.
        /// </summary>
        Login,

        /// <summary>
        /// Gets all friends.
        /// </summary>
        FriendsFighters,

        /// <summary>
        /// Saves the complete state when quiting the game.
        /// </summary>
        Save,

        /// <summary>
        /// Updates campaign information (starters/friends/rewards).
        /// </summary>
        Campaign
    }

    #endregion
}
