namespace LanbeTia.Unity.Mmaf
{
    #region Enum - LeaderboardType

    /// <summary>
    /// The types of leaderboard.
    /// </summary>
    public enum LeaderboardType
    {
        /// <summary>
        /// There is no None member, so the default is Leagues (0).
        /// </summary>
        Leagues,
        Tournament,
        Friends,
    }

    #endregion
}
