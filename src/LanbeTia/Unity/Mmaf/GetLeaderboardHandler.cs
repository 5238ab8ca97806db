/*
 * Callback that receives the player's own leaderboard entry plus a list of users.
 */
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
    public delegate void GetLeaderboardHandler(LeaderboardUser player, List<LeaderboardUser> users);
}
